using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The offer the player sees in one shop slot.
	/// </summary>
	public class UserShopSlot
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int Slot { get; set; }
		public bool IsUnlocked { get; set; }
		public int ShopBuyConfigId { get; set; }
		public bool Purchased { get; set; }
		public float PriceModifier { get; set; }
		[Ignore]
		public ShopBuyConfig ShopBuyConfig { get; set; }
		[Ignore]
		public ShopSlot ShopSlot { get; set; }
	}
}
