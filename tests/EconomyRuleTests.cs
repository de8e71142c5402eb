/*
 * Exercises the economy rules by calling UserService directly and asserting on UserData, UserStats
 * and the per-item user records, with no views involved. Expected numbers come from the start
 * state the asserts imply: for example, one cook leaves two each of ingredients 1 and 4 and three
 * cooks leave none, so each starts at three. Cook, CookAndCollect and Quantity wrap the start,
 * rush and collect sequence that most facts repeat. Timers are driven two ways:
 * ResumeUpdateGameTime applies a whole time gap in one call, and UpdateGameProgress advances by
 * frame time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARENEX.Business;
using Xunit;

namespace QUARENEX.Tests
{
	public class EconomyRuleTests : GameTest
	{
		/// <summary>
		/// Starts a cook on the given spot with the tool spot of toolType. The defaults,
		/// ingredients 1 and 4 on the Pan, are the pair asserted below as the only Pan pair. The
		/// spot object is returned so that callers can rush and collect it.
		/// </summary>
		UserCookSpot Cook(int spot, int ingredient1 = 1, int ingredient2 = 4, string toolType = "Pan")
		{
			var userCookSpot = UserService.GetUserCookSpot(spot);
			UserService.StartUserCookSpot(userCookSpot, UserService.GetUserToolSpot(toolType), UserService.GetIngredient(ingredient1), UserService.GetIngredient(ingredient2), false, false);
			return userCookSpot;
		}

		/// <summary>
		/// Rushing completes the spot at once, so collecting works without waiting. The returned
		/// list may be empty (no recipe) or hold two dishes (the gold pan).
		/// </summary>
		List<GachaRecipeData> CookAndCollect(int spot = 1)
		{
			var userCookSpot = Cook(spot);
			UserService.RushUserCookSpot(userCookSpot);
			return UserService.CollectUserCookSpot(userCookSpot);
		}

		int Quantity(int ingredientId)
		{
			return UserService.GetUserIngredient(ingredientId).Quantity;
		}

		/// <summary>
		/// Each currency earns 7 and spends 2, a net of 5; the negative spend and the negative earn
		/// must leave the balance as it was. The other three balances must not move.
		/// </summary>
		[Fact]
		public void EachCurrencyMovesOnlyItsOwnBalanceAndRejectsNegativeOrUnknown()
		{
			var data = UserService.UserData;
			var balances = new Dictionary<string, Func<int>>
			{
				{ "Coin", () => data.UserCoin },
				{ "Gem", () => data.UserGem },
				{ "Cash", () => data.UserCash },
				{ "MagicPowder", () => data.UserMagicPowder },
			};
			var powderUsed = UserService.UserStats.UseMagicPowderCount;
			foreach (var type in balances.Keys)
			{
				var before = balances.ToDictionary(x => x.Key, x => x.Value());
				UserService.EarnCurrency(type, 7);
				UserService.SpendCurrency(type, 2);
				UserService.SpendCurrency(type, -3);
				UserService.EarnCurrency(type, -3);
				foreach (var other in balances.Keys)
				{
					Assert.Equal(before[other] + (other == type ? 5 : 0), balances[other]());
				}
				// A spend equal to the whole balance is allowed; one more is not.
				Assert.True(UserService.CanSpendCurrency(type, balances[type]()));
				Assert.False(UserService.CanSpendCurrency(type, balances[type]() + 1));
			}
			// Only the MagicPowder spend of 2 counts towards UseMagicPowderCount; the rejected
			// negative spend adds nothing.
			Assert.Equal(powderUsed + 2, UserService.UserStats.UseMagicPowderCount);

			var all = balances.Values.Select(x => x()).ToList();
			UserService.EarnEventPoint(10);
			// Event points are not spendable through the generic currency calls, even for 0. The
			// spend of 5 below must leave them at the 10 just earned, and Ticket must touch none
			// of the four balances.
			Assert.False(UserService.CanSpendCurrency("EventPoint", 0));
			UserService.SpendCurrency("EventPoint", 5);
			UserService.EarnCurrency("Ticket", 5);
			Assert.Equal(all, balances.Values.Select(x => x()).ToList());
			Assert.Equal(10, data.UserEventPoint);
		}

		/// <summary>
		/// Sets every timer, then applies three gaps measured from the same t. Six uses are not
		/// needed to empty the gacha: five uses leave energy 0.
		/// </summary>
		[Fact]
		public void TimeAwayIgnoresABackwardClockAndCatchesUpEveryTimer()
		{
			var data = UserService.UserData;
			var gacha = UserService.GetUserShopGacha(1);
			var pack = UserService.UserStarterPack;
			var cookSpot = Cook(1);
			for (var i = 0; i < 5; i++)
			{
				UserService.UseShopGachaEnergy(gacha);
			}
			gacha.EnergyRefreshRemainTime = 600;
			data.ShopBuyRefreshRemainTime = 2000;
			data.ShowShopRefreshed = false;
			data.NpcAppearRemainTime = 120;
			pack.ActionRemainTime = 86400;
			UserService.UpdateBuff(1, 100);
			UserService.UpdateBuff(2, 2000);
			var t = new DateTime(2026, 3, 1, 12, 0, 0);

			// A resume time one hour before t must change nothing; the cook spot stays at its full
			// 30 s.
			UserService.ResumeUpdateGameTime(t, t.AddHours(-1), false);
			Assert.Equal(30, cookSpot.RemainTime);
			Assert.Equal(2000, data.ShopBuyRefreshRemainTime);
			Assert.Equal(600, gacha.EnergyRefreshRemainTime);
			Assert.Equal(0, gacha.Energy);
			Assert.Equal(100, UserService.GetUserBuff(1).RemainTime);
			Assert.Equal(120, data.NpcAppearRemainTime);
			Assert.Equal(86400, pack.ActionRemainTime);

			// 1900 s: energy 600 - 1900 = -1300 gives 2 + 1 points and 500 s to the next one
			UserService.ResumeUpdateGameTime(t, t.AddSeconds(1900), true);
			Assert.Equal("Complete", cookSpot.ActionType);
			Assert.Equal(0, cookSpot.RemainTime);
			Assert.Equal(3, gacha.Energy);
			Assert.Equal(500, gacha.EnergyRefreshRemainTime);
			// The shop countdown falls 2000 - 1900 = 100 without reaching zero, so
			// ShowShopRefreshed stays false. Buff 1 runs out and buff 2 falls 2000 - 1900 = 100.
			Assert.Equal(100, data.ShopBuyRefreshRemainTime);
			Assert.Equal(0, UserService.GetUserBuff(1).RemainTime);
			Assert.Equal(100, UserService.GetUserBuff(2).RemainTime);
			Assert.Equal(0, data.VideoEventRecoverTime);
			var npcId = data.CurrentNpcId;
			Assert.NotEqual(0, npcId);
			// NpcAppearRemainTime of 120 is passed, so an NPC is chosen. The starter pack falls
			// 86400 - 1900 = 84500.
			Assert.Equal(0, data.NpcAppearRemainTime);
			Assert.Equal(84500, pack.ActionRemainTime);
			Assert.Equal("Active", pack.ActionType);
			Assert.False(data.ShowShopRefreshed);

			// 100 - 4100 = -4000: one refresh, and 4000 % 3600 = 400 carries into the next period
			UserService.ResumeUpdateGameTime(t, t.AddSeconds(4100), false);
			Assert.Equal(3200, data.ShopBuyRefreshRemainTime);
			Assert.True(data.ShowShopRefreshed);
			// Energy is capped at 5, and once it is full the refresh countdown restarts at 600.
			// The NPC already present stays, and the pack falls 84500 - 4100 = 80400.
			Assert.Equal(5, gacha.Energy);
			Assert.Equal(600, gacha.EnergyRefreshRemainTime);
			Assert.Equal(npcId, data.CurrentNpcId);
			Assert.Equal(80400, pack.ActionRemainTime);

			// 90000 s overruns the remaining 80400, and the pack moves on to config 2 with its
			// full 172800. The 9600 s of overflow is not taken from the new pack.
			UserService.ResumeUpdateGameTime(t, t.AddSeconds(90000), false);
			Assert.Equal(2, pack.StarterPackConfigId);
			Assert.Equal("Active", pack.ActionType);
			Assert.Equal(172800, pack.ActionRemainTime);
		}

		/// <summary>
		/// Ticks happen in whole seconds. The 5 s call gives a single tick, and the 0.5 s call
		/// after it gives none, so the extra four seconds are not banked.
		/// </summary>
		[Fact]
		public void GameProgressTakesOneSecondPerTickAndKeepsTheFraction()
		{
			var data = UserService.UserData;
			var gacha = UserService.GetUserShopGacha(1);
			var pack = UserService.UserStarterPack;
			var cookSpot = Cook(1);
			UserService.UseShopGachaEnergy(gacha);
			gacha.EnergyRefreshRemainTime = 2;
			data.ShopBuyRefreshRemainTime = 2;
			data.NpcAppearRemainTime = 2;
			pack.ActionRemainTime = 2;
			UserService.UpdateBuff(1, 2);
			var buff = UserService.GetUserBuff(1);

			UserService.UpdateGameProgress(5f);
			Assert.Equal(1, data.ShopBuyRefreshRemainTime);
			Assert.Equal(29, cookSpot.RemainTime);
			// RushGem is repriced as time falls. At 29 s it is 3, the same as GetRushGem(30).
			Assert.Equal(3, cookSpot.RushGem);
			Assert.Equal(1, gacha.EnergyRefreshRemainTime);
			Assert.Equal(1, data.NpcAppearRemainTime);
			Assert.Equal(1, pack.ActionRemainTime);
			Assert.Equal(1, buff.RemainTime);

			UserService.UpdateGameProgress(0.5f);
			Assert.Equal(1, data.ShopBuyRefreshRemainTime);
			Assert.Equal(29, cookSpot.RemainTime);

			// The 0.5 s left from the previous call plus this 1 s make one tick, with 0.5 s left
			// over. Every timer that stood at 1 reaches 0 on that tick.
			UserService.UpdateGameProgress(1f);
			// The shop restarts at 3600. Energy goes from 4 back to 5 and its countdown resets to
			// 600. An NPC appears. The pack enters Cooldown but keeps config 1, and the buff ends.
			Assert.Equal(3600, data.ShopBuyRefreshRemainTime);
			Assert.Equal(28, cookSpot.RemainTime);
			Assert.Equal(5, gacha.Energy);
			Assert.Equal(600, gacha.EnergyRefreshRemainTime);
			Assert.NotNull(data.CurrentNpc);
			Assert.Equal("Cooldown", pack.ActionType);
			Assert.Equal(1, pack.StarterPackConfigId);
			Assert.Equal(0, buff.RemainTime);

			// the half second left over from the last tick makes 0.6 s enough for the next one
			UserService.UpdateGameProgress(0.6f);
			Assert.Equal(3599, data.ShopBuyRefreshRemainTime);
			Assert.Equal(27, cookSpot.RemainTime);
			// Energy is full, so its countdown does not move with the tick.
			Assert.Equal(600, gacha.EnergyRefreshRemainTime);
		}

		[Fact]
		public void CookingChargesIngredientsPricesTheRushAndCollectFillsTheChefChallenge()
		{
			// These pin the rush price at four remaining times. A maintainer changing GetRushGem
			// must keep 30 s at 3, 61 s at 7, 100 s at 8 and 700 s at 26.
			Assert.Equal(3, UserService.GetRushGem(30));
			Assert.Equal(7, UserService.GetRushGem(61));
			Assert.Equal(8, UserService.GetRushGem(100));
			Assert.Equal(26, UserService.GetRushGem(700));

			var cookSpot = Cook(1);
			// Starting a cook takes one of each ingredient at once, not at collect time.
			Assert.Equal(2, Quantity(1));
			Assert.Equal(2, Quantity(4));
			Assert.Equal("Cook", cookSpot.ActionType);
			Assert.Equal(30, cookSpot.RemainTime);
			Assert.Equal(3, cookSpot.RushGem);
			Assert.Equal(1, cookSpot.ToolId);
			UserService.RushUserCookSpot(cookSpot);
			Assert.Equal("Complete", cookSpot.ActionType);
			Assert.Equal(0, cookSpot.RemainTime);

			var cookCount = UserService.UserStats.CookCount;
			var dish = Assert.Single(UserService.CollectUserCookSpot(cookSpot));
			Assert.Equal("Idle", cookSpot.ActionType);
			Assert.Equal(0, cookSpot.ToolId);
			Assert.Equal(cookCount + 1, UserService.UserStats.CookCount);
			var recipe = dish.UserRecipe;
			Assert.True(dish.IsNew);
			Assert.True(recipe.IsUnlocked);
			Assert.Equal(1, recipe.Recipe.IngredientGroup);
			// In order: FV goes from 0 to 10 and the rating stays at 1. The progress bar reads
			// 0/20 before and 10/20 after, with the denominator being the FV needed for the next
			// rating.
			Assert.Equal(new[] { 0, 10, 1, 1, 0, 20, 10, 20 }, new[] { dish.FromFV, dish.ToFV, dish.FromRating, dish.ToRating, dish.FromNumerator, dish.FromDenominator, dish.ToNumerator, dish.ToDenominator });
			Assert.Equal(10, recipe.FV);
			Assert.Equal(1, dish.UserChefChallengeRecipe.Slot);
			Assert.Equal(recipe.RecipeId, dish.UserChefChallengeRecipe.RecipeId);
			// The first new recipe fills Chef Challenge slot 1. One of three slots is not enough
			// to complete the challenge.
			Assert.Equal(1, dish.ChefChallengeRecipeProgress);
			Assert.False(UserService.CanCompleteChefChallenge());

			// below InitUniqueRecipeCount each cook brings a recipe not owned yet; Dish slots 2 and 3 tie and go by slot
			var second = Assert.Single(CookAndCollect(2));
			var third = Assert.Single(CookAndCollect(3));
			Assert.True(second.IsNew && third.IsNew);
			Assert.Equal(3, new[] { recipe, second.UserRecipe, third.UserRecipe }.Distinct().Count());
			Assert.Equal(new[] { 2, 3 }, new[] { second.UserChefChallengeRecipe.Slot, third.UserChefChallengeRecipe.Slot });
			// After the third dish, all three slots are filled. The three cooks also use up the
			// three units of ingredient 1.
			Assert.Equal(3, third.ChefChallengeRecipeProgress);
			Assert.Equal(0, Quantity(1));
			Assert.True(UserService.CanCompleteChefChallenge());
			UserService.CompleteChefChallenge();
			// Completing the challenge raises DinerLevel from 1 to 2.
			Assert.Equal(2, UserService.UserData.DinerLevel);
		}

		/// <summary>
		/// Recipe 5 at rating 1 needs 20 FV. Earning 19 returns false, and the 20th point returns
		/// true and raises the rating to 2, whose next step needs 60.
		/// </summary>
		[Fact]
		public void RatingRisesAtItsFVAndATopRatedDishPaysAGemEveryGemSteps()
		{
			var recipe = UserService.GetUserRecipe(5);
			recipe.Rating = 1;
			UserService.UpdateRecipeRating(recipe);
			Assert.False(UserService.EarnFV(recipe, 19));
			Assert.True(UserService.EarnFV(recipe, 1));
			Assert.Equal(2, recipe.Rating);
			Assert.Equal(60, recipe.NextRecipeRating.RequireFV);
			recipe.Rating = 5;
			UserService.UpdateRecipeRating(recipe);
			// At rating 5 no further rating exists. Earning 500 returns false and leaves FV at the
			// 20 it had.
			Assert.False(UserService.EarnFV(recipe, 500));
			Assert.Equal(20, recipe.FV);

			foreach (var id in new[] { 1, 2, 3 })
			{
				var userRecipe = UserService.GetUserRecipe(id);
				userRecipe.IsUnlocked = true;
				userRecipe.Rating = 5;
				// Recipes 1 to 3 are set to top rating with a gem step of 4. Whichever of them the
				// default Pan pair gives, this cook is its fifth step.
				userRecipe.GemStep = 4;
				UserService.UpdateRecipeRating(userRecipe);
			}
			// A count of 1 makes this next dish shiny.
			UserService.UserData.NextShinyRemainCount = 1;
			var gem = UserService.UserData.UserGem;
			var dish = Assert.Single(CookAndCollect());
			Assert.True(dish.EarnGemStep);
			// The gem bar goes from 4/5 to 0/5 while the rating stays at 5. Completing the fifth
			// step pays one gem and resets GemStep and FV to 0.
			Assert.Equal(new[] { 4, 5, 0, 5, 5, 5 }, new[] { dish.FromNumerator, dish.FromDenominator, dish.ToNumerator, dish.ToDenominator, dish.FromRating, dish.ToRating });
			Assert.Equal(0, dish.UserRecipe.GemStep);
			Assert.Equal(0, dish.UserRecipe.FV);
			Assert.Equal(gem + 1, UserService.UserData.UserGem);
			Assert.True(dish.IsShiny);
			Assert.True(dish.UserRecipe.ShinyDiscovered);
			// After a shiny dish, the countdown to the next one is redrawn between 10 and 19.
			Assert.InRange(UserService.UserData.NextShinyRemainCount, 10, 19);
		}

		[Fact]
		public void PlayerSkillLevelsChargeTheirCostAndApplyTheirEffect()
		{
			var data = UserService.UserData;
			// Player skill 3 shortens the shop refresh. Each level is asserted to take 10% off
			// 3600: 3240 at level 1 and 2880 at level 2.
			var refresh = UserService.GetUserPlayerSkill(3);
			Assert.True(UserService.CanUpgradePlayerSkill(refresh));
			UserService.UpgradePlayerSkill(refresh);
			Assert.Equal(300, data.UserCoin);
			Assert.Equal(1, refresh.Level);
			Assert.Equal(3240, UserService.GetShopBuyRefreshTime());
			// The 300 coins left do not cover level 2. Adding 300 gives exactly its 600-coin
			// price, leaving 0.
			Assert.False(UserService.CanUpgradePlayerSkill(refresh));
			UserService.EarnCoin(300);
			UserService.UpgradePlayerSkill(refresh);
			Assert.Equal(0, data.UserCoin);
			Assert.Equal(2880, UserService.GetShopBuyRefreshTime());
			UserService.EarnGem(10);
			// Level 3 is paid in gems, 10 of them. After it, even 100 gems cannot buy more, so 3
			// is the last level.
			UserService.UpgradePlayerSkill(refresh);
			Assert.Equal(0, data.UserGem);
			Assert.Equal(3, refresh.Level);
			UserService.EarnGem(100);
			Assert.False(UserService.CanUpgradePlayerSkill(refresh));

			// The 800 coins are exactly the combined price of the four skills. Together they raise
			// the gacha step to 9 and max energy from 5 to 6.
			UserService.EarnCoin(800);
			UserService.UpgradePlayerSkill(UserService.GetUserPlayerSkill(1));
			UserService.UpgradePlayerSkill(UserService.GetUserPlayerSkill(16));
			UserService.UpgradePlayerSkill(UserService.GetUserPlayerSkill(4));
			UserService.UpgradePlayerSkill(UserService.GetUserPlayerSkill(10));
			Assert.Equal(0, data.UserCoin);
			Assert.Equal(9, UserService.GetShopGachaStep(UserService.GetUserShopGacha(1)));
			Assert.Equal(6, UserService.GetUserShopGacha(1).MaxEnergy);

			// Pan time 30 × 0.95 = 28.5 rounds to even; the half-time buff then halves it
			var cookSpot = Cook(1);
			Assert.Equal(28, cookSpot.RemainTime);
			UserService.UpdateBuff(3, 100);
			var halved = Cook(2);
			Assert.Equal(14, halved.RemainTime);
			// The half-time buff applies after the skill reduction, giving 28 / 2 = 14 s, which is
			// priced at 2 gems.
			Assert.Equal(2, halved.RushGem);

			UserService.RushUserCookSpot(cookSpot);
			var dish = Assert.Single(UserService.CollectUserCookSpot(cookSpot));
			// The cook-time skill dish gains 11 FV instead of the base 10 seen in the cooking
			// fact.
			Assert.Equal(11, dish.ToFV - dish.FromFV);
		}

		[Fact]
		public void StorageFillsAtTheInventoryCountAndEachUpgradeChargesTheNextLevel()
		{
			var data = UserService.UserData;
			// Three each of ingredients 1 and 4 make 6, and capacity is 30. Adding 24 fills
			// storage exactly, which makes CanEarnIngredient false.
			Assert.Equal(6, UserService.GetTotalIngredientQuantity());
			Assert.True(UserService.CanEarnIngredient());
			UserService.EarnIngredient(1, 24);
			Assert.False(UserService.CanEarnIngredient());
			// Ingredient 999 is expected to have no record. Earning and spending 5 of it must
			// leave the total at 30.
			UserService.EarnIngredient(999, 5);
			UserService.SpendIngredient(999, 5);
			Assert.Equal(30, UserService.GetTotalIngredientQuantity());
			// Ingredient 1 now holds 3 + 24 = 27, so 27 can be spent and 28 cannot.
			Assert.True(UserService.CanSpendIngredient(1, 27));
			Assert.False(UserService.CanSpendIngredient(1, 28));

			// The upgrade to level 2 leaves 200 coins and raises capacity to 50.
			UserService.UpgradeInventory();
			Assert.Equal(200, data.UserCoin);
			Assert.Equal(2, data.InventoryLevel);
			Assert.Equal(50, data.CurrentInventoryLevel.Count);
			Assert.Equal(3, data.NextInventoryLevel.Level);
			Assert.True(UserService.CanEarnIngredient());

			// Levels 3 and 4 together cost exactly 3800 coins. Level 5 costs 80 gems and raises
			// capacity to 200. At the top level NextInventoryLevel is null.
			UserService.EarnCoin(3800);
			UserService.UpgradeInventory();
			UserService.UpgradeInventory();
			Assert.Equal(0, data.UserCoin);
			UserService.EarnGem(80);
			UserService.UpgradeInventory();
			Assert.Equal(0, data.UserGem);
			Assert.Equal(5, data.InventoryLevel);
			Assert.Equal(200, data.CurrentInventoryLevel.Count);
			Assert.Null(data.NextInventoryLevel);
			// Restart must keep the level-5 capacity, so the upgrade persists.
			Restart();
			Assert.Equal(200, UserService.UserData.CurrentInventoryLevel.Count);
		}

		[Fact]
		public void ToolsUnlockForTheirPriceAndTheSpotTakesTheBestFreeTool()
		{
			var panSpot = UserService.GetUserToolSpot("Pan");
			var potSpot = UserService.GetUserToolSpot("Pot");
			var pan = UserService.GetUserTool(1);
			var goldPan = UserService.GetUserTool(3);
			var pot = UserService.GetUserTool(2);
			Assert.True(pan.IsUnlocked);
			Assert.False(goldPan.IsUnlocked || pot.IsUnlocked);
			Assert.Equal(1, panSpot.ToolId);
			Assert.Null(potSpot.Tool);
			// Ingredients 1 and 4 are a Pan pair only. Ingredients 1 and 2 fit no tool at all.
			Assert.Equal(new[] { "Pan" }, UserService.GetUserToolSpotList(UserService.GetIngredient(1), UserService.GetIngredient(4)).Select(x => x.ToolType));
			Assert.Empty(UserService.GetUserToolSpotList(UserService.GetIngredient(1), UserService.GetIngredient(2)));

			// The gold pan costs 30 gems. Unlocking does not place it on the Pan spot; it stays
			// marked as new until AssignUserTool puts it there.
			UserService.EarnGem(30);
			UserService.UnlockUserTool(goldPan);
			Assert.Equal(0, UserService.UserData.UserGem);
			Assert.True(goldPan.IsUnlocked);
			Assert.Equal(1, panSpot.ToolId);
			Assert.True(UserService.HasNewUnlockedTool("Pan"));
			UserService.AssignUserTool(goldPan);
			Assert.Equal(3, panSpot.ToolId);
			Assert.False(UserService.HasNewUnlockedTool("Pan"));

			// Passing true places the pot on its empty spot straight away and does not leave it
			// marked as new.
			UserService.UnlockUserTool(pot, true);
			Assert.Equal(2, potSpot.ToolId);
			Assert.False(pot.IsNew);

			// below InitUniqueRecipeCount the new recipe is still one of the cooking tool's
			UserService.DinerLevelUp();
			// The diner level-up and the recipe upgrade set up a state where the Pot pair below
			// gives recipe 5.
			UserService.TriggerEventUpgradeRecipe(UserService.GetUserRecipe(5), 0);
			var potCook = Cook(2, toolType: "Pot");
			UserService.RushUserCookSpot(potCook);
			Assert.Equal(5, Assert.Single(UserService.CollectUserCookSpot(potCook)).UserRecipe.RecipeId);
			// a pair that no Pot recipe of this level takes makes no dish and frees the spot
			UserService.EarnIngredient(7, 1);
			var noRecipe = Cook(2, 4, 7, "Pot");
			UserService.RushUserCookSpot(noRecipe);
			Assert.Empty(UserService.CollectUserCookSpot(noRecipe));
			Assert.Equal("Idle", noRecipe.ActionType);

			// The gold pan cooks in 25 s instead of 30.
			var cookSpot = Cook(1);
			Assert.Equal(25, cookSpot.RemainTime);
			// While the gold pan is busy, updating the spot falls back to the free Pan, tool 1.
			UserService.UpdateUserToolSpot(panSpot);
			Assert.Equal(1, panSpot.ToolId);
			Assert.True(UserService.HasAvailableTool("Pan"));
			UserService.RushUserCookSpot(cookSpot);
			var dishes = UserService.CollectUserCookSpot(cookSpot);
			// A gold-pan cook yields two different recipes. Once it is free again, the spot goes
			// back to tool 3.
			Assert.Equal(2, dishes.Count);
			Assert.NotEqual(dishes[0].UserRecipe, dishes[1].UserRecipe);
			UserService.UpdateUserToolSpot(panSpot);
			Assert.Equal(3, panSpot.ToolId);
		}

		[Fact]
		public void ShopSlotsSellTheirOwnOffersAndARefreshRestocksThem()
		{
			var data = UserService.UserData;
			// Only slots 1 to 3 start unlocked, and locked slots carry no offer. Each offer
			// belongs to its own slot number.
			var unlocked = UserService.UserShopSlotList.Where(x => x.IsUnlocked).ToList();
			Assert.Equal(new[] { 1, 2, 3 }, unlocked.Select(x => x.Slot));
			Assert.All(UserService.UserShopSlotList.Where(x => !x.IsUnlocked), x => Assert.Null(x.ShopBuyConfig));
			var coin = data.UserCoin;
			foreach (var slot in unlocked)
			{
				var offer = slot.ShopBuyConfig;
				Assert.Equal(slot.Slot, offer.Slot);
				var quantity = Quantity(offer.IngredientId);
				UserService.BuyIngredient(slot);
				Assert.Equal(quantity + offer.Quantity, Quantity(offer.IngredientId));
				Assert.True(slot.Purchased);
			}
			// Buying all three offers costs 100 coins in total.
			Assert.Equal(coin - 100, data.UserCoin);

			data.ShopBuyRefreshRemainTime = 5;
			// RefreshShop resets the countdown to 3600, sets ShowShopRefreshed and clears
			// Purchased. It also redraws every unlocked slot's offer for that same slot.
			UserService.RefreshShop();
			Assert.Equal(3600, data.ShopBuyRefreshRemainTime);
			Assert.True(data.ShowShopRefreshed);
			Assert.All(unlocked, x => Assert.False(x.Purchased));
			Assert.All(unlocked, x => Assert.Equal(x.Slot, x.ShopBuyConfig.Slot));
			Assert.All(UserService.UserShopSlotList.Where(x => !x.IsUnlocked), x => Assert.Null(x.ShopBuyConfig));

			// a refresh during play restarts the countdown at the skill-reduced time
			UserService.UpgradePlayerSkill(UserService.GetUserPlayerSkill(3));
			data.ShopBuyRefreshRemainTime = 1;
			UserService.UpdateGameProgress(5f);
			Assert.Equal(3240, data.ShopBuyRefreshRemainTime);
		}

		[Fact]
		public void GachaDrawsFavourTheScarcestTypeAndEnergyStopsAtZero()
		{
			var gacha = UserService.GetUserShopGacha(1);
			// Six uses against 5 energy leave it at 0, not below.
			for (var i = 0; i < 6; i++)
			{
				UserService.UseShopGachaEnergy(gacha);
			}
			Assert.Equal(0, gacha.Energy);

			var none = -1;
			// Gacha 2 returns no items and leaves the config id at the caller's -1.
			Assert.Empty(UserService.GetGachaIngredientList(2, ref none));
			Assert.Equal(-1, none);
			// Draws are random, so 20 are checked. Each must use config 1 to 3 and give two items,
			// the larger pattern area first, with quantities summing to the config's two
			// quantities.
			for (var i = 0; i < 20; i++)
			{
				var configId = 0;
				var items = UserService.GetGachaIngredientList(1, ref configId);
				var config = UserService.ShopGachaConfigList.Single(x => x.ShopGachaConfigId == configId);
				Assert.InRange(configId, 1, 3);
				Assert.Equal(2, items.Count);
				Assert.True(items[0].Ingredient.PatternHeight * items[0].Ingredient.PatternWidth >= items[1].Ingredient.PatternHeight * items[1].Ingredient.PatternWidth);
				Assert.Equal(config.IngredientQuantity1 + config.IngredientQuantity2, items.Sum(x => x.IngredientQuantity));
				Assert.Contains(items, x => x.Ingredient.IngredientType == config.IngredientType1 && x.Ingredient.Rarity == config.IngredientRarity1 && x.IngredientQuantity == config.IngredientQuantity1);
			}

			Assert.Equal(1, UserService.GetShopGachaBonus(1).ShopGachaId);
			Assert.Null(UserService.GetShopGachaBonus(2));
			Assert.False(UserService.HasDoubleShopGachaBonus());
			// Customization 701 is what turns on the double gacha bonus.
			UserService.UnlockUserCustomization(UserService.GetUserCustomization(701), true);
			Assert.True(UserService.HasDoubleShopGachaBonus());

			// Two level-ups and five of ingredient 7 are expected to move the draws to configs 6
			// or 7. Each of those draws includes a Fruit item.
			UserService.DinerLevelUp();
			UserService.DinerLevelUp();
			UserService.EarnIngredient(7, 5);
			for (var i = 0; i < 20; i++)
			{
				var configId = 0;
				var items = UserService.GetGachaIngredientList(1, ref configId);
				Assert.Contains(configId, new[] { 6, 7 });
				Assert.Contains(items, x => x.Ingredient.IngredientType == "Fruit");
			}
		}
	}
}
