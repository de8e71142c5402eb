using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One level of a player skill: its amount and upgrade price.
	/// </summary>
	public class PlayerSkillLevel
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int PlayerSkillId { get; set; }
		public int Level { get; set; }
		public float Amount { get; set; }
		public string UpgradeCurrencyType { get; set; }
		public int UpgradeCurrencyAmount { get; set; }
	}
}
