using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A cooking tool: its type, how it unlocks, its cook time and skill.
	/// </summary>
	public class Tool
	{
		[PrimaryKey]
		public int ToolId { get; set; }
		public string ToolType { get; set; }
		public int Rarity { get; set; }
		public int Order { get; set; }
		public int UnlockDinerLevel { get; set; }
		public string UnlockType { get; set; }
		public int UnlockRequireAmount { get; set; }
		public string ToolSkillType { get; set; }
		public float ToolSkillAmount { get; set; }
		public int GachaTime { get; set; }
	}
}
