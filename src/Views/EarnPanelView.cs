/*
 * Each Init overload fills the same icon, name and amount fields, from either a currency type or
 * an ingredient, and then calls RefreshLanguage.
 */
using QUARENEX.Business;
using UnityEngine.UI;

namespace QUARENEX.Views
{
	/// <summary>
	/// Shows what the player has just earned: a currency amount or an ingredient quantity.
	/// </summary>
	public class EarnPanelView : BasePanelView
	{
		public Image Icon;
		public Text NameText;
		public Text AmountText;

		public void Init(string currencyType, int amount)
		{
			// The sprite key is the lowercased currency type, e.g. "Coin" gives "icon_coin".
			Icon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + currencyType.ToLower());
			NameText.text = UserService.GetUIText(currencyType + "Text");
			AmountText.text = Converters.ShortenNumberText(amount);
			RefreshLanguage();
		}

		public void Init(Ingredient ingredient, int quantity)
		{
			Icon.sprite = ViewManager.UIAtlas.GetSprite(ingredient.Icon);
			NameText.text = UserService.GetOtherText("IngredientName", ingredient.IngredientId);
			// Unlike currency amounts, quantities are not shortened, e.g. 3 shows as "x3".
			AmountText.text = "x" + quantity.ToString();
			RefreshLanguage();
		}
	}
}
