using System;
using Melsatra;
using QUARENEX.Services;

namespace QUARENEX.Views
{
	/// <summary>
	/// Asks the player to connect to Facebook. The callback runs after a login attempt, whatever
	/// its result, so the caller can relabel.
	/// </summary>
	public class FacebookConnectPanelView : BasePanelView
	{
		private Action _callback;

		public void Init(Action callback)
		{
			_callback = callback;
			RefreshLanguage();
		}

		public void OnConnectButtonClick()
		{
			SoundManager.PlayButtonGeneral();

			SC.Resolve<QUARENEXFacebookService>().Login(loggedIn =>
			{
				Close();
				if (_callback != null)
				{
					_callback();
				}
			});
		}
	}
}
