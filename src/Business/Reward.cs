using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One item of a reward group.
	/// </summary>
	public class Reward
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int RewardGroup { get; set; }
		public string RewardType { get; set; }
		public int RewardReferenceId { get; set; }
		public int RewardAmount { get; set; }
		public int RewardDuration { get; set; }
	}
}
