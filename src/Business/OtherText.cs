using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A text of another table's row (by type and id) in each language.
	/// </summary>
	public class OtherText
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string OtherTextType { get; set; }
		public int ReferenceId { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
		public string TextJP { get; set; }
		public string TextKR { get; set; }
		public string TextFR { get; set; }
		public string TextRU { get; set; }
	}
}
