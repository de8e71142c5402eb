using System;

namespace QUARENEX.Views
{
	/// <summary>
	/// The server event's progress and rewards. The callback, when given, runs once the panel
	/// closes.
	/// </summary>
	public class EventPanelView : BasePanelView
	{
		private Action _callback;

		public void Init(Action callback)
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
