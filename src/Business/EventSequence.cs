using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The quest difficulty of one step in a seat's sequence.
	/// </summary>
	public class EventSequence
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int Seat { get; set; }
		public int Sequence { get; set; }
		public int Difficulty { get; set; }
	}
}
