namespace QUARENEX.Business
{
	/// <summary>
	/// One cooked dish: the recipe, whether it is new or shiny, its flavor value or gem step
	/// progress from before to after, and the challenge slot it completed.
	/// </summary>
	public class GachaRecipeData
	{
		public UserRecipe UserRecipe { get; set; }
		public bool IsNew { get; set; }
		public bool IsShiny { get; set; }
		public MagicPowderEffect MagicPowderEffect { get; set; }
		public int RefundIngredientId { get; set; }
		public int FromFV { get; set; }
		public int ToFV { get; set; }
		public int FromRating { get; set; }
		public int ToRating { get; set; }
		public int FromNumerator { get; set; }
		public int FromDenominator { get; set; }
		public int ToNumerator { get; set; }
		public int ToDenominator { get; set; }
		public bool EarnGemStep { get; set; }
		public UserChefChallengeRecipe UserChefChallengeRecipe { get; set; }
		public int ChefChallengeRecipeProgress { get; set; }
		public UserEventChallengeRecipe UserEventChallengeRecipe { get; set; }
	}
}
