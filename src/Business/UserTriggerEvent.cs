using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// How many times the player triggered an event.
	/// </summary>
	public class UserTriggerEvent
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int TriggerEventId { get; set; }
		public int TriggerCount { get; set; }
		[Ignore]
		public TriggerEvent TriggerEvent { get; set; }
	}
}
