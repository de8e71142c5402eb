using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's remaining time on one buff.
	/// </summary>
	public class UserBuff
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int BuffId { get; set; }
		public int BuffAmount { get; set; }
		public int RemainTime { get; set; }
		[Ignore]
		public float LastUpdateTime { get; set; }
		[Ignore]
		public Buff Buff { get; set; }
	}
}
