/*
 * Runs the kitchen cook cycle and the cached data tables it reads. Static tables and user rows
 * load lazily from their DAOs on first access and stay cached in fields, so later DAO changes are
 * not seen through these lists. A cook spot's ActionType string moves from Idle to Cook in
 * StartUserCookSpot, then to Complete in RushUserCookSpot or in InitUserCookSpot once RemainTime
 * is spent, and back to Idle in CollectUserCookSpot. Start, rush and collect all lock on
 * _cookLock. Collection draws one recipe per dish, advances its flavor value or gem step, the
 * shiny countdown and challenges, then clears the spot and commits the unit of work.
 */
using QUARENEX.Models;
using QUARENEX.Business;
using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using System.Linq;
using Melsatra;
using UnityEngine;

namespace QUARENEX.Services
{
	public partial class UserService
	{
		/// <summary>
		/// Puts a tool on the tool spot for its type and saves both records. If GetUserToolSpot
		/// finds no spot, nothing is changed or saved, and IsNew is not cleared either.
		/// </summary>
		public void AssignUserTool(UserTool userTool)
		{
			UserToolSpot userToolSpot = GetUserToolSpot(userTool.Tool.ToolType);
			if (userToolSpot != null)
			{
				userTool.IsNew = false;
				userToolSpot.ToolId = userTool.ToolId;
				userToolSpot.Tool = userTool.Tool;
				UserToolDao.Save(userTool);
				UserToolSpotDao.Save(userToolSpot);
				
			}
		}
		
		/// <summary>
		/// Picks the unlocked tool of this spot's type with the highest Order that no cook spot is
		/// using. If there is none, it falls back to the first tool of that type, even if it is
		/// locked or in use.
		/// </summary>
		public void UpdateUserToolSpot(UserToolSpot userToolSpot)
		{
			UserTool userTool =  UserToolDict.Values.OrderByDescending(x => x.Tool.Order).FirstOrDefault(x => x.Tool.ToolType == userToolSpot.ToolType && x.IsUnlocked && !UserCookSpotList.Any(y => y.ToolId == x.ToolId));
			if (userTool == null)
			{
				userTool = UserToolDict.Values.FirstOrDefault(x => x.Tool.ToolType == userToolSpot.ToolType);
			}
			userToolSpot.ToolId = userTool.ToolId;
			userToolSpot.Tool = userTool.Tool;
			UserToolSpotDao.Save(userToolSpot);
		}
		
		public int GetUserToolGachaTime(UserTool userTool)
		{
			// Scales base time by the player-skill multiplier and rounds to even. For example,
			// GachaTime 90 × 0.75 = 67.5 gives 68.
			return (int)Math.Round(userTool.Tool.GachaTime * GetPlayerSkillGachaTimeMultiplier(userTool.Tool.ToolType));
		}
		
		/// <summary>
		/// Loaded once; a null field is the only trigger to reload.
		/// </summary>
		[Preload]
		public List<CookSpot> CookSpotList
		{
			get
			{
				if (_CookSpotList == null)
				{
					_CookSpotList = CookSpotDao.GetAll().ToList();
				}
				return _CookSpotList;
			}
		}
		
		public CookSpot GetCookSpot(int spot)
		{
			return CookSpotList.FirstOrDefault(x => x.Spot == spot);
		}

		/// <summary>
		/// On first load each row is linked to its CookSpot and Tool. ToolId 0 means the spot holds
		/// no tool, so Tool stays null.
		/// </summary>
		[Preload]
		public List<UserCookSpot> UserCookSpotList
		{
			get
			{
				if (_UserCookSpotList == null)
				{
					_UserCookSpotList = UserCookSpotDao.GetAll().ToList();
					foreach(UserCookSpot userCookSpot in _UserCookSpotList)
					{
						userCookSpot.CookSpot = GetCookSpot(userCookSpot.Spot);
						userCookSpot.Tool = userCookSpot.ToolId > 0 ? GetTool(userCookSpot.ToolId) : null;
					}
				}
				return _UserCookSpotList;
			}
		}
		
