using UnityEngine;

namespace QUARENEX.Managers
{
	/// <summary>
	/// Per-frame jobs registered by views, cleared by the object that owns them.
	/// </summary>
	public class UpdateManager : MonoBehaviour
	{
		public void ClearUpdateJob(GameObject owner)
		{
			// The present views register no update jobs, so there is nothing held to clear.
		}
	}
}
