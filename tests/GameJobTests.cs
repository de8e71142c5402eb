/*
 * Drives the game through Host, which taps view methods by name, waits game seconds and dumps a
 * view's displayed lines. It then checks both the screens and the UserService state behind them.
 * The facts cover the shop gacha flow, server events switched on by an environment variable,
 * Google Play sign-in, and a paid starter pack. PlayGamesPlatform.AnswerSignedIn and
 * StandInStore.AnswerPaid are static switches, so the sign-in fact resets its switches in a
 * finally block.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using Melsatra;
using QUARENEX.Services;
using QUARENEX.Views;
using UnityEngine.Purchasing;
using Xunit;

namespace QUARENEX.Tests
{
	public class GameJobTests : GameTest
	{
		/// <summary>
		/// Matches the end of each dumped line. The view-path prefix of a line is ignored, so
		/// "ResultViewList0/RewardAmountText: x3" matches however deep it sits.
		/// </summary>
		bool Shows(string view, string text)
		{
			return Host.Show(view).Any(x => x.EndsWith(text));
		}

		/// <summary>
		/// Calls Show with "true" and then Init, the same order used for OptionPanelView.
		/// </summary>
		void OpenShop()
		{
			Host.Tap("ShopPanelView", "Show", "true");
			Host.Tap("ShopPanelView", "Init");
		}

		int Stock(int ingredientId)
		{
			return UserService.GetUserIngredient(ingredientId).Quantity;
		}

		[Fact]
		public void GachaDrawEarnsOnlyTheCompletedPatternAndShowsTheResult()
		{
			UserService.CheckFinishTutorial("PatternHintDialog");
			OpenShop();
			var gacha = UserService.GetUserShopGacha(1);
			var energy = gacha.Energy;
			var stock = UserService.UserIngredientList.ToDictionary(x => x.IngredientId, x => x.Quantity);
			Host.Tap("ShopPanelView", "OnNormalGachaButtonClick");

			var panel = (ShopGachaPanelView)Host.FindView("ShopGachaPanelView");
			// The board has 25 tiles, found by index-suffixed view names.
			var tiles = Enumerable.Range(0, 25).Select(i => (ShopGachaTileView)Host.FindView("ShopGachaTileView#" + i)).ToList();
			var found = tiles.First(x => x.Ingredient != null);
			var missed = tiles.First(x => x.Ingredient != null && x.Ingredient != found.Ingredient);
			var coin = tiles.First(x => x.BonusCoin > 0);
			// A coin tile is tapped first, so the result list below shows the ingredient at index
			// 0 and the coin at index 1.
			Host.Tap("ShopGachaTileView#" + tiles.IndexOf(coin), "OnItemButtonClick");
			Assert.Equal("SFX_card_select", Host.Root.SoundManager.LastSound);
			// The tap order is: every tile of one ingredient, then one tile of another ingredient,
			// then empty tiles. TakeWhile is lazy, so the attempt counter is read before each tap
			// and tapping stops at "0".
			var flips = tiles.Where(x => x.Ingredient == found.Ingredient).Append(missed)
				.Concat(tiles.Where(x => x.Ingredient == null && x.BonusItem == null && x.BonusCoin == 0));
			foreach (var tile in flips.TakeWhile(x => panel.AttemptCountText.text != "0"))
			{
				Host.Tap("ShopGachaTileView#" + tiles.IndexOf(tile), "OnItemButtonClick");
			}
			// The last tap is a miss.
			Assert.Equal("SFX_card_incorrect", Host.Root.SoundManager.LastSound);
			Host.Wait(2);

			Assert.Equal(energy - 1, gacha.Energy);
			Assert.True(Shows("ShopPanelView", "NormalGachaEnergyText: " + (energy - 1) + "/" + gacha.MaxEnergy));
			// Only the completed pattern's ingredient is added. The ingredient tapped once stays
			// at its old stock.
			Assert.Equal(stock[found.Ingredient.IngredientId] + found.IngredientQuantity, Stock(found.Ingredient.IngredientId));
			Assert.Equal(stock[missed.Ingredient.IngredientId], Stock(missed.Ingredient.IngredientId));
			Assert.True(panel.ResultContainer.activeSelf);
			Assert.True(Shows("ShopGachaPanelView", "ResultViewList0/RewardAmountText: x" + found.IngredientQuantity));
			Assert.True(Shows("ShopGachaPanelView", "ResultViewList1/RewardAmountText: " + coin.BonusCoin));
			Assert.DoesNotContain(Host.Show("ShopGachaPanelView"), x => x.Contains("ResultViewList2"));
		}

		[Fact]
		public void GachaWithFullStorageOpensTheFullPanelInstead()
		{
			UserService.CheckFinishTutorial("PatternHintDialog");
			OpenShop();
			// Adds exactly the free space, so storage is full when the gacha button is tapped.
			UserService.EarnIngredient(1, UserService.UserData.CurrentInventoryLevel.Count - UserService.GetTotalIngredientQuantity());
			var energy = UserService.GetUserShopGacha(1).Energy;
			Host.Tap("ShopPanelView", "OnNormalGachaButtonClick");

			Assert.True(Host.Root.ViewManager.IngredientFullPanelView.IsShowing());
			Assert.False(Host.Root.ViewManager.ShopGachaPanelView.IsShowing());
			// The full panel opens in place of the gacha, and no energy is spent.
			Assert.Equal(energy, UserService.GetUserShopGacha(1).Energy);
		}

		[Fact]
		public void GachaEnergyComesBackAfterTheRefillTime()
		{
			OpenShop();
			var gacha = UserService.GetUserShopGacha(1);
			UserService.UseShopGachaEnergy(gacha);
			Assert.True(Shows("ShopPanelView", "NormalGachaEnergyText: 4/5"));

			// Five seconds beyond the refill time give one energy back, taking it from 4/5 to 5/5.
			Host.Wait(UserService.GetShopGachaEnergyRefreshTime(1) + 5);

			Assert.True(Shows("ShopPanelView", "NormalGachaEnergyText: 5/5"));
		}

		[Fact]
		public void ServerEventRunsItsJobsAtStartOnlyWhenTheServerNamesOne()
		{
			UserService.DinerLevelUp();
			// no event pack is set up while a starter pack is active: let the three run out
			for (var i = 0; i < 3; i++)
			{
				UserService.TimeoutUserStarterPack(true);
			}
			// Without the variable, Restart gives no event, and no seat holds a quest.
			Restart();
			Assert.False(UserService.HasServerEvent());
			Assert.All(UserService.UserEventSeatList, x => Assert.Equal(0, x.EventQuestId));

			Environment.SetEnvironmentVariable("QUARENEX_SERVER_EVENT", "1");
			Restart();

			Assert.True(UserService.HasServerEvent());
			// At diner level 2, two seats are open. Each gets an active quest for its own seat,
			// and each challenge entry names a recipe or a tag.
			var seats = UserService.UserEventSeatList.Where(x => x.EventSeat.UnlockDinerLevel <= 2).ToList();
			Assert.Equal(2, seats.Count);
			Assert.All(seats, x => Assert.Equal("Active", x.ActionType));
			Assert.All(seats, x => Assert.Equal(x.Seat, x.EventQuest.Seat));
			Assert.All(UserService.UserEventSeatList.Except(seats), x => Assert.Equal(0, x.EventQuestId));
			Assert.All(seats.SelectMany(x => UserService.GetUserEventChallengeRecipeList(x.Seat)), x => Assert.True(x.RecipeId > 0 || x.TagId > 0));
			Assert.Equal(1, UserService.UserData.NextEventReward.Level);
			Assert.True(UserService.CanShowEventPack());

			Host.Wait(2);
			var remain = UserService.UserData.EventRemainTime;
			Assert.InRange(remain, 1, ServerEventService.DefaultEventDuration);
			Host.Wait(10);
			// Ten waited seconds are checked with one second of slack either way.
			Assert.InRange(remain - UserService.UserData.EventRemainTime, 9, 11);
		}

		[Fact]
		public void SocialAchievementIsReportedOnlyOnceSignedIn()
		{
			Host.Tap("OptionPanelView", "Show", "true");
			Host.Tap("OptionPanelView", "Init");
			var achievement = UserService.UserAchievementList.First(x => x.Achievement.AchievementType == "ShinyDish");
			try
			{
				// Before sign-in, the achievement amount reaches its target but is not submitted.
				Host.Tap("OptionPanelView", "OnGooglePlayButtonClick");
				UserService.UpdateAchievementAmount("ShinyDish");
				Assert.Equal(achievement.Achievement.Amount, achievement.Amount);
				Assert.False(achievement.SocialAchievementSubmitted);

				// Once signed in, the same update submits the achievement, and the Google Play
				// button is hidden.
				PlayGamesPlatform.AnswerSignedIn = true;
				Host.Tap("OptionPanelView", "OnGooglePlayButtonClick");
				UserService.UpdateAchievementAmount("ShinyDish");
				Assert.True(achievement.SocialAchievementSubmitted);
				Assert.False(((OptionPanelView)Host.FindView("OptionPanelView")).GooglePlayButton.gameObject.activeSelf);
			}
			finally
			{
				// Both statics are reset so that later tests start signed out.
				PlayGamesPlatform.AnswerSignedIn = false;
				PlayGamesPlatform.Instance.localUser.authenticated = false;
			}
		}

		[Fact]
		public void PaidStarterPackIsGrantedOnlyOnce()
		{
			var data = UserService.UserData;
			var gems = data.UserGem;
			var coins = data.UserCoin;
			StandInStore.AnswerPaid = true;
			SC.Resolve<IAPService>().Purchase("quarenex_starter_pack_1");
			// The second purchase of the same product must grant nothing. The gems, coins, gold
			// pan, purchase count and Cooldown state show a single grant.
			SC.Resolve<IAPService>().Purchase("quarenex_starter_pack_1");

			Assert.Equal(gems + 100, data.UserGem);
			Assert.Equal(coins + 2000, data.UserCoin);
			Assert.True(UserService.GetUserTool(3).IsUnlocked);
			Assert.Equal(1, UserService.GetUserStoreProduct(11).PurchaseCount);
			Assert.Equal("Cooldown", UserService.UserStarterPack.ActionType);
		}
	}
}