		public UserCookSpot GetUserCookSpot(int spot)
		{
			return UserCookSpotList.FirstOrDefault(x => x.Spot == spot);
		}
		
		/// <summary>
		/// Ensures every CookSpot has a user row and repairs saved state on load. It expects
		/// CookSpotList and UserCookSpotList to be readable through the DAOs.
		/// </summary>
		public void InitUserCookSpot()
		{
			foreach (CookSpot cookSpot in CookSpotList)
			{
				UserCookSpot userCookSpot = GetUserCookSpot(cookSpot.Spot);
				if (userCookSpot == null)
				{
					// New rows start Idle with no tool, ingredients or time.
					userCookSpot = new UserCookSpot()
					{
						Spot = cookSpot.Spot,
						ToolId = 0,
						Ingredient1Id = 0,
						Ingredient2Id = 0,
						ActionType = "Idle",
						RemainTime = 0,
					};
					UserCookSpotDao.Create(userCookSpot);
					// The list is already loaded by GetUserCookSpot above, so Add goes to the
					// cached list.
					UserCookSpotList.Add(userCookSpot);
					userCookSpot.CookSpot = GetCookSpot(userCookSpot.Spot);
					userCookSpot.Tool = userCookSpot.ToolId > 0 ? GetTool(userCookSpot.ToolId) : null;
				}
				else
				{
					// A cook whose timer ran out while the game was away is promoted to Complete,
					// so it can be collected.
					if (userCookSpot.ToolId > 0 && userCookSpot.ActionType == "Cook" && userCookSpot.RemainTime <= 0)
					{
						userCookSpot.ActionType = "Complete";
						userCookSpot.RemainTime = 0;
						UserCookSpotDao.Save(userCookSpot);
					}
					// Cooking or finished spots whose ingredient pair maps to no non-event recipe
					// for this tool at the current diner level are reset to Idle. The ingredients
					// already spent are not returned here. A group of 0 skips the check.
					if (userCookSpot.ActionType == "Cook" || userCookSpot.ActionType == "Complete")
					{
						int ingredientGroup = GetIngredientGroup(GetIngredient(userCookSpot.Ingredient1Id), GetIngredient(userCookSpot.Ingredient2Id));
						if (ingredientGroup > 0 && !RecipeDict.Values.Any(x => x.ToolType == userCookSpot.Tool.ToolType && x.IngredientGroup == ingredientGroup && x.UnlockDinerLevel <= UserData.DinerLevel && x.EventId == 0))
						{
							userCookSpot.Tool = null;
							userCookSpot.ToolId = 0;
							userCookSpot.Ingredient1Id = 0;
							userCookSpot.Ingredient2Id = 0;
							userCookSpot.WithMagicPowder = false;
							userCookSpot.RemainTime = 0;
							userCookSpot.ActionType = "Idle";
							UserCookSpotDao.Save(userCookSpot);
						}
					}
				}
			}
			int count = (int)Math.Floor(GetGeneralConfig("RecipePoolMaxGachaCount"));
			Debug.Log("recipe pool max gacha count: " + count);
		}
		
