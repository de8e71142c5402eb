using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's stock of one ingredient.
	/// </summary>
	public class UserIngredient
	{
		[PrimaryKey]
		public int IngredientId { get; set; }
		public int Quantity { get; set; }
		public bool IsNew { get; set; }
		public bool PatternDiscovered { get; set; }
		[Ignore]
		public Ingredient Ingredient { get; set; }
	}
}
