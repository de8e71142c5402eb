using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The highest reward level the player reached in an event.
	/// </summary>
	public class UserEventRecord
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int EventId { get; set; }
		public int EventRewardLevel { get; set; }
	}
}
