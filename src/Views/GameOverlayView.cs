using System;
using UnityEngine;

namespace QUARENEX.Views
{
	/// <summary>
	/// Full-screen overlays: an input blocker, and the transitions that hide a switch of panels or
	/// scenes. Transitions are not animated here, so their callbacks run at once.
	/// </summary>
	public class GameOverlayView : BaseUIView
	{
		public GameObject Blocker;

		public void ShowBlocker()
		{
			Blocker.SetActive(true);
		}

		public void HideOverlay()
		{
			Blocker.SetActive(false);
		}

		public void ShowFastBlackOutOverlay(Action callback)
		{
			callback();
		}

		public void ShowSwitchSceneOverlay(Action callback, string mapType, bool isEventScene)
		{
			callback();
		}
	}
}
