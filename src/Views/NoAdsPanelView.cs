namespace QUARENEX.Views
{
	/// <summary>
	/// Tells the player no video ad is available.
	/// </summary>
	public class NoAdsPanelView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
