using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// How many dishes a tool type makes from ingredients of one rarity.
	/// </summary>
	public class ToolConfig
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string ToolType { get; set; }
		public int IngredientRarity { get; set; }
		public int DishCount { get; set; }
	}
}
