using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One weighted currency bonus a shop gacha can hide, for a range of diner levels.
	/// </summary>
	public class ShopGachaBonus
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int ShopGachaId { get; set; }
		public int StartDinerLevel { get; set; }
		public int EndDinerLevel { get; set; }
		public string CurrencyType { get; set; }
		public int CurrencyAmount { get; set; }
		public float Weight { get; set; }
	}
}
