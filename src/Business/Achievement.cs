using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One level of an achievement type: the target amount and its currency reward.
	/// </summary>
	public class Achievement
	{
		[PrimaryKey]
		public int AchievementId { get; set; }
		public string AchievementType { get; set; }
		public int Level { get; set; }
		public int Amount { get; set; }
		public string RewardCurrencyType { get; set; }
		public int RewardCurrencyAmount { get; set; }
		public string GooglePlayAchievementId { get; set; }
		public string Icon { get; set; }
		public int Order { get; set; }
	}
}
