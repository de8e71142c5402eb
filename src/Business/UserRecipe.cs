/*
 * Stores one SQLite row per recipe, keyed by the recipe id, with the player's unlock, hint, shiny,
 * rating and gacha counters.
 */
using System.Collections.Generic;
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's progress on one recipe.
	/// </summary>
	public class UserRecipe
	{
		[PrimaryKey]
		public int RecipeId { get; set; }
		public bool IsUnlocked { get; set; }
		public bool IsNew { get; set; }
		public bool ShowHint { get; set; }
		public bool ShinyDiscovered { get; set; }
		public int FV { get; set; }
		public int Rating { get; set; }
		public int GachaCount { get; set; }
		public int RecipePoolGachaCount { get; set; }
		public int GemStep { get; set; }
		/// <summary>
		/// The linked recipe, ingredients, tags and ratings are not saved and stay null on a
		/// freshly read row until something sets them.
		/// </summary>
		[Ignore]
		public Recipe Recipe { get; set; }
		[Ignore]
		public Ingredient Ingredient1 { get; set; }
		[Ignore]
		public Ingredient Ingredient2 { get; set; }
		[Ignore]
		public List<Tag> TagList { get; set; }
		[Ignore]
		public RecipeRating CurrentRecipeRating { get; set; }
		[Ignore]
		public RecipeRating NextRecipeRating { get; set; }
	}
}
