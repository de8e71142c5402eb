/*
 * Holds one UI label's display text in seven languages, stored as a SQLite row keyed by an
 * auto-incremented id.
 */
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A UI label's text in each language.
	/// </summary>
	public class UIText
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		/// <summary>
		/// Neither the key nor marked unique, so nothing here stops two rows from sharing one name.
		/// </summary>
		public string UITextName { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
		public string TextJP { get; set; }
		public string TextKR { get; set; }
		public string TextFR { get; set; }
		public string TextRU { get; set; }
	}
}
