using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A dish: the tool and ingredient group that cook it and what serving it pays.
	/// </summary>
	public class Recipe
	{
		[PrimaryKey]
		public int RecipeId { get; set; }
		public string ToolType { get; set; }
		public int IngredientGroup { get; set; }
		public int TagGroup { get; set; }
		public int UnlockDinerLevel { get; set; }
		public int EventId { get; set; }
		public int ServeCoin { get; set; }
		public int ShowHintTime { get; set; }
		public int RequireGemStep { get; set; }
	}
}
