using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A store product offered during an event after a given starter pack.
	/// </summary>
	public class EventPackConfig
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int EventId { get; set; }
		public int CurrentStarterPackConfigId { get; set; }
		public int StoreProductId { get; set; }
	}
}
