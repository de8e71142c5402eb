namespace QUARENEX.Views
{
	/// <summary>
	/// The cookbook: every recipe and the player's progress in it.
	/// </summary>
	public class RecipeIndexPanelView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
