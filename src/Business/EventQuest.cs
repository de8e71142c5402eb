using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A quest an event guest brings to a seat.
	/// </summary>
	public class EventQuest
	{
		[PrimaryKey]
		public int EventQuestId { get; set; }
		public int Seat { get; set; }
		public int Difficulty { get; set; }
		public int UnlockDinerLevel { get; set; }
		public int EarnCoin { get; set; }
	}
}
