namespace QUARENEX.Views
{
	/// <summary>
	/// The in-app store, opened on one of its tabs.
	/// </summary>
	public class StoreProductPanelView : BasePanelView
	{
		public string CurrentTab { get; private set; }

		public void Init(string tab)
		{
			CurrentTab = tab;
			RefreshLanguage();
		}
	}
}
