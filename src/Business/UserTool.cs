using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's state of one tool.
	/// </summary>
	public class UserTool
	{
		[PrimaryKey]
		public int ToolId { get; set; }
		public int Level { get; set; }
		public bool IsUnlocked { get; set; }
		public bool IsNew { get; set; }
		[Ignore]
		public Tool Tool { get; set; }
	}
}
