using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// Whether one first-open stats event has been sent.
	/// </summary>
	public class UserFirstOpen
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string StatsType { get; set; }
		public bool Opened { get; set; }
	}
}