		/// <summary>
		/// Starts cooking: it records the powder flag and ingredient ids, spends one of each
		/// ingredient, and spends one magic powder only when both flags are set. It then sets the
		/// timer, tool and Cook state and saves. Stock is not checked here.
		/// </summary>
		public void StartUserCookSpot(UserCookSpot userCookSpot, UserToolSpot userToolSpot, Ingredient ingredient1, Ingredient ingredient2, bool withMagicPowder, bool spendMagicPowder)
		{
			lock (_cookLock)
			{
				userCookSpot.WithMagicPowder = withMagicPowder;
				if (withMagicPowder && spendMagicPowder)
				{
					SpendMagicPowder(1);
				}
				userCookSpot.Ingredient1Id = ingredient1.IngredientId;
				userCookSpot.Ingredient2Id = ingredient2.IngredientId;

				SpendIngredient(ingredient1.IngredientId, 1);
				SpendIngredient(ingredient2.IngredientId, 1);
				Debug.Log(string.Format("Start cook spot: ingredient id {0} and {1}, tool id {2}", ingredient1.IngredientId, ingredient2.IngredientId, userToolSpot.ToolId));
				UserTool userTool = GetUserTool(userToolSpot.ToolId);
				// Time comes from the tool spot's ToolId via GetUserToolGachaTime, before any
				// buff.
				int gachaTime = GetUserToolGachaTime(userTool);
				userCookSpot.LastUpdateTime = _currentGameTime;
				UserBuff halfGachaTimeBuff = GetUserBuff(3);
				// While the buff is active the time is halved with integer division, so 45 becomes
				// 22. RushGem is then priced from the halved time.
				if (halfGachaTimeBuff != null && halfGachaTimeBuff.RemainTime > 0)
				{
					gachaTime /= 2;
				}
				userCookSpot.RushGem = GetRushGem(gachaTime);
				userCookSpot.RemainTime = gachaTime;
				userCookSpot.ToolId = userToolSpot.Tool.ToolId;
				userCookSpot.Tool = userToolSpot.Tool;
				Debug.Log(string.Format("ingredient 1 fv: {0}, ingredient 2 fv: {1}", ingredient1.GachaFVGain, ingredient2.GachaFVGain));
				userCookSpot.ActionType = "Cook";
				UserCookSpotDao.Save(userCookSpot);
				TrackStats("cook", userCookSpot.ToolId.ToString());
			}
		}

		/// <summary>
		/// Marks the spot Complete at once. No currency or RushGem is touched here.
		/// </summary>
		public void RushUserCookSpot(UserCookSpot userCookSpot)
		{
			lock (_cookLock)
			{
				userCookSpot.RemainTime = 0;
				userCookSpot.ActionType = "Complete";
				UserCookSpotDao.Save(userCookSpot);
			}
		}

		protected int RecipePoolMaxGachaCount
		{
			get {
				// 0 marks an unread cache, so a config value that rounds to 0 is read again on
				// every access.
				if (_RecipePoolMaxGachaCount == 0)
				{
					_RecipePoolMaxGachaCount = (int)Math.Round(GetGeneralConfig("RecipePoolMaxGachaCount"));
					Debug.Log("current recipe pool max count: " + _RecipePoolMaxGachaCount);
				}
				return _RecipePoolMaxGachaCount;
			}
		}
		
