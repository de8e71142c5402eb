using System.Collections.Generic;

namespace QUARENEX.Business
{
	/// <summary>
	/// One food quiz: its config, the two tags asked for, and per question the recipes offered
	/// (the matching one first).
	/// </summary>
	public class FoodQuizQuestionData
	{
		public FoodQuizConfig FoodQuizConfig { get; set; }
		public List<Tag> TagList { get; set; }
		public List<List<UserRecipe>> RecipeList { get; set; }
	}
}
