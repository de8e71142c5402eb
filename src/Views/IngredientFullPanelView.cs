namespace QUARENEX.Views
{
	/// <summary>
	/// Tells the player the ingredient storage is full.
	/// </summary>
	public class IngredientFullPanelView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
