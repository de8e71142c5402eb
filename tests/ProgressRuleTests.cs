/*
 * Checks the game's progress rules by driving the user service of a freshly started game, one save
 * folder per test, and asserting on the balances, unlocks, timers, achievements and event seats
 * that result. Many tests call Restart partway through, so their later asserts show which state is
 * written to the save and rebuilt on load rather than kept only in memory. Analytics output is
 * checked by capturing the "Track event: " lines the game writes to standard error. The small
 * helpers only shorten lookups and option applies; all rule logic stays in the service under test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Melsatra.EventService;
using QUARENEX.Business;
using QUARENEX.Services;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace QUARENEX.Tests
{
	public class ProgressRuleTests : GameTest
	{
		/// <summary>
		/// Runs the action with Console.Error swapped for a StringWriter and returns each "Track
		/// event: " line minus that 13-character prefix, so "Track event: cook = 3\r" becomes "cook
		/// = 3". The writer is global process state, and the test collection runs without
		/// parallelization, so no other test writes into it. The finally block puts the old writer
		/// back even when an assert inside the action throws.
		/// </summary>
		List<string> Tracked(Action action)
		{
			var error = Console.Error;
			var writer = new StringWriter();
			Console.SetError(writer);
			try
			{
				action();
			}
			finally
			{
				Console.SetError(error);
			}
			return writer.ToString().Split('\n').Select(x => x.TrimEnd('\r')).Where(x => x.StartsWith("Track event: ")).Select(x => x.Substring(13)).ToList();
		}

		UserCustomization Item(int customizationId)
		{
			return UserService.GetUserCustomization(customizationId);
		}

		UserAchievement Achievement(string achievementType)
		{
			// First throws if the type has no row, so a test fails here rather than on a null.
			return UserService.UserAchievementList.First(x => x.AchievementType == achievementType);
		}

		/// <summary>
		/// Looks up the option of that type ("Yes" unless given) for the trigger event and applies
		/// it through the same call the game uses.
		/// </summary>
		void Apply(int triggerEventId, string optionType = "Yes")
		{
			UserService.ApplyTriggerEventOption(UserService.GetTriggerEventOption(optionType, triggerEventId));
		}

		void UnlockRecipe(int recipeId)
		{
			// Goes through the trigger-event upgrade path with a second argument of 0, and the
			// tests use this as their way of making a recipe count as unlocked.
			UserService.TriggerEventUpgradeRecipe(UserService.GetUserRecipe(recipeId), 0);
		}

		[Fact]
		public void UnlockChargesItsCurrencyEquipsItsSpotAndReportsOwnedCounts()
		{
			// The coin check below is the start balance plus these 1000, less the coin prices of
			// the unlocks that follow.
			UserService.EarnCoin(1000);
			UserService.UnlockUserCustomization(Item(102));
			UserService.UnlockUserCustomization(Item(402));
			// This is the only unlock here with the extra true argument, and 403 is what later
			// sits in the Wall spot.
			UserService.UnlockUserCustomization(Item(403), true);

			Assert.Equal(200, UserService.UserData.UserCoin);
			Assert.Equal(20, UserService.UserData.UserGem);
			Assert.True(Item(102).IsUnlocked && !Item(102).IsNew);
			Assert.Equal(102, UserService.GetUserCustomizationSpot("PlayerHead").CustomizationId);
			Assert.Equal(403, UserService.GetUserCustomizationSpot("Wall").CustomizationId);
			Assert.Equal(1, Achievement("PlayerCustomization").Amount);
			Assert.Equal(1, Achievement("DecorationHoliday").Amount);
			Assert.Equal(1, Achievement("DecorationFrance").Amount);
			Assert.True(UserService.UserData.HasAchievementReward);
			// Five owned decorations, one of them tagged Holiday, shows that the count includes
			// more than the items unlocked in this test.
			Assert.Equal(5, UserService.GetOwnedDecorationCount());
			Assert.Equal(1, UserService.GetOwnedDecorationCount("Holiday"));
			Assert.Equal(1f, UserService.GetCustomizationBonus("ServeCoin"));
			// The tag bonus reads 2 only when 3 is passed as the second argument and 0 without it,
			// while the plain ServeCoin bonus reads 1.
			Assert.Equal(2f, UserService.GetCustomizationBonus("TagServeCoin", 3));
			Assert.Equal(0f, UserService.GetCustomizationBonus("TagServeCoin"));

			// The spot and the achievement amounts are read again from the reloaded save, so they
			// must be stored and not only held in memory.
			Restart();

			Assert.Equal(403, UserService.GetUserCustomizationSpot("Wall").Customization.CustomizationId);
			Assert.Equal(1, Achievement("PlayerCustomization").Amount);
			Assert.Equal(1, Achievement("DecorationFrance").Amount);
		}

		[Fact]
		public void EnergyBonusesAndThePetTakeEffectOnUnlock()
		{
			var gacha = UserService.GetUserShopGacha(1);
			var petEvent = UserService.GetTriggerEvent(8);
			// The pet event can't fire before a pet is owned, and after unlocking 701 it can.
			Assert.False(UserService.CanTriggerEvent(petEvent));
			Assert.False(UserService.HasUnlockedPet());

			UserService.UnlockUserCustomization(Item(502), true);
			UserService.UnlockUserCustomization(Item(503), true);
			// These 30 gems are exactly what the 701 unlock spends, which leaves 0.
			UserService.EarnGem(30);
			UserService.UnlockUserCustomization(Item(701));

			Assert.Equal(6, gacha.MaxEnergy);
			Assert.Equal(540, gacha.EnergyRefreshRemainTime);
			Assert.Equal(0, UserService.UserData.UserGem);
			Assert.True(UserService.HasUnlockedPet());
			Assert.True(UserService.HasDoubleShopGachaBonus());
			Assert.Equal(701, UserService.PetCustomizationSpot.CustomizationId);
			Assert.Equal(300, UserService.PetCustomizationSpot.RemainPetWaitTime);
			Assert.True(UserService.CanTriggerEvent(petEvent));
		}

		/// <summary>
		/// CookDish adds to its amount and stops at the target: 7 isn't enough to collect, 7 + 5 is
		/// held at 10, and a further 5 changes nothing. An unknown achievement type is ignored
		/// without throwing.
		/// </summary>
		[Fact]
		public void AddedAchievementsCapAtTheTargetAndRestartAfterCollect()
		{
			var cook = Achievement("CookDish");
			UserService.UpdateAchievementAmount("CookDish", 7);
			Assert.False(UserService.CanCollectUserAchievementReward(cook));
			UserService.UpdateAchievementAmount("CookDish", 5);
			UserService.UpdateAchievementAmount("CookDish", 5);
			UserService.UpdateAchievementAmount("NoSuchAchievement");

			Assert.Equal(10, cook.Amount);
			Assert.True(UserService.CanCollectUserAchievementReward(cook));
			Assert.True(UserService.UserData.HasAchievementReward);

			UserService.CollectUserAchievementReward(cook);

			// Collecting pays out 200 coins (500 at the start to 700), moves the shared definition
			// to level 2 and resets the amount to 0.
			Assert.Equal(700, UserService.UserData.UserCoin);
			Assert.Equal((1, 2, 0), (cook.Level, cook.Achievement.Level, cook.Amount));
			Assert.False(UserService.UserData.HasAchievementReward);

			Restart();

			// After reload the row is found by its level-1 key, yet it carries the collected level
			// 2 and the zeroed amount.
			cook = UserService.GetUserAchievement("CookDish", 1);
			Assert.Equal((2, 0), (cook.Achievement.Level, cook.Amount));
		}

		[Fact]
		public void OwnedCountAchievementsOverwriteAndKeepTheirCountUpToTheTopLevel()
		{
			var player = Achievement("PlayerCustomization");
			// Owned-count achievements overwrite rather than add, so 3 followed by 2 leaves 2.
			UserService.UpdateAchievementAmount("PlayerCustomization", 3);
			UserService.UpdateAchievementAmount("PlayerCustomization", 2);
			Assert.Equal(2, player.Amount);
			UserService.UpdateAchievementAmount("PlayerCustomization", 4);

			var levels = new List<(int, int, int, bool)>();
			// Each collect raises the level and keeps the amount at 4. At level 3 no higher
			// definition exists, so the definition stays at 3 and nothing more can be collected.
			for (var i = 0; i < 3; i++)
			{
				UserService.CollectUserAchievementReward(player);
				levels.Add((player.Level, player.Achievement.Level, player.Amount, UserService.CanCollectUserAchievementReward(player)));
			}

			Assert.Equal(new[] { (1, 2, 4, true), (2, 3, 4, true), (3, 3, 4, false) }, levels);
			Assert.Equal(800, UserService.UserData.UserCoin);
			Assert.Equal(60, UserService.UserData.UserGem);

			// Writes a row straight to storage with a type that the reload then drops, as the null
			// lookup and the count of 11 below show.
			UserAchievementDao.Create(new UserAchievement { AchievementType = "RetiredAchievement" });
			Restart();

			player = UserService.GetUserAchievement("PlayerCustomization", 3);
			Assert.Equal(3, player.Achievement.Level);
			// the start pushes the owned count (none) over the stored amount
			Assert.Equal(0, player.Amount);
			Assert.Null(UserService.GetUserAchievement("RetiredAchievement", 0));
			Assert.Equal(11, UserService.UserAchievementList.Count);
		}

		[Fact]
		public void DinerLevelUpUnlocksLevelContentAndSetsTheNextLevelChallenges()
		{
			var data = UserService.UserData;
			// Before any level up, challenge slot 3 holds a level-2 challenge and slot 4 is empty.
			Assert.Equal(2, UserService.GetUserChefChallengeRecipe(3).ChefChallengeRecipe.DinerLevel);
			Assert.Null(UserService.GetUserChefChallengeRecipe(4).ChefChallengeRecipe);
			// Marking item 202 as read leaves IsNew true and still shows nothing new for
			// PlayerBody, and after the level up PlayerBody does report something new.
			UserService.ReadUserCustomization(Item(202));
			Assert.True(Item(202).IsNew);
			Assert.False(UserService.HasNewCustomization("PlayerBody"));

			UserService.DinerLevelUp();

			// The level rises from 1 to 2, with level 3 queued as the next one.
			Assert.Equal((2, 3), (data.DinerLevel, data.NextDinerLevel.Level));
			Assert.True(data.ShowDinerLevelUp);
			Assert.False(data.ChefChallengeBubbleShown);
			Assert.True(UserService.GetUserTool(2).IsUnlocked);
			Assert.False(UserService.GetUserTool(3).IsUnlocked);
			Assert.False(Item(202).IsUnlocked);
			Assert.True(UserService.HasNewCustomization("PlayerBody"));
			Assert.True(UserService.GetUserShopSlot(4).IsUnlocked);
			Assert.False(UserService.GetUserShopSlot(5).IsUnlocked);
			Assert.Equal(3, UserService.GetUserChefChallengeRecipe(4).ChefChallengeRecipe.DinerLevel);
			// Slot 3 now has recipe 1 assigned, which shows that a level up also fills challenge
			// recipes for the new level.
			Assert.Equal(1, UserService.GetUserChefChallengeRecipe(3).RecipeId);
			Assert.Null(UserService.GetUserChefChallengeRecipe(5).ChefChallengeRecipe);

			// One energy is spent before the reward is collected, yet energy reads 5 afterwards.
			UserService.UseShopGachaEnergy(UserService.GetUserShopGacha(1));
			UserService.CollectDinerLevelReward();

			Assert.Equal((700, 25), (data.UserCoin, data.UserGem));
			Assert.Equal(3, UserService.GetUserIngredient(7).Quantity);
			Assert.False(data.ShowDinerLevelUp);
			Assert.Equal(5, UserService.GetUserShopGacha(1).Energy);

			UnlockRecipe(1);
			// Levels 3 to 7 here, with recipe 1 unlocked first: slot 1 keeps recipe 1, and the
			// RandomOwnedDish challenge in slot 9 is left with no recipe.
			for (var i = 0; i < 5; i++)
			{
				UserService.DinerLevelUp();
			}
			Assert.Equal(1, UserService.GetUserChefChallengeRecipe(1).RecipeId);
			Assert.Equal("RandomOwnedDish", UserService.GetUserChefChallengeRecipe(9).ChefChallengeRecipe.ChefChallengeType);
			Assert.Equal(0, UserService.GetUserChefChallengeRecipe(9).RecipeId);

			// Four more level ups reach 10, which has no next level, and the max gacha energy of
			// 10 outlasts the restart.
			for (var i = 0; i < 4; i++)
			{
				UserService.DinerLevelUp();
			}
			Restart();

			Assert.Equal(10, UserService.UserData.DinerLevel);
			Assert.Null(UserService.UserData.NextDinerLevel);
			Assert.Equal(10, UserService.GetUserShopGacha(1).MaxEnergy);
			Assert.False(UserService.CanCompleteChefChallenge());
		}

		[Fact]
		public void TriggerEventOptionsApplyTheirOutputs()
		{
			var data = UserService.UserData;
			// The first random NPC event is 1. Once the video-event timer reads 0, event 2 is
			// picked and the timer goes back to 600.
			Assert.Equal(1, UserService.GetRandomTriggerEvent("Npc", 1).TriggerEventId);
			data.VideoEventRecoverTime = 0;
			Assert.Equal(2, UserService.GetRandomTriggerEvent("Npc", 1).TriggerEventId);
			Assert.Equal(600, data.VideoEventRecoverTime);

			UserService.ForceUpdateCurrentNpc(1);
			Apply(1);
			// Answering both options of event 1 pays out, sends the current NPC away and sets the
			// next NPC to appear in 120.
			Apply(1, "No");
			Assert.Equal(600, data.UserCoin);
			Assert.Equal((0, 120), (data.CurrentNpcId, data.NpcAppearRemainTime));
			Assert.Null(data.CurrentNpc);

			Apply(2);
			Apply(7);
			Apply(2);
			Assert.Equal(35, data.UserGem);
			Assert.True(Item(602).IsUnlocked);
			Assert.Equal(602, UserService.GetUserCustomizationSpot("Table").CustomizationId);

			var spots = UserService.UserCookSpotList;
			spots[0].RemainTime = 101;
			spots[1].RemainTime = 1;
			// cook timers are halved, but a running one never drops to 0 here
			Apply(4);
			Assert.Equal(new[] { 50, 1, 0 }, spots.Select(x => x.RemainTime));

			Apply(5);
			// a price cut outside 0..1 is ignored
			UserService.ApplyTriggerEventOption(new TriggerEventOption { TriggerEventId = 5, OutputType = "DecreaseShopPrice", OutputAmount = 1.5f });
			// Only unlocked slots take the 0.2 price cut from event 5, and locked slots stay at 0.
			Assert.All(UserService.UserShopSlotList, x => Assert.Equal(x.IsUnlocked ? 0.2f : 0f, x.PriceModifier));

			Apply(6);
			Assert.Equal(600, UserService.GetUserBuff(1).RemainTime);

			// the refresh cut is a fraction of the remaining time
			data.ShopBuyRefreshRemainTime = 3600;
			UserService.ApplyTriggerEventOption(new TriggerEventOption { TriggerEventId = 5, OutputType = "DecreaseShopRefreshTime", OutputAmount = 0.5f });
			// The cut is a fraction of what remains, so 3600 with a fraction of 0.5 leaves 1800.
			Assert.Equal(1800, data.ShopBuyRefreshRemainTime);

			// The extra argument 4 names a second ingredient. Ingredient 1 ends at 3 and
			// ingredient 4 at 5, both from an OutputAmount of 2.
			UserService.ApplyTriggerEventOption(new TriggerEventOption { TriggerEventId = 3, OutputType = "EarnIngredient", OutputAmount = 2, OutputReferenceId = 1 }, 4);
			Assert.Equal((3, 5), (UserService.GetUserIngredient(1).Quantity, UserService.GetUserIngredient(4).Quantity));
		}

		[Fact]
		public void LimitedEventsStopAtTheirCountAndFeedTheCharityAchievement()
		{
			UserService.ForceUpdateCurrentNpc(4);
			// Four trigger counts are recorded, and the charity amount of 3 shows that the 100
			// passed next isn't added. The amount comes from the recorded counts.
			foreach (var triggerEventId in new[] { 6, 6, 7, 1 })
			{
				UserService.UpdateTriggerCount(triggerEventId);
			}
			UserService.UpdateAchievementAmount("CharityEvent", 100);
			Assert.Equal(3, Achievement("CharityEvent").Amount);
			Assert.True(UserService.HasAvailableEvent(4));

			// A fourth count for event 6 uses up its limit, so it can't trigger again while event
			// 1 still can. NPC 4 is left with no event.
			UserService.UpdateTriggerCount(6);
			Assert.False(UserService.CanTriggerEvent(UserService.GetTriggerEvent(6)));
			Assert.True(UserService.CanTriggerEvent(UserService.GetTriggerEvent(1)));
			Assert.False(UserService.HasAvailableEvent(4));

			var charity = Achievement("CharityEvent");
			// Collecting moves the level to 1, but the amount stays 3 and can still be collected.
			UserService.CollectUserAchievementReward(charity);
			Assert.Equal((1, 3), (charity.Level, charity.Amount));
			Assert.True(UserService.CanCollectUserAchievementReward(charity));

			Restart();

			// NPC 4 with no event left is sent away on load
			Assert.Equal(0, UserService.UserData.CurrentNpcId);
			// The range allows for time passing while the reload runs, below the 120 set when the
			// NPC leaves.
			Assert.InRange(UserService.UserData.NpcAppearRemainTime, 110, 120);
			// On reload the charity amount is rebuilt from the counts, which are four by now (6,
			// 6, 7, 6).
			Assert.Equal(4, Achievement("CharityEvent").Amount);
		}

		[Fact]
		public void FoodQuizNeedsThreeRecipesAndNeverRepeatsARecipe()
		{
			UserService.ForceUpdateCurrentNpc(1);
			UnlockRecipe(1);
			UnlockRecipe(2);
			// Two unlocked recipes aren't enough for a quiz, and the third makes it possible.
			Assert.False(UserService.CanStartFoodQuiz());
			UnlockRecipe(3);
			Assert.True(UserService.CanStartFoodQuiz());

			var quiz = UserService.GetFoodQuizQuestionData();
			// At this level the quiz holds one question of three distinct recipes. Only the first
			// matches both quiz tags, and the other two match neither.
			var question = Assert.Single(quiz.RecipeList);
			Assert.Equal(2, quiz.TagList.Count);
			Assert.Equal(3, question.Distinct().Count());
			Assert.True(UserService.MatchTagList(question[0].Recipe, quiz.TagList));
			Assert.DoesNotContain(question.Skip(1), x => UserService.MatchTagList(x.Recipe, quiz.TagList));

			UserService.ForceUpdateCurrentNpc(2);
			// NPC 2 can't start the quiz even with three recipes.
			Assert.False(UserService.CanStartFoodQuiz());

			UserService.DinerLevelUp();
			UserService.ForceUpdateCurrentNpc(1);
			// After the level up the same three recipes give no question list at all, and
			// unlocking recipe 4 gives two questions.
			Assert.Null(UserService.GetFoodQuizQuestionData().RecipeList);
			UnlockRecipe(4);
			quiz = UserService.GetFoodQuizQuestionData();

			// The two questions are led by recipes 1 and 4 and together use four distinct recipes,
			// so no recipe appears in both.
			Assert.Equal(new[] { 1, 4 }, quiz.RecipeList.Select(x => x[0].RecipeId).OrderBy(x => x));
			Assert.Equal(4, quiz.RecipeList.SelectMany(x => x).Distinct().Count());
		}

		/// <summary>
		/// Checks that a challenge belongs to the seat's quest and that its recipe or tag is among
		/// those allowed for its challenge type. The default branch covers every other type by tag.
		/// </summary>
		static void AssertChallengeSet(UserEventSeat seat, UserEventChallengeRecipe challenge)
		{
			Assert.Equal(seat.EventQuestId, challenge.EventQuestId);
			switch (challenge.EventChallengeRecipe.ChefChallengeType)
			{
				case "EventDish":
					Assert.Equal(11, challenge.RecipeId);
					break;
				case "EventPoolDish":
					Assert.Contains(challenge.RecipeId, new[] { 1, 2, 5, 6 });
					break;
				case "EventRegionDish":
					Assert.Contains(challenge.TagId, new[] { 1, 2 });
					break;
				default:
					Assert.Contains(challenge.TagId, new[] { 4, 5 });
					break;
			}
		}

		[Fact]
		public void ServerEventGivesUnlockedSeatsQuestsWithChallenges()
		{
			// Event info is stored at once, but seats get no quests before the diner reaches level
			// 2.
			UserService.OnServerEventUpdated(new ServerEventInfo { EventId = 1 });
			Assert.True(UserService.HasServerEventInfo());
			Assert.False(UserService.HasServerEvent());
			Assert.Null(UserService.GetUserEventSeat(1).EventQuest);

			UserService.DinerLevelUp();

			// At level 2 the first two seats become active with difficulty-1 quests for their own
			// seat and different guests, and seat 3 stays empty.
			foreach (var seat in UserService.UserEventSeatList.Take(2))
			{
				Assert.Equal(("Active", 1, seat.Seat, 1), (seat.ActionType, seat.EventId, seat.EventQuest.Seat, seat.EventQuest.Difficulty));
				Assert.All(UserService.GetUserEventChallengeRecipeList(seat.Seat), x => AssertChallengeSet(seat, x));
			}
			Assert.NotEqual(UserService.GetUserEventSeat(1).GuestId, UserService.GetUserEventSeat(2).GuestId);
			Assert.Null(UserService.GetUserEventSeat(3).EventQuest);

			var seat1 = UserService.GetUserEventSeat(1);
			var earnCoin = seat1.EventQuest.EarnCoin;
			UserService.CompleteEventQuest(seat1);
			// Completing a quest pays 10 event points and the quest's coins on top of the 500
			// start balance, and the seat stays active with a new set of challenges.
			Assert.Equal((10, 500 + earnCoin), (UserService.UserData.UserEventPoint, UserService.UserData.UserCoin));
			Assert.Equal("Active", seat1.ActionType);
			Assert.All(UserService.GetUserEventChallengeRecipeList(1), x => AssertChallengeSet(seat1, x));

			UnlockRecipe(11);
			// Cooking recipe 11 completes this seat's EventDish challenge, which
			// CheckAssignEventChallengeRecipe returns.
			var assigned = UserService.CheckAssignEventChallengeRecipe(UserService.GetUserRecipe(11), true, true);
			Assert.Equal(("EventDish", 11, true), (assigned.EventChallengeRecipe.ChefChallengeType, assigned.RecipeId, assigned.Completed));

			var seat2 = UserService.GetUserEventSeat(2);
			UserService.SkipEventQuest(seat2);
			// Skipping puts the seat on a 300 cooldown and clears its challenges of recipe, tag
			// and definition.
			Assert.Equal(("Cooldown", 300), (seat2.ActionType, seat2.RemainTime));
			Assert.All(UserService.GetUserEventChallengeRecipeList(2), x => Assert.Equal((0, 0, false), (x.RecipeId, x.TagId, x.EventChallengeRecipe != null)));

			// The option panel's cheat handler cuts the cooldown to 3, and after 6 more time units
			// the seat is active again with new challenges.
			Host.Tap("OptionPanelView", "OnCheatEventSeatCooldownText");
			Assert.Equal(3, seat2.RemainTime);
			Host.Wait(6);
			Assert.Equal("Active", seat2.ActionType);
			Assert.All(UserService.GetUserEventChallengeRecipeList(2), x => AssertChallengeSet(seat2, x));

			// past the last step the sequence wraps to step 1 and its difficulty
			var steps = new List<(int, int)>();
			for (var i = 0; i < 4; i++)
			{
				UserService.CompleteEventQuest(seat1);
				steps.Add((seat1.Sequence, seat1.EventQuest.Difficulty));
			}
			// Seat 1 is already at step 2 after the earlier completion, so four more completions
			// give 3, 1, 2, 3, each with the difficulty of its step.
			Assert.Equal(new[] { (3, 2), (1, 1), (2, 1), (3, 2) }, steps);
		}

		[Fact]
		public void EventRewardsPayEveryCoveredLevelAndANewEventStartsOver()
		{
			var data = UserService.UserData;
			UserService.DinerLevelUp();
			UserService.OnServerEventUpdated(new ServerEventInfo { EventId = 1 });
			UserService.EarnEventPoint(65);

			// 65 points cover reward levels 1 and 2 and leave 5, so those two levels cost 60. A
			// second check with no new points pays nothing.
			Assert.Equal(new[] { 1, 2 }, UserService.CheckCollectEventReward());
			Assert.Equal((5, 2, 3), (data.UserEventPoint, data.CurrentEventRewardLevel, data.NextEventReward.Level));
			Assert.Equal((1000, 40), (data.UserCoin, data.UserGem));
			Assert.Equal(2, UserService.GetUserEventRecord(1).EventRewardLevel);
			Assert.Empty(UserService.CheckCollectEventReward());

			// Switching to event 2 clears the points and the reward level, but event 1's record
			// keeps level 2. The seats move to event 2, and recipe 1 no longer completes any event
			// challenge.
			UserService.OnServerEventUpdated(new ServerEventInfo { EventId = 2 });

			Assert.False(UserService.HasServerEventInfo());
			Assert.Equal((0, 0), (data.UserEventPoint, data.CurrentEventRewardLevel));
			Assert.Null(data.NextEventReward);
			Assert.Equal(2, UserService.GetUserEventRecord(1).EventRewardLevel);
			Assert.Equal(2, UserService.GetUserEventSeat(1).EventId);
			Assert.Null(UserService.CheckAssignEventChallengeRecipe(UserService.GetUserRecipe(1), true, true));
		}

		[Fact]
		public void EventPackIsOfferedOnlyOnceTheStarterPackHasEnded()
		{
			var data = UserService.UserData;
			UserService.DinerLevelUp();
			// While the starter pack runs, event 1 sets no event pack and product 22 keeps its
			// purchase count.
			UserService.UpdatePurchaseCount(22);
			UserService.OnServerEventUpdated(new ServerEventInfo { EventId = 1 });
			Assert.Equal(0, data.EventPackEventId);
			Assert.Equal(1, UserService.GetUserStoreProduct(22).PurchaseCount);

			// Buying product 11 ends the starter pack, so the same event now sets pack 1 with its
			// remaining time and resets product 22's count to 0.
			UserService.UpdatePurchaseCount(11);
			UserService.OnServerEventUpdated(new ServerEventInfo { EventId = 1 });

			Assert.Equal((1, 259200), (data.EventPackEventId, data.EventPackRemainTime));
			Assert.Equal(0, UserService.GetUserStoreProduct(22).PurchaseCount);
			Assert.True(UserService.CanShowEventPack());
			// Buying products 21 and 22 stops the pack from being shown.
			UserService.UpdatePurchaseCount(21);
			UserService.UpdatePurchaseCount(22);
			Assert.False(UserService.CanShowEventPack());
		}

		[Fact]
		public void StarterPackPaysOnceAndChainsToTheNextPack()
		{
			var data = UserService.UserData;
			var pack = UserService.UserStarterPack;
			Assert.Equal(("Active", 1, false), (pack.ActionType, pack.StarterPackConfigId, pack.AutoPopupShown));
			// The range allows a few seconds to pass between start and check.
			Assert.InRange(pack.ActionRemainTime, 86390, 86400);

			// Buying product 1 leaves the pack active, so only its own product moves it on.
			UserService.UpdatePurchaseCount(1);
			Assert.Equal("Active", pack.ActionType);
			var product = UserService.GetStoreProduct(11);
			UserService.PurchaseUserStarterPack(product);
			// The second purchase pays nothing, as the single purchase count and the balances
			// show.
			UserService.PurchaseUserStarterPack(product);

			Assert.Equal((2500, 120, 8), (data.UserCoin, data.UserGem, data.UserMagicPowder));
			Assert.True(UserService.GetUserTool(3).IsUnlocked);
			Assert.Equal(1, UserService.GetUserStoreProduct(11).PurchaseCount);
			Assert.Equal(("Cooldown", true), (pack.ActionType, pack.Purchased));
			Assert.Null(pack.StoreProduct);

			Restart();

			// The reload moves to config 2, selling product 12. Timing it out with true moves on
			// to config 3, clears Purchased and marks the popup as shown.
			pack = UserService.UserStarterPack;
			Assert.Equal(("Active", 2, 12), (pack.ActionType, pack.StarterPackConfigId, pack.StoreProduct.StoreProductId));
			Assert.InRange(pack.ActionRemainTime, 172790, 172800);
			UserService.TimeoutUserStarterPack(true);
			Assert.Equal(("Active", 3, false, true), (pack.ActionType, pack.StarterPackConfigId, pack.Purchased, pack.AutoPopupShown));
		}

		[Fact]
		public void OwnedRewardsAreRefundedInTheirUnlockCurrency()
		{
			// The starter pack unlocks tool 3 first, so it is already owned when a later purchase
			// includes it.
			UserService.PurchaseUserStarterPack(UserService.GetStoreProduct(11));
			Assert.False(UserService.UserData.HasUserRefund);

			StandInStore.AnswerPaid = true;
			// With the store set to answer paid, this purchase delivers tool 3 again. The owned
			// reward becomes a refund entry instead.
			UserService.IAPService.Purchase("quarenex_event_pack_555");

			Assert.True(UserService.UserData.HasUserRefund);
			var refund = Assert.Single(UserService.GetUserRefundList());
			Assert.Equal(("Tool", 3), (refund.RefundType, refund.RefundReferenceId));
			var gem = UserService.UserData.UserGem;
			// A refunded tool pays back 50 gems, and applying the entry clears both the flag and
			// the list.
			UserService.ApplyUserRefund(refund);
			Assert.Equal(gem + 50, UserService.UserData.UserGem);
			Assert.False(UserService.UserData.HasUserRefund);
			Assert.Empty(UserService.GetUserRefundList());

			// A refund entry added by hand is saved. After reload, applying it for customization
			// 402 pays 1000 coins.
			UserService.AddToUserRefund("Customization", 402);
			Assert.Single(UserService.UserRefundList);
			Restart();

			Assert.True(UserService.UserData.HasUserRefund);
			var coin = UserService.UserData.UserCoin;
			UserService.ApplyUserRefund(UserService.GetUserRefundList().Single());
			Assert.Equal(coin + 1000, UserService.UserData.UserCoin);
		}

		[Fact]
		public void TutorialStepStartsAfterItsPrerequisiteAndIsReportedOnce()
		{
			// A step can't start before its prerequisite is finished, and a step that has started
			// can't start a second time.
			Assert.False(UserService.CheckStartTutorial("BubbleCookArrow"));
			Assert.False(UserService.IsTutorialStarted("BubbleCookArrow"));
			Assert.True(UserService.CheckStartTutorial("IntroDialog2"));
			Assert.False(UserService.CheckStartTutorial("IntroDialog2"));

			// The second finish of IntroDialog2 isn't reported again. Each step's event name
			// carries its number padded to three digits.
			var sent = Tracked(() =>
			{
				UserService.CheckFinishTutorial("IntroDialog2");
				Assert.True(UserService.IsTutorialStarted("BubbleCookArrow"));
				UserService.CheckFinishTutorial("IntroDialog2");
				UserService.CheckFinishTutorial("BubbleCookArrow");
			});
			Assert.Equal(new[] { "tutorial_001_IntroDialog2", "tutorial_002_BubbleCookArrow" }, sent);
			Assert.True(UserService.CheckStartTutorial("SelectIngredient1Arrow"));

			Restart();

			Assert.True(UserService.IsTutorialFinished("IntroDialog2"));
			Assert.True(UserService.IsTutorialStarted("BubbleCookArrow"));
			// After reload, the step after BubbleCookArrow is back to "None", and finishing
			// BubbleCookArrow again sends no event because it was already reported.
			Assert.Equal("None", UserService.GetUserTutorial("SelectIngredient1Arrow").ActionType);
			Assert.Empty(Tracked(() => UserService.CheckFinishTutorial("BubbleCookArrow")));
			Assert.True(UserService.IsTutorialFinished("BubbleCookArrow"));
		}

		[Fact]
		public void RestartReplaysInterruptedTutorialGroups()
		{
			// Finishing these steps and spending gacha energy starts several follow-up steps,
			// which a restart puts back.
			UserService.CheckFinishTutorial("BubbleCollectArrow");
			UserService.CheckFinishTutorial("PreChallengeDialog");
			UserService.CheckFinishTutorial("MagicPowderDialog");
			UserService.CheckFinishTutorial("ToolIntroDialog");
			UserService.UseShopGachaEnergy(UserService.GetUserShopGacha(1));
			Assert.True(UserService.IsTutorialStarted("ChallengeButtonArrow"));
			Assert.True(UserService.IsTutorialStarted("AddMagicPowderArrow"));
			Assert.True(UserService.IsTutorialStarted("ToolUpgradeButtonArrow"));

			Restart();

			// On reload the groups cut short are rewound: ingredients are zero, energy is 5 and
			// the lead dialogs are started again. Their follow-up steps read "None".
			Assert.True(UserService.IsTutorialStarted("PreShopDialog"));
			Assert.All(UserService.UserIngredientList, x => Assert.Equal(0, x.Quantity));
			Assert.Equal(5, UserService.GetUserShopGacha(1).Energy);
			Assert.True(UserService.IsTutorialStarted("PreChallengeDialog"));
			Assert.True(UserService.IsTutorialStarted("ToolIntroDialog"));
			foreach (var tutorialName in new[] { "ChallengeButtonArrow", "MagicPowderDialog", "AddMagicPowderArrow", "ToolUpgradeButtonArrow" })
			{
				Assert.Equal("None", UserService.GetUserTutorial(tutorialName).ActionType);
			}
			Assert.Equal(new[] { "tutorial_009_PreShopDialog" }, Tracked(() => UserService.CheckFinishTutorial("PreShopDialog")));
			Assert.True(UserService.IsTutorialStarted("ShopButtonArrow"));
		}

		[Fact]
		public void TextsFollowTheChosenLanguage()
		{
			var recipeText = UserService.RecipeTextList.First();
			var triggerEventText = UserService.TriggerEventTextList.First();
			var otherText = UserService.OtherTextList.First();
			foreach (var language in new[] { "EN", "zhTW", "zhCN", "JP", "KR", "FR", "RU" })
			{
				UserService.SetLanguage(language);
				// The column is read by reflection from "Text" plus the upper-cased code, so
				// "zhTW" reads TextZHTW and "EN" reads TextEN.
				Func<object, string> column = row => (string)row.GetType().GetProperty("Text" + language.ToUpperInvariant()).GetValue(row);
				Assert.Equal(column(recipeText), UserService.GetRecipeText(recipeText.RecipeTextType, recipeText.RecipeId));
				Assert.Equal(column(triggerEventText), UserService.GetTriggerEventText(triggerEventText.TriggerEventTextType, triggerEventText.TriggerEventId));
				Assert.Equal(column(otherText), UserService.GetOtherText(otherText.OtherTextType, otherText.ReferenceId));
				Assert.Equal(column(UserService.TutorialTextDict["IntroDialog2"]), UserService.GetTutorialText("IntroDialog2"));
				Assert.Equal(column(UserService.UITextDict["RestoreSuccessText"]), UserService.GetUIText("RestoreSuccessText"));
			}

			UserService.SetLanguage("FR");
			Restart();
			// The chosen language is kept across the reload.
			Assert.Equal("FR", UserService.CurrentLanguage);
			Assert.Equal("Cheeseburger au bacon", UserService.GetRecipeText("Name", 1));
			// A missing UI text gives an empty string, a missing tutorial gives NPC 0, and an
			// unsupported language like DE gives empty recipe names.
			Assert.Equal(string.Empty, UserService.GetUIText("NoSuchText"));
			Assert.Equal(0, UserService.GetTutorialNpc("NoSuchTutorial"));
			UserService.SetLanguage("DE");
			Assert.Equal(string.Empty, UserService.GetRecipeText("Name", 1));

			var culture = CultureInfo.CurrentUICulture;
			try
			{
				// PlayerPrefs are cleared so that InitLanguage falls back to the UI culture.
				// Korean maps to KR, but ru-RU gives EN even though RU is a supported column.
				PlayerPrefs.DeleteAll();
				CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
				UserService.InitLanguage();
				Assert.Equal("KR", UserService.CurrentLanguage);
				PlayerPrefs.DeleteAll();
				CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
				UserService.InitLanguage();
				Assert.Equal("EN", UserService.CurrentLanguage);
			}
			finally
			{
				// The culture is shared process state, so the old one is put back even if an
				// assert fails.
				CultureInfo.CurrentUICulture = culture;
			}
		}

		[Fact]
		public void StatsKeysAreFilledWithTheirValues()
		{
			// Each StatsType field holds a format string. Tracking it with "7" and "008" must send
			// exactly that string formatted with those two arguments, in field order.
			var keys = typeof(StatsType).GetFields().Select(x => (string)x.GetValue(null)).ToList();
			Assert.Equal(keys.Select(x => string.Format(x, "7", "008")), Tracked(() => keys.ForEach(x => UserService.TrackStats(x, string.Empty, "7", "008"))));
			// A non-empty value is appended as " = value", and extra arguments fill the key, so
			// BuyTool with "2" becomes buy_tool_2.
			Assert.Equal(new[] { "cook = 3", "buy_tool_2 = 50" }, Tracked(() =>
			{
				UserService.TrackStats(StatsType.Cook, "3");
				UserService.TrackStats(StatsType.BuyTool, "50", "2");
			}));

			var sent = Tracked(() =>
			{
				// A repeated start is sent once, with the level padded to 007. A finish for level
				// 8, which never started, sends nothing, and the finish for 7 carries a value.
				UserService.CheckUpdateEventLevelStart(12, 7);
				UserService.CheckUpdateEventLevelStart(12, 7);
				UserService.CheckUpdateEventLevelFinish(12, 8);
				UserService.CheckUpdateEventLevelFinish(12, 7);
			});
			Assert.Equal(2, sent.Count);
			Assert.Equal("event_level_start_12_007", sent[0]);
			Assert.StartsWith("event_level_finish_12_007 = ", sent[1]);
		}

		[Fact]
		public void FirstOpenStatsAreSentOnceAndOnlyWhenEnabled()
		{
			// First-open stats are off by default, so nothing is sent and the store row stays
			// unopened. Cook has no first-open row at all.
			Assert.Empty(Tracked(() => UserService.TrackFirstOpenStats(StatsType.FirstOpenStore)));
			Assert.False(UserService.GetUserFirstOpen(StatsType.FirstOpenStore).Opened);
			Assert.Null(UserService.GetUserFirstOpen(StatsType.Cook));

			Environment.SetEnvironmentVariable("QUARENEX_ENABLE_FIRST_OPEN_STATS", "1");
			try
			{
				// The switch is read when the game starts, which is why a restart follows setting
				// it.
				Restart();
				Assert.Equal(new[] { "firstopen_store" }, Tracked(() =>
				{
					UserService.TrackFirstOpenStats(StatsType.FirstOpenStore);
					UserService.TrackFirstOpenStats(StatsType.FirstOpenStore);
					// Only the first store open is sent, and Cook sends nothing because it has no
					// row.
					UserService.TrackFirstOpenStats(StatsType.Cook);
				}));
				Restart();
				// The opened flag is saved, so after reload nothing is sent again.
				Assert.True(UserService.GetUserFirstOpen(StatsType.FirstOpenStore).Opened);
				Assert.Empty(Tracked(() => UserService.TrackFirstOpenStats(StatsType.FirstOpenStore)));
			}
			finally
			{
				// The variable is process-wide, so it is cleared even when an assert fails,
				// keeping it out of later tests.
				Environment.SetEnvironmentVariable("QUARENEX_ENABLE_FIRST_OPEN_STATS", null);
			}
		}

		[Fact]
		public void CheatEventIdStepsThroughTheTriggerEventsAndWrapsToTheFirst()
		{
			var ids = new List<int>();
			// Each tap moves to the next trigger event id. Nine taps go from 2 up to 9 and then
			// wrap to 1, and using the cheat is recorded in the stats.
			for (var i = 0; i < 9; i++)
			{
				Host.Tap("OptionPanelView", "OnToggleEventIdButtonClick");
				ids.Add(UserService.CheatTriggerEventId);
			}
			Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 9, 1 }, ids);
			Assert.True(UserService.UserStats.UsedCheat);
		}
	}
}
