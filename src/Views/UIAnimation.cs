using UnityEngine;

namespace QUARENEX.Views
{
	/// <summary>
	/// A panel's transition animation. Nothing is animated in this build, so Play shows nothing.
	/// </summary>
	public class UIAnimation : MonoBehaviour
	{
		public void Play()
		{
		}
	}
}
