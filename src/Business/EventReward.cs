using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One reward level of an event and the event points it takes.
	/// </summary>
	public class EventReward
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int EventId { get; set; }
		public int Level { get; set; }
		public int RequireEventPoint { get; set; }
		public int RewardGroup { get; set; }
	}
}
