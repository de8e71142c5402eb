using UnityEngine;

namespace QUARENEX.Views
{
	/// <summary>
	/// The shopkeeper's animation; the shop panel only shows or hides its object.
	/// </summary>
	public class NpcAnimator : MonoBehaviour
	{
	}
}
