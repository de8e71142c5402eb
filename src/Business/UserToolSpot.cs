using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The tool the player has placed for one tool type.
	/// </summary>
	public class UserToolSpot
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string ToolType { get; set; }
		public int ToolId { get; set; }
		[Ignore]
		public Tool Tool { get; set; }
	}
}
