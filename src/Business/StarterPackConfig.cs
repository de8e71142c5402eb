using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One starter pack offer and the offers that follow a purchase or a timeout.
	/// </summary>
	public class StarterPackConfig
	{
		[PrimaryKey]
		public int StarterPackConfigId { get; set; }
		public int StoreProductId { get; set; }
		public bool AutoPopup { get; set; }
		public int YesNextStarterPackConfigId { get; set; }
		public int NoNextStarterPackConfigId { get; set; }
	}
}
