/*
 * Stores, as one SQLite row per event seat, the event, quest and guest placed there, the current
 * action, its remaining time and a sequence number.
 */
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's state at one event seat.
	/// </summary>
	public class UserEventSeat
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int Seat { get; set; }
		public int EventId { get; set; }
		public int EventQuestId { get; set; }
		public int GuestId { get; set; }
		public string ActionType { get; set; }
		public int RemainTime { get; set; }
		public int Sequence { get; set; }
		/// <summary>
		/// Memory only; the table has no column for it.
		/// </summary>
		[Ignore]
		public float LastUpdateTime { get; set; }
		[Ignore]
		public EventSeat EventSeat { get; set; }
		[Ignore]
		public EventQuest EventQuest { get; set; }
	}
}
