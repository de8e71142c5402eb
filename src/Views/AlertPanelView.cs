/*
 * Shows a message and runs an optional callback once the confirm button closes the panel.
 */
using System;
using QUARENEX.Business;
using UnityEngine;
using UnityEngine.UI;

namespace QUARENEX.Views
{
	public class AlertPanelView : BasePanelView
	{
		public Text AlertText;
		private Action _callback;

		public void Init(string alertText, Action callback = null)
		{
			AlertText.text = alertText;
			_callback = callback;
			RefreshLanguage();
		}

		public void OnConfirmButtonClick()
		{
			SoundManager.PlayButtonGeneral();
			// Close runs first, so the callback sees this panel already hidden and removed from
			// the display list.
			Close();
			if (_callback != null)
			{
				_callback();
			}
		}
	}
}