		/// <summary>
		/// Collects a finished spot. For each dish from GetDishCount, it draws a recipe and builds
		/// one GachaRecipeData. The loop bound is evaluated again on each pass.
		/// </summary>
		public List<GachaRecipeData> CollectUserCookSpot(UserCookSpot userCookSpot)
		{
			lock (_cookLock)
			{
			List<GachaRecipeData> gachaRecipeDataList = new List<GachaRecipeData>();
			UserTool userTool = GetUserTool(userCookSpot.ToolId);
			Ingredient ingredient1 = GetIngredient(userCookSpot.Ingredient1Id);
			Ingredient ingredient2 = GetIngredient(userCookSpot.Ingredient2Id);
			int ingredientGroup = GetIngredientGroup(ingredient1, ingredient2);
			for (int i = 0; i < GetDishCount(userTool.Tool, ingredient1.Rarity); i++)
			{
				GachaRecipeData gachaRecipeData = new GachaRecipeData();
			
				// Refills the draw pool first, so the filtered draw below is not empty when every
				// matching recipe has reached RecipePoolMaxGachaCount.
				CheckResetRecipePoolGachaCount(userTool.Tool.ToolType, ingredientGroup);
			
				UserRecipe userRecipe = null;
				// Counts unlocked recipes across all tools and groups, not only this pool.
				int uniqueRecipeCount = UserRecipeDict.Values.Count(x => x.IsUnlocked);
				int initUniqueRecipeCount = (int)GetGeneralConfig("InitUniqueRecipeCount");
				// Until the player owns InitUniqueRecipeCount unlocked recipes, the draw prefers
				// an unlocked-never recipe of the same ingredient group and tool type.
				if (uniqueRecipeCount < initUniqueRecipeCount)
				{
					Debug.Log("unique recipe count: " + uniqueRecipeCount + "/" + initUniqueRecipeCount);
					// Ordering by a fresh random value per element, then taking the first, picks
					// one candidate at random.
					userRecipe = UserRecipeDict.Values.Where(x => !x.IsUnlocked && x.Recipe.IngredientGroup == ingredientGroup && x.Recipe.ToolType == userTool.Tool.ToolType && x.Recipe.UnlockDinerLevel <= UserData.DinerLevel && x.Recipe.EventId == 0)
						.OrderBy(x => SecureRandom.value).FirstOrDefault();
				}
				// Pool draw: only recipes below the per-pool cap qualify. Event recipes join only
				// during a server event whose id matches the recipe.
				if (userRecipe == null)
				{
					if (HasServerEvent())
					{
						userRecipe = UserRecipeDict.Values.Where(x => x.RecipePoolGachaCount < RecipePoolMaxGachaCount && x.Recipe.IngredientGroup == ingredientGroup && x.Recipe.UnlockDinerLevel <= UserData.DinerLevel && x.Recipe.ToolType == userTool.Tool.ToolType && (x.Recipe.EventId == 0 || x.Recipe.EventId == UserData.ServerEventId))
								.OrderBy(x => SecureRandom.value).FirstOrDefault();
					}
					else
					{
						userRecipe = UserRecipeDict.Values.Where(x => x.RecipePoolGachaCount < RecipePoolMaxGachaCount && x.Recipe.IngredientGroup == ingredientGroup && x.Recipe.UnlockDinerLevel <= UserData.DinerLevel && x.Recipe.ToolType == userTool.Tool.ToolType && x.Recipe.EventId == 0)
								.OrderBy(x => SecureRandom.value).FirstOrDefault();
					}
				}
				if (userRecipe == null)
				{
					Debug.LogWarning(string.Format("no recipe found with ingredient group {0} rarity {1} tool {2} diner level {3} with available RecipePoolGachaCount", ingredientGroup, 1, userTool.Tool.ToolId, UserData.DinerLevel));
					// A dish with no eligible recipe is skipped. It gets no result entry, stats,
					// achievements or level dish count.
					continue;
				}
				// GachaCount is the lifetime total, while RecipePoolGachaCount counts toward the
				// cap and is zeroed when the pool refills.
				userRecipe.GachaCount += 1;
				userRecipe.RecipePoolGachaCount += 1;
				UserRecipeDao.Save(userRecipe);
				
				if (userCookSpot.WithMagicPowder)
				{
					// The powder effect is rolled separately for each dish and can be null.
					gachaRecipeData.MagicPowderEffect = GetRandomMagicPowderEffect();
				}
				bool forceShiny = gachaRecipeData.MagicPowderEffect != null && gachaRecipeData.MagicPowderEffect.EffectType == "ShinyDish";
				
				gachaRecipeData.UserRecipe = userRecipe;
				TrackStats("cook_result", userRecipe.RecipeId.ToString());
				// The first draw unlocks the recipe at rating 1. Only the six listed tool types
				// feed a new-dish achievement; other types add none.
				if (!userRecipe.IsUnlocked)
				{
					// new recipe gacha
					gachaRecipeData.IsNew = true;
					userRecipe.ShowHint = true;
					userRecipe.IsUnlocked = true;
					userRecipe.Rating = 1;
					UserRecipeDao.Save(userRecipe);
					UpdateRecipeRating(userRecipe);
					switch(userRecipe.Recipe.ToolType)
					{
						case "Pan":
							UpdateAchievementAmount("NewPanDish", 1);
							break;
						case "Pot":
							UpdateAchievementAmount("NewPotDish", 1);
							break;
						case "Oven":
							UpdateAchievementAmount("NewOvenDish", 1);
							break;
						case "Grill":
							UpdateAchievementAmount("NewGrillDish", 1);
							break;
						case "Fryer":
							UpdateAchievementAmount("NewFryerDish", 1);
							break;
						case "Fridge":
							UpdateAchievementAmount("NewFridgeDish", 1);
							break;
					}
				}

				// flavor value gacha
				if (userRecipe.NextRecipeRating != null)
				{
					int fvGain = ingredient1.GachaFVGain + ingredient2.GachaFVGain;
					float fvBuff = GetPlayerSkillToolFVBuff(userRecipe.Recipe.ToolType);
					if (userRecipe.Recipe.EventId > 0)
					{
						fvBuff += GetPlayerSkillEventFVBuff();
					}
					if (gachaRecipeData.MagicPowderEffect != null && gachaRecipeData.MagicPowderEffect.EffectType == "FVBuff")
					{
						Debug.Log(string.Format("magic powder fv buff: {0}", gachaRecipeData.MagicPowderEffect.Amount));
						fvBuff += gachaRecipeData.MagicPowderEffect.Amount;
					}
					if (fvBuff > 0)
					{
						fvGain += Math.Max(1, (int)(fvGain * fvBuff));
					}
				
					// From values are captured before EarnFV changes FV and Rating. Numerator and
					// denominator give progress within the current rating band.
					gachaRecipeData.FromFV = userRecipe.FV;
					gachaRecipeData.FromRating = userRecipe.Rating;
					gachaRecipeData.FromNumerator = userRecipe.FV - userRecipe.CurrentRecipeRating.RequireFV;
					gachaRecipeData.FromDenominator = userRecipe.NextRecipeRating.RequireFV - userRecipe.CurrentRecipeRating.RequireFV;
		
					EarnFV(userRecipe, fvGain);
					gachaRecipeData.ToFV = userRecipe.FV;
					gachaRecipeData.ToRating = userRecipe.Rating;
					// EarnFV may reach the top rating. In that case the bar is reported full, with
					// both values set to the width of the last band, taken from the previous
					// rating.
					if (userRecipe.NextRecipeRating != null)
					{
						gachaRecipeData.ToNumerator = userRecipe.FV - userRecipe.CurrentRecipeRating.RequireFV;
						gachaRecipeData.ToDenominator = userRecipe.NextRecipeRating.RequireFV - userRecipe.CurrentRecipeRating.RequireFV;
					}
					else
					{
						RecipeRating prevRating = GetRecipeRating(userRecipe.Rating - 1);
						gachaRecipeData.ToNumerator = gachaRecipeData.ToDenominator = userRecipe.CurrentRecipeRating.RequireFV - prevRating.RequireFV;
					}
				}
				// gem step gacha
				else
				{
					gachaRecipeData.FromNumerator = userRecipe.GemStep;
					gachaRecipeData.FromDenominator = userRecipe.Recipe.RequireGemStep;
					
					EarnGemStep(userRecipe, 1);
					
					gachaRecipeData.ToNumerator = userRecipe.GemStep;
					gachaRecipeData.ToDenominator = userRecipe.Recipe.RequireGemStep;
					gachaRecipeData.FromRating = gachaRecipeData.ToRating = userRecipe.Rating;
					gachaRecipeData.EarnGemStep = true;
				}
				// The refund returns one rarity-1 ingredient of either input's type, with even
				// odds. A value of 0.5 or more picks ingredient1.
				if (gachaRecipeData.MagicPowderEffect != null && gachaRecipeData.MagicPowderEffect.EffectType == "RefundIngredient")
				{
					float rand = SecureRandom.value;
					if (rand >= 0.5f)
					{
						gachaRecipeData.RefundIngredientId = GetIngredient(ingredient1.IngredientType, 1).IngredientId;
					}
					else
					{
						gachaRecipeData.RefundIngredientId = GetIngredient(ingredient2.IngredientType, 1).IngredientId;
					}
					EarnIngredient(gachaRecipeData.RefundIngredientId);
				}

				// shiny gacha
				if (!forceShiny)
				{
					// A shiny forced by powder neither uses nor restarts the countdown. Otherwise
					// each dish decrements it, and reaching exactly 0 makes the dish shiny and
					// draws a new count. CheatForceShiny also gives a shiny and restarts the
					// count.
					UserData.NextShinyRemainCount -= 1;
				}
				if (UserData.NextShinyRemainCount == 0 || forceShiny || CheatForceShiny)
				{
					if (!forceShiny)
					{
						UserData.NextShinyRemainCount = GetNextShinyRemainCount();
					}
					userRecipe.ShinyDiscovered = true;
					UserRecipeDao.Save(userRecipe);
					UserStats.ShinyCookCount += 1;
					UserStats.CookCount += 1;
					UserStatsDao.Save(UserStats);
					
					gachaRecipeData.IsShiny = true;
					UpdateAchievementAmount("ShinyDish", 1);
				}else {
					UserStats.CookCount += 1;
					UserStatsDao.Save(UserStats);
					gachaRecipeData.IsShiny = false;
				}
				UpdateAchievementAmount("CookDish", 1);

				// chef challenge
				gachaRecipeData.UserChefChallengeRecipe = CheckAssignChefChallengeRecipe(userRecipe, gachaRecipeData.IsNew, gachaRecipeData.IsShiny, userCookSpot.WithMagicPowder);
				gachaRecipeData.ChefChallengeRecipeProgress = UserChefChallengeRecipeList.Count(x => x.Completed);

				// event challenge
				if (gachaRecipeData.UserChefChallengeRecipe == null)
				{
					gachaRecipeData.UserEventChallengeRecipe = CheckAssignEventChallengeRecipe(userRecipe, gachaRecipeData.IsShiny, userCookSpot.WithMagicPowder);
					if (gachaRecipeData.UserEventChallengeRecipe != null)
					{
						UpdateAchievementAmount("CookEventDish", 1);
					}
				}

				Debug.Log("Collect cook spot " + userCookSpot.Spot + ": recipe id " + userRecipe.RecipeId + " - " + " fv from " + gachaRecipeData.FromFV + " to " + gachaRecipeData.ToFV + ", tool id " + userCookSpot.ToolId);
				// A mismatch is only logged; the dish is still kept.
				if (userRecipe.Recipe.ToolType != userCookSpot.Tool.ToolType)
				{
					Debug.LogWarning("Collected recipe wrong tool type comparing with cook spot tool type!!");
				}
				gachaRecipeDataList.Add(gachaRecipeData);
				AddLevelDishCount();
			}
			// After all dishes, the spot returns to Idle with no tool or ingredients, before the
			// unit of work is committed.
			userCookSpot.Tool = null;
			userCookSpot.ToolId = 0;
			userCookSpot.Ingredient1Id = 0;
			userCookSpot.Ingredient2Id = 0;
			userCookSpot.WithMagicPowder = false;
			userCookSpot.ActionType = "Idle";
			UserCookSpotDao.Save(userCookSpot);
			
			CommitUnitOfWork();

			// Flags an external save when any dish was assigned a chef challenge recipe.
			if (gachaRecipeDataList.Any(x => x.UserChefChallengeRecipe != null))
			{
				UpdateNeedFacebookSave(true);
			}
			
			
			return gachaRecipeDataList;
			}
		}
		
