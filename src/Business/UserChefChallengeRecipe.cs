/*
 * Stores, as one SQLite row per chef challenge slot, the recipe placed there, its hint timer and
 * its shiny and completed flags.
 */
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's state in one chef challenge slot.
	/// </summary>
	public class UserChefChallengeRecipe
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int Slot { get; set; }
		public int RecipeId { get; set; }
		public int ShowHintRemainTime { get; set; }
		public bool Shiny { get; set; }
		public bool Completed { get; set; }
		/// <summary>
		/// Has no table column, so it is kept in memory only and is not saved.
		/// </summary>
		[Ignore]
		public float LastUpdateTime { get; set; }
		[Ignore]
		public ChefChallengeRecipe ChefChallengeRecipe { get; set; }
		[Ignore]
		public Recipe Recipe { get; set; }
	}
}
