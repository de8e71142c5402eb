/*
 * Keeps the story event passed to Init and refreshes the panel's text in the current language.
 */
using QUARENEX.Business;

namespace QUARENEX.Views
{
	/// <summary>
	/// Plays a story event.
	/// </summary>
	public class TriggerEventPanelView : BasePanelView
	{
		public TriggerEvent TriggerEvent { get; private set; }

		public void Init(TriggerEvent triggerEvent)
		{
			TriggerEvent = triggerEvent;
			RefreshLanguage();
		}
	}
}
