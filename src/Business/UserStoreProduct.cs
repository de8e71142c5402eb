using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// How often the player has bought one store product.
	/// </summary>
	public class UserStoreProduct
	{
		[PrimaryKey]
		public int StoreProductId { get; set; }
		public int PurchaseCount { get; set; }
	}
}
