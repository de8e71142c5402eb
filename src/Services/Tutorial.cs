/*
 * Names the tutorial steps as string keys, each equal to its constant's name. UserService's
 * tutorial checks take these strings, and the shop gacha panel passes some of them as literals, so
 * a value and those literals must change together.
 */
namespace QUARENEX.Services
{
	/// <summary>
	/// The tutorial steps in the order of the chain: each step requires the one before it.
	/// </summary>
	public class Tutorial
	{
		public const string IntroDialog2 = "IntroDialog2";
		public const string BubbleCookArrow = "BubbleCookArrow";
		public const string SelectIngredient1Arrow = "SelectIngredient1Arrow";
		public const string SelectIngredient2Arrow = "SelectIngredient2Arrow";
		public const string StartCookArrow = "StartCookArrow";
		public const string RushCookDialog = "RushCookDialog";
		public const string BubbleRushArrow = "BubbleRushArrow";
		public const string BubbleCollectArrow = "BubbleCollectArrow";
		public const string PreShopDialog = "PreShopDialog";
		public const string ShopButtonArrow = "ShopButtonArrow";
		public const string ShopKeeperDialog = "ShopKeeperDialog";
		public const string NormalGachaArrow = "NormalGachaArrow";
		/// <summary>
		/// The gacha panel starts this dialog when it opens, and waits for it to finish before
		/// starting PatternHintArrow.
		/// </summary>
		public const string PatternHintDialog = "PatternHintDialog";
		/// <summary>
		/// The first card flip after this step has started finishes it.
		/// </summary>
		public const string PatternHintArrow = "PatternHintArrow";
		/// <summary>
		/// Started when a draw ends, which also tracks the attempts used.
		/// </summary>
		public const string AddStepDialog = "AddStepDialog";
		/// <summary>
		/// Started when the gacha panel closes.
		/// </summary>
		public const string FinishShopDialog = "FinishShopDialog";
		public const string PreChallengeDialog = "PreChallengeDialog";
		public const string ChallengeButtonArrow = "ChallengeButtonArrow";
		public const string FinishDialog = "FinishDialog";
		public const string MagicPowderDialog = "MagicPowderDialog";
		public const string AddMagicPowderArrow = "AddMagicPowderArrow";
		public const string ToolIntroDialog = "ToolIntroDialog";
		public const string ToolUpgradeButtonArrow = "ToolUpgradeButtonArrow";
		public const string ToolTypeButtonArrow = "ToolTypeButtonArrow";
		public const string ToolElementArrow = "ToolElementArrow";
		public const string ToolConfirmBuyArrow = "ToolConfirmBuyArrow";
		public const string GachaRecipeInfoDialog = "GachaRecipeInfoDialog";
		public const string GachaRecipeInfoButtonArrow = "GachaRecipeInfoButtonArrow";
	}
}
