using System;

namespace QUARENEX.Views
{
	/// <summary>
	/// Confirms saving the game to, or loading it from, the cloud. The callback, when given, runs
	/// once the panel closes.
	/// </summary>
	public class CloudActionPanelView : BasePanelView
	{
		private Action _callback;

		public void Init(bool isLoad, Action callback)
		{
			_callback = callback;
			RefreshLanguage();
		}

		public override void Close()
		{
			base.Close();
			if (_callback != null)
			{
				_callback();
			}
		}
	}
}
