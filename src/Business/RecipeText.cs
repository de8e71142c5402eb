using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A recipe's name or other text in each language.
	/// </summary>
	public class RecipeText
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string RecipeTextType { get; set; }
		public int RecipeId { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
		public string TextJP { get; set; }
		public string TextKR { get; set; }
		public string TextFR { get; set; }
		public string TextRU { get; set; }
	}
}
