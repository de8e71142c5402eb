using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// An event that an NPC or the diner triggers.
	/// </summary>
	public class TriggerEvent
	{
		[PrimaryKey]
		public int TriggerEventId { get; set; }
		public string TriggerEventType { get; set; }
		public string InputType { get; set; }
		public int NpcId { get; set; }
		public int StartDinerLevel { get; set; }
		public int EndDinerLevel { get; set; }
		public int RewardTriggerCount { get; set; }
	}
}
