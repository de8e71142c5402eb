using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A tutorial step's text in each language, and the NPC who says it.
	/// </summary>
	public class TutorialText
	{
		[PrimaryKey]
		public string TutorialName { get; set; }
		public int NpcId { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
		public string TextJP { get; set; }
		public string TextKR { get; set; }
		public string TextFR { get; set; }
		public string TextRU { get; set; }
	}
}