		/// <summary>
		/// Resets per-pool draw counters. With the default empty toolType, every recipe with a
		/// nonzero count is reset. Otherwise the pool is the same filter CollectUserCookSpot draws
		/// from. It resets only when no pool recipe is below the cap. For example, with a cap of 3
		/// and two recipes both at 3, both go to 0. This filter and the draw filter must stay
		/// matched, or the draw can come up empty.
		/// </summary>
		public void CheckResetRecipePoolGachaCount(string toolType = "", int ingredientGroup = 0)
		{
			if (toolType == string.Empty)
			{
				foreach(UserRecipe userRecipe in UserRecipeDict.Values.Where(x => x.RecipePoolGachaCount > 0))
				{
					userRecipe.RecipePoolGachaCount = 0;
					UserRecipeDao.Save(userRecipe);
				}
			}
			else
			{
				if (HasServerEvent())
				{
					if (!UserRecipeDict.Values.Any(x => x.RecipePoolGachaCount < RecipePoolMaxGachaCount && x.Recipe.IngredientGroup == ingredientGroup && x.Recipe.UnlockDinerLevel <= UserData.DinerLevel && x.Recipe.ToolType == toolType && (x.Recipe.EventId == 0 || x.Recipe.EventId == UserData.ServerEventId)))
					{
						foreach(UserRecipe userRecipe in UserRecipeDict.Values.Where(x => x.Recipe.IngredientGroup == ingredientGroup && x.Recipe.UnlockDinerLevel <= UserData.DinerLevel && x.Recipe.ToolType == toolType && (x.Recipe.EventId == 0 || x.Recipe.EventId == UserData.ServerEventId)))
						{
							userRecipe.RecipePoolGachaCount = 0;
							UserRecipeDao.Save(userRecipe);
						}
					}
				}
				else
				{
					if (!UserRecipeDict.Values.Any(x => x.RecipePoolGachaCount < RecipePoolMaxGachaCount && x.Recipe.IngredientGroup == ingredientGroup && x.Recipe.UnlockDinerLevel <= UserData.DinerLevel && x.Recipe.ToolType == toolType && x.Recipe.EventId == 0))
					{
						foreach(UserRecipe userRecipe in UserRecipeDict.Values.Where(x => x.Recipe.IngredientGroup == ingredientGroup && x.Recipe.UnlockDinerLevel <= UserData.DinerLevel && x.Recipe.ToolType == toolType && x.Recipe.EventId == 0))
						{
							userRecipe.RecipePoolGachaCount = 0;
							UserRecipeDao.Save(userRecipe);
						}
					}
				}
			}
		}
		
