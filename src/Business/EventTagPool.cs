using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A tag that event challenges may ask for.
	/// </summary>
	public class EventTagPool
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int EventId { get; set; }
		public int TagId { get; set; }
		public int UnlockDinerLevel { get; set; }
	}
}
