using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A recipe that event challenges may ask for.
	/// </summary>
	public class EventRecipePool
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int EventId { get; set; }
		public int RecipeId { get; set; }
		public int UnlockDinerLevel { get; set; }
	}
}
