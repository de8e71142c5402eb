namespace QUARENEX.Views
{
	/// <summary>
	/// The player's ingredients.
	/// </summary>
	public class IngredientPanelView : BasePanelView
	{
		public void Init()
		{
			RefreshLanguage();
		}
	}
}
