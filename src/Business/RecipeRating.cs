using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One recipe rating: the flavor value it takes and its serve coin multiplier.
	/// </summary>
	public class RecipeRating
	{
		[PrimaryKey]
		public int Rating { get; set; }
		public int RequireFV { get; set; }
		public float ServeCoinMultiplier { get; set; }
	}
}
