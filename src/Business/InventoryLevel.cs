using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One ingredient storage level: its capacity and the price to reach it.
	/// </summary>
	public class InventoryLevel
	{
		[PrimaryKey]
		public int Level { get; set; }
		public int Count { get; set; }
		public string UpgradeCurrencyType { get; set; }
		public int UpgradeCurrencyAmount { get; set; }
	}
}
