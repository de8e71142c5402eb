/*
 * Stores one SQLite row per player skill, keyed by the skill's id rather than an auto-increment
 * key, so each skill has at most one row.
 */
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's level in one skill.
	/// </summary>
	public class UserPlayerSkill
	{
		[PrimaryKey]
		public int PlayerSkillId { get; set; }
		public int Level { get; set; }
		public bool IsNew { get; set; }
		[Ignore]
		public PlayerSkill PlayerSkill { get; set; }
		[Ignore]
		public PlayerSkillLevel CurrentPlayerSkillLevel { get; set; }
		[Ignore]
		public PlayerSkillLevel NextPlayerSkillLevel { get; set; }
	}
}
