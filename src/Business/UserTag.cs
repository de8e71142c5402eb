using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// How often the player has matched one tag.
	/// </summary>
	public class UserTag
	{
		[PrimaryKey]
		public int TagId { get; set; }
		public int MatchCount { get; set; }
		[Ignore]
		public Tag Tag { get; set; }
	}
}
