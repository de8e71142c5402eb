using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// An in-app product: its SKU, price, contents and offer duration.
	/// </summary>
	public class StoreProduct
	{
		[PrimaryKey]
		public int StoreProductId { get; set; }
		public string Sku { get; set; }
		public string StoreType { get; set; }
		public string Icon { get; set; }
		public float PurchaseCost { get; set; }
		public int RewardGroup { get; set; }
		public bool IsConsumable { get; set; }
		public int BundleDuration { get; set; }
	}
}
