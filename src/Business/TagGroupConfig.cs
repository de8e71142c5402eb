using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The three tags shared by the recipes of one tag group.
	/// </summary>
	public class TagGroupConfig
	{
		[PrimaryKey]
		public int TagGroup { get; set; }
		public int TagId1 { get; set; }
		public int TagId2 { get; set; }
		public int TagId3 { get; set; }
	}
}