		[Preload]
		public List<MagicPowderEffect> MagicPowderEffectList
		{
			get
			{
				if (_MagicPowderEffectList == null)
				{
					_MagicPowderEffectList = MagicPowderEffectDao.GetAll().ToList();
				}
				return _MagicPowderEffectList;
			}
		}
	
		public MagicPowderEffect GetMagicPowderEffect(int magicPowderEffectId)
		{
			return MagicPowderEffectList.FirstOrDefault(x => x.MagicPowderEffectId == magicPowderEffectId);
		}
	
		/// <summary>
		/// Weighted pick. A random point in [0, total weight) is walked through the list,
		/// subtracting each weight. For example, with weights 1 and 3 and rand 2.5, the first check
		/// fails, 1.5 remains, and the second effect is returned. An empty list returns null.
		/// </summary>
		public MagicPowderEffect GetRandomMagicPowderEffect()
		{
			float weightSum = MagicPowderEffectList.Sum(x => x.Weight);
			float rand = SecureRandom.value * weightSum;
			foreach(MagicPowderEffect magicPowderEffect in MagicPowderEffectList)
			{
				if (rand <= magicPowderEffect.Weight)
				{
					return magicPowderEffect;
				}
				rand -= magicPowderEffect.Weight;
			}
			return null;
		}
		
