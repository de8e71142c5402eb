/*
 * Holds string keys, grouped by game flow: player creation, tutorial, storage upgrade, starter
 * pack, levels, cooking, food quiz, purchases, rating, event levels and first-open screens. Keys
 * without braces are fixed. Keys with {0} or {1} are composite format templates that callers fill
 * in before use. Every member is a compile-time constant, so the class holds no state and needs no
 * instance.
 */
namespace QUARENEX.Services
{
    public class StatsType
    {
		/// <summary>
		/// The numeric part of these four keys orders the creation steps, from 001 to 004.
		/// </summary>
		public const string CreatePlayer1 = "create_001_choosegender";
		public const string CreatePlayer2 = "create_002_next";
		public const string CreatePlayer3 = "create_003_confirmname";
		public const string CreatePlayer4 = "create_004_go";
		/// <summary>
		/// Two placeholders are filled in order; for example string.Format(Tutorial, 3, 2) yields
		/// "tutorial_3_2". Used unformatted, the literal braces stay in the key.
		/// </summary>
		public const string Tutorial = "tutorial_{0}_{1}";
		public const string TutorialShopGachaStepCount = "tutorial_shopgachastepcount";

		public const string UpgradeStorageTap = "upgradestorage_tap";
		public const string UpgradeStorageClose = "upgradestorage_close";
		public const string UpgradeStorageUpgrade = "upgradestorage_upgrade";


		/// <summary>
		/// Each starter pack key takes one argument in {0}, so all five stages of one pack end in
		/// the same suffix.
		/// </summary>
		public const string StarterPackOpen = "starterpack_open_{0}";
		public const string StarterPackClose = "starterpack_close_{0}";
		public const string StarterPackPurchaseAttempt = "starterpack_purchaseattempt_{0}";
		public const string StarterPackPurchaseFail = "starterpack_purchasefail_{0}";
		public const string StarterPackPurchaseSuccess = "starterpack_purchasesuccess_{0}";

		/// <summary>
		/// These three level keys share one {0} argument, so values for the same level line up
		/// under one suffix.
		/// </summary>
		public const string LevelDishCount = "level_dishcount_{0}";
		public const string LevelPlayTime = "level_playtime_{0}";
		public const string LevelCoinAmount = "level_coinamount_{0}";

		/// <summary>
		/// Cook and CookResult are fixed keys, while CookRush needs a {0} argument.
		/// </summary>
		public const string Cook = "cook";
		public const string CookRush = "cook_rush_{0}";
		public const string CookResult = "cook_result";

		public const string FoodQuizStart = "foodquiz_start";
		public const string FoodQuizCorrect = "foodquiz_correct";
		public const string FoodQuizWrong = "foodquiz_wrong";
		public const string TriggerEvent = "triggerevent_{0}";
		public const string BuyTool = "buy_tool_{0}";
		/// <summary>
		/// Unlike the other Buy keys, BuyPlayerSkill takes two arguments, filled into {0} and {1}
		/// in order.
		/// </summary>
		public const string BuyPlayerSkill = "buy_playerskill_{0}_{1}";
		public const string BuyBooster = "buy_booster_{0}";
		public const string BuyCustomization = "buy_customization_{0}";
		public const string ShopBuyVideo = "shopbuy_video";
		public const string ShopGachaAddStepVideo = "shopgacha_addstep_video";
		/// <summary>
		/// The three gacha keys take one argument each; ShopGachaAddStepVideo above is fixed.
		/// </summary>
		public const string ShopGacha = "shopgacha_{0}";
		public const string ShopGachaGem = "shopgacha_gem_{0}";
		public const string ShopGachaVideo = "shopgacha_video_{0}";

		public const string RateUsOpen = "rateus_open";
		public const string RateUsRating = "rateus_rating";

		/// <summary>
		/// Start and finish keys use the same two-argument layout, so a start and a finish for the
		/// same arguments differ only in the word start or finish.
		/// </summary>
		public const string EventLevelStart = "event_level_start_{0}_{1}";
		public const string EventLevelFinish = "event_level_finish_{0}_{1}";

		/// <summary>
		/// All first-open keys are fixed strings with no placeholders.
		/// </summary>
		public const string FirstOpenStore = "firstopen_store";
		public const string FirstOpenAchievement = "firstopen_achievement";
		public const string FirstOpenIngredient = "firstopen_ingredient";

		public const string FirstOpenEdit = "firstopen_edit";
		public const string FirstOpenEditKitchenBackground = "firstopen_edit_kitchenbackground";
		public const string FirstOpenEditKitchenWindow = "firstopen_edit_kitchenwindow";
		/// <summary>
		/// The four decoration keys differ only in their trailing digit, 1 to 4.
		/// </summary>
		public const string FirstOpenEditKitchenDecoration1 = "firstopen_edit_kitchendecoration1";
		public const string FirstOpenEditKitchenDecoration2 = "firstopen_edit_kitchendecoration2";
		public const string FirstOpenEditKitchenDecoration3 = "firstopen_edit_kitchendecoration3";
		public const string FirstOpenEditKitchenDecoration4 = "firstopen_edit_kitchendecoration4";
		public const string FirstOpenEditKitchenTable = "firstopen_edit_kitchentable";
		public const string FirstOpenEditKitchenPet = "firstopen_edit_kitchenpet";
		public const string FirstOpenEditPlayer = "firstopen_edit_player";

		public const string FirstOpenOption = "firstopen_option";
		public const string FirstOpenOptionStore = "firstopen_option_store";
		public const string FirstOpenOptionRecipe = "firstopen_option_recipe";
		public const string FirstOpenOptionProfile = "firstopen_option_profile";
		public const string FirstOpenOptionIngredient = "firstopen_option_ingredient";
		public const string FirstOpenOptionTool = "firstopen_option_tool";
		public const string FirstOpenOptionMailbox = "firstopen_option_mailbox";
		public const string FirstOpenOptionSetting = "firstopen_option_setting";
		public const string FirstOpenOptionWhatsNew = "firstopen_option_whatsnew";

		public const string FirstOpenTool = "firstopen_tool";
		public const string FirstOpenPlayerSkill = "firstopen_playerskill";
		public const string FirstOpenBooster = "firstopen_booster";
		public const string FirstOpenShop = "firstopen_shop";
		public const string FirstOpenShopGacha = "firstopen_shopgacha";
		public const string FirstOpenRecipe = "firstopen_recipe";
		public const string FirstOpenFoodQuiz = "firstopen_foodquiz";
    }
}
