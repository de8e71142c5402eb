namespace QUARENEX.Views
{
	/// <summary>
	/// The notes of the current version.
	/// </summary>
	public class WhatsNewPanelView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