		[Preload]
		public List<Reward> RewardList
		{
			get
			{
				if (_RewardList == null)
				{
					_RewardList = RewardDao.GetAll().ToList();
				}
				return _RewardList;
			}
		}
		public List<Reward> GetRewardList(int rewardGroup)
		{
			return RewardList.Where(x => x.RewardGroup == rewardGroup).ToList();
		}
		/// <summary>
		/// Grants every reward in the group by RewardType. Types not listed are ignored.
		/// </summary>
		public void EarnRewardGroup(int rewardGroup, bool addToRefund = false)
		{
			foreach(Reward reward in  GetRewardList(rewardGroup))
			{
				switch (reward.RewardType)
				{
				case "Coin":
					EarnCurrency("Coin", reward.RewardAmount);
					break;
				case "Gem":
					EarnCurrency("Gem", reward.RewardAmount);
					break;
				case "Cash":
					EarnCurrency("Cash", reward.RewardAmount);
					break;
				case "MagicPowder":
					EarnCurrency("MagicPowder", reward.RewardAmount);
					break;
				case "Ingredient":
					EarnIngredient(reward.RewardReferenceId, reward.RewardAmount);
					break;
				case "Customization":
					// When addToRefund is set and the customization is already unlocked with a
					// currency price, a refund is recorded before it is unlocked again and
					// applied.
					UserCustomization userCustomization = GetUserCustomization(reward.RewardReferenceId);
					if (addToRefund && userCustomization.IsUnlocked && userCustomization.Customization.UnlockCurrencyAmount > 0)
					{
						AddToUserRefund("Customization", userCustomization.CustomizationId);
					}
					UnlockUserCustomization(userCustomization, true);
					AssignUserCustomization(userCustomization);
					break;
				case "Tool":
					// The same refund rule holds for tools, but without a price condition.
					UserTool userTool = GetUserTool(reward.RewardReferenceId);
					if (addToRefund && userTool.IsUnlocked)
					{
						AddToUserRefund("Tool", userTool.ToolId);
					}
					UnlockUserTool(userTool, true);
					break;
				case "Buff":
					UserBuff userBuff = GetUserBuff(reward.RewardReferenceId);
					// Buff rewards extend the remaining time instead of replacing it.
					userBuff.RemainTime += reward.RewardDuration;
					UserBuffDao.Save(userBuff);
					break;
				}
			}
		}

