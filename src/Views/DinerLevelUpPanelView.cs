namespace QUARENEX.Views
{
	/// <summary>
	/// Announces that the diner has levelled up.
	/// </summary>
	public class DinerLevelUpPanelView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
