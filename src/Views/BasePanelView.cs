/*
 * Base for panels. Show activates the panel, plays the entry animation when one is set, and
 * registers with ViewManager. Close disposes subscriptions, deactivates the panel, unregisters it
 * and stops its coroutines.
 */
using Facebook.Unity;
using QUARENEX.Business;
using QUARENEX.Managers;
using QUARENEX.Models;
using QUARENEX.Services;
using Melsatra;
using PSM;
using SkinnedEffects;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Michsky.UI.ModernUIPack;

namespace QUARENEX.Views
{
	public class BasePanelView : BaseUIView
	{
		public UIAnimation TransitionInAnimation;

		public bool IsShowing()
		{
			return gameObject.activeSelf;
		}

		public virtual void Show(bool playAnimation = true)
		{
			gameObject.SetActive(true);			

			if (playAnimation && TransitionInAnimation != null)
			{
				TransitionInAnimation.Play();
			}

			if (ViewManager != null) { ViewManager.AddToDisplayPanelList(this); }
		}


		public virtual void Close()
		{
			// Dispose(true) clears update jobs and disposables but leaves the component usable for
			// a later Show.
			Dispose(true);
			gameObject.SetActive(false);

			if (ViewManager != null) { ViewManager.RemoveFromDisplayPanelList(this); }
			StopAllCoroutines();
		}

		public virtual void OnCloseButtonClick()
		{
			SoundManager.PlayButtonClose();
			Close();
		}

	}
}
