using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One weighted pair of ingredients a shop gacha can hide, with its bonus coin cards, for a
	/// range of diner levels.
	/// </summary>
	public class ShopGachaConfig
	{
		[PrimaryKey]
		public int ShopGachaConfigId { get; set; }
		public int ShopGachaId { get; set; }
		public int StartDinerLevel { get; set; }
		public int EndDinerLevel { get; set; }
		public string IngredientType1 { get; set; }
		public int IngredientRarity1 { get; set; }
		public int IngredientQuantity1 { get; set; }
		public string IngredientType2 { get; set; }
		public int IngredientRarity2 { get; set; }
		public int IngredientQuantity2 { get; set; }
		public int BonusCoinCount { get; set; }
		public int BonusCoin { get; set; }
		public float Weight { get; set; }
	}
}
