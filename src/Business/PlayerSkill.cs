using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A player skill and the diner level that shows it.
	/// </summary>
	public class PlayerSkill
	{
		[PrimaryKey]
		public int PlayerSkillId { get; set; }
		public int UnlockDinerLevel { get; set; }
	}
}
