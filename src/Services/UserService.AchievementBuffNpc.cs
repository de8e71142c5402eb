/*
 * Keeps the player's achievement progress in line with the achievement catalog and pays tiered
 * rewards. It also lazily loads and caches booster, buff, user-buff and NPC tables, picks a random
 * NPC, and runs data-consistency checks that only log warnings. InitUserAchievement creates
 * missing progress rows and syncs their counts. UpdateAchievementAmount changes progress under
 * _achievementLock and reports finished achievements to SocialService.
 * CollectUserAchievementReward pays the current tier and moves the row to the next one. Every path
 * that saves progress ends by calling UpdateHasAchievementReward, which recomputes the UserData
 * flag from the whole list.
 */
using QUARENEX.Business;
using QUARENEX.Models;
using Pixio;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace QUARENEX.Services
{
	public partial class UserService
	{
		#region Achievement
		/// <summary>
		/// Uses the level-1 catalog entries as the list of achievement types, so each type gets
		/// exactly one progress row. Rows already in UserAchievementList keep whatever Achievement
		/// they already carry; only new rows are linked here.
		/// </summary>
		public void InitUserAchievement()
		{
			foreach (Achievement achievement in AchievementList.Where(x => x.Level == 1))
			{
				UserAchievement userAchievement = UserAchievementList.FirstOrDefault(x => x.AchievementType == achievement.AchievementType);
				if (userAchievement == null)
				{
					// A new row starts at Level 0 with Amount 0 and points at the level-1 tier.
					// Level counts the tiers already collected, so the linked tier normally sits
					// at Level + 1. The row is created in the DAO before it is added to the
					// in-memory list.
					userAchievement = new UserAchievement()
					{
						AchievementType = achievement.AchievementType,
						Level = 0,
						Amount = 0,
						SocialAchievementSubmitted = false
					};
					UserAchievementDao.Create(userAchievement);
					UserAchievementList.Add(userAchievement);
					userAchievement.Achievement = achievement;
				}
				// CharityEvent progress is recomputed from trigger counts on every init rather
				// than accumulated. It sums TriggerCount over events for NPC id 4 that have a
				// positive RewardTriggerCount.
				if (userAchievement.AchievementType == "CharityEvent")
				{
					userAchievement.Amount = UserTriggerEventDict.Values.Where(x => x.TriggerEvent.NpcId == 4 && x.TriggerEvent.RewardTriggerCount > 0).Sum(x => x.TriggerCount);
					UserAchievementDao.Save(userAchievement);
				}
			}
			// These types take absolute totals: UpdateAchievementAmount assigns the count for them
			// instead of adding it, so passing current ownership counts keeps them correct after
			// every load.
			UpdateAchievementAmount("PlayerCustomization", GetOwnedPlayerCustomizationCount());
			UpdateAchievementAmount("DecorationHoliday", GetOwnedDecorationCount("Holiday"));
			UpdateAchievementAmount("DecorationFrance", GetOwnedDecorationCount("France"));
			UpdateAchievementAmount("DecorationItaly", GetOwnedDecorationCount("Italy"));
			UpdateAchievementAmount("DecorationAmerica", GetOwnedDecorationCount("America"));
			UpdateAchievementAmount("DecorationChinese", GetOwnedDecorationCount("Chinese"));
			UpdateAchievementAmount("DecorationJapan", GetOwnedDecorationCount("Japan"));
			UpdateAchievementAmount("DecorationUK", GetOwnedDecorationCount("UK"));
		}

		/// <summary>
		/// Updates achievement amount by achievement type, if no available or already full, check SocialAchievement
		/// </summary>
		/// <param name="achievementType"></param>
		/// <param name="amount"></param>
		public void UpdateAchievementAmount(string achievementType, int amount = 1)
		{
			// Serialises progress changes with CollectUserAchievementReward, which takes the same
			// lock, so a tier cannot advance while its amount is being written.
			lock (_achievementLock)
			{
				// The lookup matches on the linked Achievement's type, not on the row's own
				// AchievementType. An unknown type finds no row and the call does nothing.
				UserAchievement userAchievement = UserAchievementList.FirstOrDefault(x => x.Achievement.AchievementType == achievementType);
				if (userAchievement != null)
				{
					switch (achievementType)
					{
						//To fix problem from localed db
						case "DecorationHoliday":
						case "DecorationFrance":
						case "DecorationItaly":
						case "DecorationAmerica":
						case "DecorationChinese":
						case "DecorationJapan":
						case "DecorationUK":
						case "PlayerCustomization":
							// The stored amount is overwritten with the passed count, and the
							// achievement is reported only when it moves from below the threshold
							// to at or above it. Example: with threshold 10, stored 8 and new
							// count 10, it reports. If the stored amount is already at or above
							// 10, a new count is stored as is, even a lower one, without
							// reporting.
							if (userAchievement.Amount < userAchievement.Achievement.Amount)
							{
								userAchievement.Amount = amount;
								if (userAchievement.Amount >= userAchievement.Achievement.Amount)
								{
									CheckReportSocialAchievement(userAchievement);
								}
							}
							else
							{
								userAchievement.Amount = amount;
							}
							UserAchievementDao.Save(userAchievement);
							UpdateHasAchievementReward();
							break;
						case "CharityEvent":
							// The amount argument is ignored and the total is recomputed the same
							// way as in InitUserAchievement. A report is attempted whenever the
							// total is at or above the threshold; CheckReportSocialAchievement
							// stops repeats once a report has been submitted.
							userAchievement.Amount = UserTriggerEventDict.Values.Where(x => x.TriggerEvent.NpcId == 4 && x.TriggerEvent.RewardTriggerCount > 0).Sum(x => x.TriggerCount);
							if (userAchievement.Amount >= userAchievement.Achievement.Amount)
							{
								CheckReportSocialAchievement(userAchievement);
							}
							UserAchievementDao.Save(userAchievement);
							UpdateHasAchievementReward();
							break;
						default:
							// Incremental types add to the stored amount and are clamped at the
							// tier threshold. Example: threshold 5, stored 3, amount 4 gives 7, so
							// Amount becomes 5 and a report is attempted.
							if (userAchievement.Amount < userAchievement.Achievement.Amount)
							{
								int newAmount = userAchievement.Amount + amount;
								if (newAmount >= userAchievement.Achievement.Amount)
								{
									userAchievement.Amount = userAchievement.Achievement.Amount;
									CheckReportSocialAchievement(userAchievement);
								}
								else
								{
									userAchievement.Amount = newAmount;
								}
								UserAchievementDao.Save(userAchievement);
								UpdateHasAchievementReward();
							}
							else
							{
								// If progress is already full, nothing is saved; only the social
								// report is retried, in case an earlier attempt could not go
								// through.
								CheckReportSocialAchievement(userAchievement);
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Note: check SocialAchievementSubmitted will stop logic below from reporting if not submitted
		/// </summary>
		/// <param name="userAchievement"></param>
		private void CheckReportSocialAchievement(UserAchievement userAchievement)
		{
			// SocialAchievementSubmitted takes the result of ReportAchievementProgress. When the
			// service is null, not initialised or the achievement has no id, nothing is saved and
			// the flag stays false, so a later call tries again.
			if (userAchievement.SocialAchievementSubmitted == true)
			{
				return;
			}
			if (SocialService != null && SocialService.Inited && !string.IsNullOrEmpty(userAchievement.Achievement.GooglePlayAchievementId))
			{
				userAchievement.SocialAchievementSubmitted = SocialService.ReportAchievementProgress(userAchievement.Achievement.GooglePlayAchievementId, 100);
				UserAchievementDao.Save(userAchievement);
			}
		}

		/// <summary>
		/// Checks UserAchievement
		/// </summary>
		/// <param name="userAchievement"></param>
		/// <returns></returns>
		public bool CanCollectUserAchievementReward(UserAchievement userAchievement)
		{
			// A row whose Achievement is null counts as not collectable, so the Any in
			// UpdateHasAchievementReward does not dereference it.
			if (userAchievement.Achievement == null)
			{
				Debug.LogWarning("no achievement for user achievement: " + userAchievement.AchievementId);
				return false;
			}
			// A reward can be collected when progress has reached the tier threshold and that tier
			// has not been collected, meaning Level is still below the tier's Level.
			return userAchievement.Amount >= userAchievement.Achievement.Amount && userAchievement.Level < userAchievement.Achievement.Level;
		}

		/// <summary>
		/// Pays without checking CanCollectUserAchievementReward itself, so callers should check it
		/// first.
		/// </summary>
		public void CollectUserAchievementReward(UserAchievement userAchievement)
		{
			lock (_achievementLock)
			{
				// The reward comes from the current tier. This has to happen before the next line
				// replaces Achievement.
				EarnCurrency(userAchievement.Achievement.RewardCurrencyType, userAchievement.Achievement.RewardCurrencyAmount);
				// Example: a row at Level 0 on tier 1 collects; the level-2 tier is fetched and
				// Level becomes 1. Collecting again then needs Amount at or above tier 2's
				// threshold.
				userAchievement.Achievement = GetAchievement(userAchievement.Achievement.AchievementType, userAchievement.Level + 2);
				userAchievement.Level++;
				// Amount is reset only when the fetched tier's Level differs from the new Level.
				// If they match, Level is no longer below Achievement.Level, so
				// CanCollectUserAchievementReward returns false and the row stays completed.
				if (userAchievement.Achievement.Level != userAchievement.Level)
				{
					// Absolute-count and CharityEvent types keep their totals. For example, 12
					// owned decorations stay 12 and are measured directly against the next tier.
					// Incremental types start the next tier from 0.
					switch (userAchievement.AchievementType)
					{
						//To fix problem from localed db
						case "DecorationHoliday":
						case "DecorationFrance":
						case "DecorationItaly":
						case "DecorationAmerica":
						case "DecorationChinese":
						case "DecorationJapan":
						case "DecorationUK":
						case "PlayerCustomization":
						case "CharityEvent":
							break;
						default:
							userAchievement.Amount = 0;
							break;
					}
				}
				UserAchievementDao.Save(userAchievement);
				UpdateHasAchievementReward();
			}
		}

		public void UpdateHasAchievementReward()
		{
			// Recomputed over every row, so a single collectable row sets the flag and none clears
			// it.
			UserData.HasAchievementReward = UserAchievementList.Any(x => CanCollectUserAchievementReward(x));
		}
		#endregion

		#region Booster
		[Preload]
		public List<Booster> BoosterList
		{
			get
			{
				// Loaded from BoosterDao on first access and cached for later reads.
				if (_BoosterList == null)
				{
					_BoosterList = BoosterDao.GetAll().ToList();
				}
				return _BoosterList;
			}
		}

		/// <summary>
		/// Returns null when no booster has the id.
		/// </summary>
		public Booster GetBooster(int boosterId)
		{
			return BoosterList.FirstOrDefault(x => x.BoosterId == boosterId);
		}
		#endregion

		#region Buff
		[Preload]
		public List<Buff> BuffList
		{
			get
			{
				if (_BuffList == null)
				{
					_BuffList = BuffDao.GetAll().ToList();
				}
				return _BuffList;
			}
		}

		public Buff GetBuff(int buffId)
		{
			return BuffList.FirstOrDefault(x => x.BuffId == buffId);
		}
		#endregion
		#region UserBuff
		[Preload]
		public List<UserBuff> UserBuffList
		{
			get
			{
				// On first load, each user buff is linked to its Buff definition through GetBuff,
				// which loads BuffList first. A row whose BuffId has no match gets a null Buff.
				if (_UserBuffList == null)
				{
					_UserBuffList = UserBuffDao.GetAll().ToList();
					foreach (UserBuff userBuff in _UserBuffList)
					{
						userBuff.Buff = GetBuff(userBuff.BuffId);
					}
				}
				return _UserBuffList;
			}
		}

		public UserBuff GetUserBuff(int buffId)
		{
			return UserBuffList.FirstOrDefault(x => x.BuffId == buffId);
		}

		/// <summary>
		/// Ensures one UserBuff row per Buff definition. Missing rows start with zero amount and
		/// zero remaining time, are created in the DAO and are then added to the cached list.
		/// </summary>
		public void InitUserBuff()
		{
			foreach (Buff buff in BuffList)
			{
				UserBuff userBuff = GetUserBuff(buff.BuffId);
				if (userBuff == null)
				{
					userBuff = new UserBuff()
					{
						BuffId = buff.BuffId,
						BuffAmount = 0,
						RemainTime = 0
					};
					UserBuffDao.Create(userBuff);
					UserBuffList.Add(userBuff);
					userBuff.Buff = buff;
				}
			}
		}

		/// <summary>
		/// Adds duration to RemainTime under _buffLock. A row for buffId must exist (InitUserBuff
		/// makes them), because GetUserBuff returns null otherwise.
		/// </summary>
		public void UpdateBuff(int buffId, int duration)
		{
			lock (_buffLock)
			{
				UserBuff userBuff = GetUserBuff(buffId);
				userBuff.RemainTime += duration;
				UserBuffDao.Save(userBuff);
			}
		}
		#endregion//UserBuff
		#region Npc
		[Preload]
		public Dictionary<int, Npc> NpcDict
		{
			get
			{
				if (_NpcDict == null)
				{
					// ToDictionary throws if two NPCs share an NpcId.
					_NpcDict = NpcDao.GetAll().ToDictionary(x => x.NpcId);
				}
				return _NpcDict;
			}
		}

		public Npc GetNpc(int npcId)
		{
			// Returns null for an unknown id instead of throwing.
			if (NpcDict.ContainsKey(npcId))
			{
				return NpcDict[npcId];
			}
			return null;
		}

		public Npc GetRandomNpc()
		{
			// Candidates are shuffled by ordering on SecureRandom.value. An NPC is eligible when
			// the diner level has unlocked it and HasAvailableEvent is true for it, and the first
			// query also leaves out the NPC picked last time.
			Npc npc = NpcDict.Values.Where(x => x.NpcId != _previousNpcId
				&& x.UnlockDinerLevel <= UserData.DinerLevel && HasAvailableEvent(x.NpcId)).OrderBy(x => SecureRandom.value).FirstOrDefault();
			if (npc != null)
			{
				_previousNpcId = npc.NpcId;
				return npc;
			}
			// The fallback runs only when no other NPC is eligible, so it returns the previous NPC
			// again or null. Example: if only NPC 3 qualifies and it was picked last time, the
			// first query is empty and this returns NPC 3.
			return NpcDict.Values.Where(x => x.UnlockDinerLevel <= UserData.DinerLevel && HasAvailableEvent(x.NpcId)).OrderBy(x => SecureRandom.value).FirstOrDefault();
		}
		#endregion//Npc

		#region Check
		/// <summary>
		/// check whether level i has any tool have no EventDish
		/// </summary>
		public void CheckEventDish()
		{
			// Walks diner levels 1 to 60. Ingredient groups with any ingredient not yet unlocked
			// at level i are skipped.
			for (int i = 1; i <= 60; i++)
			{
				foreach (int ingredientGroup in IngredientGroupConfigList.Select(x => x.IngredientGroup).Distinct())
				{
					List<IngredientGroupConfig> ingredientGroupConfigList = GetIngredientGroupConfigList(ingredientGroup);
					if (ingredientGroupConfigList.Any(x => GetIngredient(x.IngredientType, 1).UnlockDinerLevel > i))
					{
						continue;
					}
					foreach (Tool tool in ToolDict.Values.Where(x => x.UnlockDinerLevel <= i))
					{
						//check normal recipe
						if (RecipeDict.Values.Any(x => x.ToolType == tool.ToolType && x.IngredientGroup == ingredientGroup && x.UnlockDinerLevel <= i)
							&& !RecipeDict.Values.Any(x => x.EventId == 0 && x.ToolType == tool.ToolType && x.IngredientGroup == ingredientGroup && x.UnlockDinerLevel <= i))
						{
							// Warns when recipes exist for this tool, group and level but none of
							// them has EventId 0.
							Debug.LogWarning("Level " + i + " Tool " + tool.ToolType + " ingredient group " + ingredientGroup + " no normal recipe!");
						}
					}
				}
			}
		}

		/// <summary>
		/// check UnlockDinerLevel of EventRecipePool and Recipe are same
		/// </summary>
		public void CheckEventRecipePool()
		{
			foreach (EventRecipePool eventRecipePool in EventRecipePoolList)
			{
				// GetRecipe's result is dereferenced directly, so a pool entry must name an
				// existing recipe.
				if (GetRecipe(eventRecipePool.RecipeId).UnlockDinerLevel != eventRecipePool.UnlockDinerLevel)
				{
					Debug.LogWarning("EventRecipePool wrong UnlockDinerLevel: RecipeId " + eventRecipePool.RecipeId + " UnlockDinerLevel " + eventRecipePool.UnlockDinerLevel);
				}
			}
		}

		/// <summary>
		/// check whether every event quests have event dish recipes available
		/// </summary>
		public void CheckEventQuest()
		{
			//check EventDish
			foreach (string toolType in ToolDict.Values.Select(x => x.ToolType).Distinct())
			{
				// For each tool type, takes the earliest-unlocking EventDish challenge; First
				// throws if that tool has none. It warns when no event recipe for the tool unlocks
				// by that quest's level.
				EventChallengeRecipe eventChallengeRecipe = EventChallengeRecipeList.Where(x => x.ChefChallengeType == "EventDish" && x.ToolType == toolType).OrderBy(x => GetEventQuest(x.EventQuestId).UnlockDinerLevel).First();
				if (!RecipeDict.Values.Any(x => x.EventId > 0 && x.ToolType == toolType && GetEventQuest(eventChallengeRecipe.EventQuestId).UnlockDinerLevel >= x.UnlockDinerLevel))
				{
					Debug.LogWarning("EventQuestId " + eventChallengeRecipe.EventQuestId + " Slot " + eventChallengeRecipe.Slot + " ToolType " + toolType + " no EventDish");
				}
			}
			//check EventPoolDish
			foreach (string toolType in ToolDict.Values.Select(x => x.ToolType).Distinct())
			{
				EventChallengeRecipe eventChallengeRecipe = EventChallengeRecipeList.Where(x => x.ChefChallengeType == "EventPoolDish" && x.ToolType == toolType).OrderBy(x => GetEventQuest(x.EventQuestId).UnlockDinerLevel).First();
				// Same check for pool dishes: some pooled recipe with this tool must be unlocked
				// by the earliest EventPoolDish quest's level.
				if (!EventRecipePoolList.Any(x => GetRecipe(x.RecipeId).ToolType == toolType && GetEventQuest(eventChallengeRecipe.EventQuestId).UnlockDinerLevel >= x.UnlockDinerLevel))
				{
					Debug.LogWarning("EventQuestId " + eventChallengeRecipe.EventQuestId + " Slot " + eventChallengeRecipe.Slot + " ToolType " + toolType + " no EventPoolDish");
				}
			}
			//check EventIngredientDish
			foreach (EventTagPool eventTagPool in EventTagPoolList)
			{
				// Region tags are checked against EventRegionDish challenges and all other tags
				// against EventIngredientDish ones.
				if (GetTag(eventTagPool.TagId).TagType == "Region")
				{
					//EventRegionDish
					foreach (EventChallengeRecipe eventChallengeRecipe in EventChallengeRecipeList.Where(x => x.ChefChallengeType == "EventRegionDish"))
					{
						EventQuest eventQuest = GetEventQuest(eventChallengeRecipe.EventQuestId);

						if (!string.IsNullOrEmpty(eventChallengeRecipe.ToolType) && GetTool(eventChallengeRecipe.ToolType, 0).UnlockDinerLevel > eventQuest.UnlockDinerLevel)
						{
							Debug.LogWarning("EventQuestId " + eventQuest.EventQuestId + "Tool UnlockDinerLevel > EventQuest UnlockDinerLevel");
						}
						// Warns only when the tag pool is already unlocked at the quest's level
						// but no user recipe with that tool and tag is unlocked by then.
						if (!UserRecipeDict.Values.Any(x => x.Recipe.ToolType == eventChallengeRecipe.ToolType && x.TagList.Any(y => y.TagId == eventTagPool.TagId) && eventQuest.UnlockDinerLevel >= x.Recipe.UnlockDinerLevel)
							&& eventTagPool.UnlockDinerLevel <= eventQuest.UnlockDinerLevel)
						{
							Debug.LogWarning("EventQuestId " + eventQuest.EventQuestId + " Slot " + eventChallengeRecipe.Slot + " " + GetOtherText("TagName", eventTagPool.TagId) + " no EventRegionDish");
						}
					}
				}
				else
				{
					//EventIngredientDish
					foreach (EventChallengeRecipe eventChallengeRecipe in EventChallengeRecipeList.Where(x => x.ChefChallengeType == "EventIngredientDish"))
					{
						EventQuest eventQuest = GetEventQuest(eventChallengeRecipe.EventQuestId);
						if (!string.IsNullOrEmpty(eventChallengeRecipe.ToolType) && GetTool(eventChallengeRecipe.ToolType, 0).UnlockDinerLevel > eventQuest.UnlockDinerLevel)
						{
							Debug.LogWarning("EventQuestId " + eventQuest.EventQuestId + "Tool UnlockDinerLevel > EventQuest UnlockDinerLevel");
						}

						// Same rule as the region branch, applied to ingredient-dish challenges.
						if (!UserRecipeDict.Values.Any(x => x.Recipe.ToolType == eventChallengeRecipe.ToolType && x.TagList.Any(y => y.TagId == eventTagPool.TagId) && eventQuest.UnlockDinerLevel >= x.Recipe.UnlockDinerLevel)
							&& eventTagPool.UnlockDinerLevel <= eventQuest.UnlockDinerLevel)
						{
							Debug.LogWarning("EventQuestId " + eventQuest.EventQuestId + " Slot " + eventChallengeRecipe.Slot + " " + GetOtherText("TagName", eventTagPool.TagId) + " no EventIngredientDish");
						}
					}
				}
			}
		}

		/// <summary>
		/// check whether every EventPack's RewardGroup meet its requirements:3 Reward|has bonus item
		/// </summary>
		public void CheckEventPack()
		{
			foreach (EventPackConfig eventPack in EventPackConfigList)
			{
				StoreProduct storeProduct = GetStoreProduct(eventPack.StoreProductId);
				List<Reward> rewardList = GetRewardList(storeProduct.RewardGroup);
				// An event pack must have exactly 3 rewards.
				if (rewardList.Count != 3)
				{
					Debug.LogWarning("Event Pack " + storeProduct.StoreProductId + " RewardGroup " + storeProduct.RewardGroup + " wrong reward count");
				}
				// Tool, Customization and Buff rewards count as bonus items, and an event pack may
				// hold at most one.
				if (rewardList.Count(x => x.RewardType == "Tool" || x.RewardType == "Customization" || x.RewardType == "Buff") > 1)
				{
					Debug.LogWarning("Event Pack " + storeProduct.StoreProductId + " RewardGroup " + storeProduct.RewardGroup + " more than 1 bonus item");
				}
			}
		}

		/// <summary>
		/// Check whether every StarterPack's RewardGroup meet its requirements:4 or 5 Reward|has bonus items
		/// </summary>
		public void CheckStarterPack()
		{
			foreach (StarterPackConfig starterPack in StarterPackConfigDict.Values)
			{
				StoreProduct storeProduct = GetStoreProduct(starterPack.StoreProductId);
				List<Reward> rewardList = GetRewardList(storeProduct.RewardGroup);
				// A 5-reward starter pack needs exactly 2 bonus items. After a warning, continue
				// skips the later count check so the pack is not reported twice.
				if (rewardList.Count == 5)
				{
					if (rewardList.Count(x => x.RewardType == "Tool" || x.RewardType == "Customization" || x.RewardType == "Buff") != 2)
					{
						Debug.LogWarning("Starter Pack " + storeProduct.StoreProductId + " RewardGroup " + storeProduct.RewardGroup + " wrong reward count");
						continue;
					}
				}
				// A 4-reward pack needs exactly 1 bonus item. Example: 4 rewards with 2 bonus
				// items log a warning and skip the count check.
				if (rewardList.Count == 4)
				{
					if (rewardList.Count(x => x.RewardType == "Tool" || x.RewardType == "Customization" || x.RewardType == "Buff") != 1)
					{
						Debug.LogWarning("Starter Pack " + storeProduct.StoreProductId + " RewardGroup " + storeProduct.RewardGroup + " wrong reward count");
						continue;
					}
				}
				// Any reward count other than 4 or 5 is reported here.
				if (rewardList.Count != 4 && rewardList.Count != 5)
				{
					Debug.LogWarning("Starter Pack " + storeProduct.StoreProductId + " RewardGroup " + storeProduct.RewardGroup + " wrong reward count");
				}
			}
		}

		public void CheckReward()
		{
			foreach (Reward reward in RewardList)
			{
				// Currency rewards need a positive amount, and Tool and Customization need a
				// positive reference id. Ingredient needs both an id and an amount, and Buff needs
				// an id and a duration. Other reward types are not checked.
				switch (reward.RewardType)
				{
					case "Coin":
					case "Gem":
					case "Cash":
					case "MagicPowder":
						if (reward.RewardAmount <= 0)
						{
							Debug.LogWarning("RewardGroup " + reward.RewardGroup + " RewardType " + reward.RewardType + " wrong RewardAmount");
						}
						break;
					case "Tool":
					case "Customization":
						if (reward.RewardReferenceId <= 0)
						{
							Debug.LogWarning("RewardGroup " + reward.RewardGroup + " RewardType " + reward.RewardType + " wrong RewardReferenceId");
						}
						break;
					case "Ingredient":
						if (reward.RewardReferenceId <= 0 || reward.RewardAmount <= 0)
						{
							Debug.LogWarning("RewardGroup " + reward.RewardGroup + " RewardType " + reward.RewardType + " wrong RewardReferenceId/RewardAmount");
						}
						break;
					case "Buff":
						if (reward.RewardReferenceId <= 0 || reward.RewardDuration <= 0)
						{
							Debug.LogWarning("RewardGroup " + reward.RewardGroup + " RewardType " + reward.RewardType + " wrong RewardReferenceId/RewardDuration");
						}
						break;
				}
			}
		}
		#endregion//Check
	}
}
