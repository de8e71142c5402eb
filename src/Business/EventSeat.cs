using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// An event guest seat.
	/// </summary>
	public class EventSeat
	{
		[PrimaryKey]
		public int Seat { get; set; }
		public int UnlockDinerLevel { get; set; }
		public int EarnEventPoint { get; set; }
	}
}
