using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One weighted ingredient offer of a shop slot, for a range of diner levels.
	/// </summary>
	public class ShopBuyConfig
	{
		[PrimaryKey]
		public int ShopBuyConfigId { get; set; }
		public int Slot { get; set; }
		public int StartDinerLevel { get; set; }
		public int EndDinerLevel { get; set; }
		public int IngredientId { get; set; }
		public int Quantity { get; set; }
		public string UnlockType { get; set; }
		public int UnlockRequireAmount { get; set; }
		public float Weight { get; set; }
	}
}
