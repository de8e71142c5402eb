using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// When an NPC may start a food quiz, and how many questions it has.
	/// </summary>
	public class FoodQuizConfig
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int NpcId { get; set; }
		public int StartDinerLevel { get; set; }
		public int EndDinerLevel { get; set; }
		public int RecipeCount { get; set; }
	}
}