		[Preload]
		public List<Ingredient> IngredientList
		{
			get
			{
				if (_IngredientList == null)
				{
					_IngredientList = IngredientDao.GetAll().ToList();
				}
				return _IngredientList;
			}
		}
		public Ingredient GetIngredient(int ingredientId)
		{
			return IngredientList.FirstOrDefault(x => x.IngredientId == ingredientId);
		}
		/// <summary>
		/// Returns the first ingredient with this type and rarity; the cook refund uses rarity 1.
		/// </summary>
		public Ingredient GetIngredient(string ingredientType, int rarity)
		{
			return IngredientList.FirstOrDefault(x => x.IngredientType == ingredientType && x.Rarity == rarity);
		}
		/// <summary>
		/// Each inventory row is linked to its Ingredient once, on first load. The type and rarity
		/// lookup below depends on that link.
		/// </summary>
		[Preload]
		public List<UserIngredient> UserIngredientList
		{
			get
			{
				if (_UserIngredientList == null)
				{
					_UserIngredientList = UserIngredientDao.GetAll().ToList();
					foreach (UserIngredient userIngredient in _UserIngredientList)
					{
						userIngredient.Ingredient = GetIngredient(userIngredient.IngredientId);
					}
				}
				return _UserIngredientList;
			}
		}
		public UserIngredient GetUserIngredient(int ingredientId)
		{
			return UserIngredientList.FirstOrDefault(x => x.IngredientId == ingredientId);
		}
		public UserIngredient GetUserIngredient(string ingredientType, int rarity)
		{
			return UserIngredientList.FirstOrDefault(x => x.Ingredient.IngredientType == ingredientType && x.Ingredient.Rarity == rarity);
		}
		public bool CanEarnIngredient()
		{
			// Room remains while total held quantity is below the inventory level's Count.
			// EarnIngredient does not consult this.
			return GetTotalIngredientQuantity() < UserData.CurrentInventoryLevel.Count;
		}
		/// <summary>
		/// An id with no inventory row only logs a warning; no row is created.
		/// </summary>
		public void EarnIngredient(int ingredientId, int quantity = 1)
		{
			UserIngredient userIngredient = GetUserIngredient(ingredientId);
			if (userIngredient != null)
			{
				userIngredient.Quantity += quantity;
				UserIngredientDao.Save(userIngredient);
			}
			else
			{
				Debug.LogWarning("ingredient not found, id: " + ingredientId);
			}
		}
		
		/// <summary>
		/// Expects an id that has an inventory row, because the quantity is read straight from the
		/// lookup.
		/// </summary>
		public bool CanSpendIngredient(int ingredientId, int quantity)
		{
			return GetUserIngredient(ingredientId).Quantity >= quantity;
		}
	}
}
