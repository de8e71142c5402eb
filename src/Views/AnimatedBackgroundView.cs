/*
 * Tints a full-screen background pair from a named color and puts its canvas at a given sorting
 * order. ColorCode's constants match the dictionary keys. Each name maps to one background and one
 * foreground Color32. Hiding only deactivates the object.
 */
using System.Collections.Generic;
using QUARENEX.Business;
using UnityEngine;

namespace QUARENEX.Views
{
	public class ColorCode
	{
		public const string White = "White";
		public const string Blue = "Blue";
		public const string Purple = "Purple";
		public const string Yellow = "Yellow";
	}

	public class AnimatedBackgroundView : BaseView
	{
		public Canvas Canvas;
		private Dictionary<string, Color32> _BGColorDict = new Dictionary<string, Color32>() {
			{ "White", new Color32(238, 238, 238, 255) },
			{ "Blue", new Color32(128+16, 243, 249, 255) },
			{ "Purple", new Color32(191+2, 191+2, 243, 255) },
			{ "Yellow", new Color32(249+2, 213+25, 120+8, 255) }
		};
		private Dictionary<string, Color32> _FGColorDict = new Dictionary<string, Color32>() {
			{ "White", new Color32(255, 255, 255, 255) },
			{ "Blue", new Color32(159+16, 255, 239, 255) },
			{ "Purple", new Color32(211+2, 200+2, 255, 255) },
			{ "Yellow", new Color32(251+2, 225+24, 142+8, 255) }
		};
		public UnityEngine.UI.Image Background;
		public UnityEngine.UI.Image Foreground;

		public void ShowAnimatedBackground(string colorCode, int depth)
		{
			gameObject.SetActive(true);

			// A name missing from the dictionaries throws KeyNotFoundException, and by then the
			// object is already active.
			Background.color = _BGColorDict[colorCode];
			Foreground.color = _FGColorDict[colorCode];

			// A higher depth draws this canvas over canvases with a lower sorting order.
			Canvas.sortingOrder = depth;
		}

		public void HideAnimatedBackground()
		{
			gameObject.SetActive(false);
		}
	}
}
