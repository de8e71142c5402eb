using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// An ingredient: its type, rarity, unlock level, flavor value and gacha pattern size.
	/// </summary>
	public class Ingredient
	{
		[PrimaryKey]
		public int IngredientId { get; set; }
		public string IngredientType { get; set; }
		public int Rarity { get; set; }
		public int UnlockDinerLevel { get; set; }
		public int InitQuantity { get; set; }
		public int GachaFVGain { get; set; }
		public string Icon { get; set; }
		public int PatternWidth { get; set; }
		public int PatternHeight { get; set; }
	}
}
