/*
 * Sets a RectTransform's sizeDelta, which equals its rect size only when the anchors coincide.
 */
using UnityEngine;

namespace QUARENEX.Views
{
	public static class RectTransformExtensions
	{
		public static void SetSize(this RectTransform rectTransform, Vector2 size)
		{
			rectTransform.sizeDelta = size;
		}
	}
}
