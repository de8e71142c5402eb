using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A recipe tag, such as a region or a main ingredient.
	/// </summary>
	public class Tag
	{
		[PrimaryKey]
		public int TagId { get; set; }
		public string TagType { get; set; }
	}
}
