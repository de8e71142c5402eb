/*
 * Keeps the in-memory game state for diner and inventory levels, general config values, rush gem
 * pricing, tags, recipes, tools and tool spots, plus several in-memory debug toggles. Each table
 * is read from its DAO on first access and cached in a backing field. Later lookups and the Init
 * methods work against those same cached collections. User rows (UserTag, UserRecipe, UserTool,
 * UserToolSpot) get their config object attached when loaded or created, and the recipe and tool
 * methods rely on those links. Init methods add missing rows to the database and to the cache
 * together, so both stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using QUARENEX.Models;
using QUARENEX.Business;
using UnityEngine;

namespace QUARENEX.Services
{
    public partial class UserService
    {

        #region Diner Level

        [Preload]
        public Dictionary<int, DinerLevel> DinerLevelDict
        {
            get
            {
                if (_DinerLevelDict == null)
                {
                    // Loaded once and cached. ToDictionary throws if two rows share a Level, so
                    // levels in the table must be unique.
                    _DinerLevelDict = DinerLevelDao.GetAll().ToDictionary(x => x.Level);
                }
                return _DinerLevelDict;
            }
        }

        public DinerLevel GetDinerLevel(int level)
        {
            if (DinerLevelDict.ContainsKey(level))
            {
                return DinerLevelDict[level];
            }
            // Unknown levels give null rather than throwing, and callers such as UpgradeInventory
            // rely on this to represent "no next level".
            return null;
        }

        public void CollectDinerLevelReward()
        {
            // Grants the reward group of the level the user is on now, so it must run before
            // anything advances CurrentDinerLevel.
            EarnRewardGroup(UserData.CurrentDinerLevel.RewardGroup, false);
            UserData.ShowDinerLevelUp = false;
            // The cleared level-up flag is saved with the rest of UserData so the reward is not
            // offered again.
            UserDataDao.Save(UserData);
            ResetShopGachaEnergy(GetUserShopGacha(1));
        }

        #endregion

        #region Inventory Level

        [Preload]
        public Dictionary<int, InventoryLevel> InventoryLevelDict
        {
            get
            {
                if (_InventoryLevelDict == null)
                {
                    _InventoryLevelDict = InventoryLevelDao.GetAll().ToDictionary(x => x.Level);
                }
                return _InventoryLevelDict;
            }
        }

        public InventoryLevel GetInventoryLevel(int level)
        {
            if (InventoryLevelDict.ContainsKey(level))
            {
                return InventoryLevelDict[level];
            }
            return null;
        }

        public void UpgradeInventory()
        {
            // The cost is taken from NextInventoryLevel before the level check, so it is read from
            // the level being bought.
            SpendCurrency(UserData.NextInventoryLevel.UpgradeCurrencyType, UserData.NextInventoryLevel.UpgradeCurrencyAmount);
            // The cap is an InventoryLevel equal to the number of configured levels, which assumes
            // levels are numbered 1 to Count with no gaps.
            if (UserData.InventoryLevel != InventoryLevelDict.Count)
            {
                // Current and next are set from the old InventoryLevel before it is incremented.
                // For example, from level 3, Current becomes level 4, Next becomes level 5, and
                // then InventoryLevel becomes 4.
                UserData.CurrentInventoryLevel = GetInventoryLevel(UserData.InventoryLevel + 1);
                // At the last configured level this lookup returns null, which leaves
                // NextInventoryLevel empty.
                UserData.NextInventoryLevel = GetInventoryLevel(UserData.InventoryLevel + 2);
                UserData.InventoryLevel++;
                UserDataDao.Save(UserData);
            }
        }

        #endregion

        #region General Config

        [Preload]
        protected Dictionary<string, GeneralConfig> GeneralConfigDict
        {
            get
            {
                if (_GeneralConfigDict == null)
                {
                    _GeneralConfigDict = GeneralConfigDao.GetAll().ToDictionary(x => x.Key);
                }
                return _GeneralConfigDict;
            }
        }

        /// <summary>
        /// A missing key does not throw. It logs and returns 0, so any product that uses the value
        /// also becomes 0.
        /// </summary>
        public float GetGeneralConfig(string key)
        {
            if (GeneralConfigDict.ContainsKey(key))
            {
                return GeneralConfigDict[key].Value;
            }
            Debug.Log("general config " + key + " not found!");
            return 0;
        }

        #endregion

        #region tool and rush gem

        [Preload]
        public List<RushGemConfig> RushGemConfigList
        {
            get
            {
                if (_RushGemConfigList == null)
                {
                    // Tiers are used in the order the DAO returns them. GetRushGem depends on that
                    // order.
                    _RushGemConfigList = RushGemConfigDao.GetAll().ToList();
                }
                return _RushGemConfigList;
            }
        }

        /// <summary>
        /// Prices the remaining time tier by tier. Each full tier costs RemainTime / SecondPerGem
        /// gems, and the tier where the time runs out rounds up. With tiers (60s, 10s per gem) then
        /// (300s, 30s per gem), 100s gives 6 gems for the first tier, then the remaining 40s gives
        /// 1 + 1 for the remainder, 8 in all.
        /// </summary>
        public int GetRushGem(int remainTime)
        {
            var leftTime = remainTime;
            var gem = 0;
            foreach (var rushGemConfig in RushGemConfigList)
            {
                // A remaining time of 0 lands here on the first tier and costs 0 gems.
                if (leftTime <= rushGemConfig.RemainTime)
                {
                    // This is a ceiling division: any partial SecondPerGem block costs a whole
                    // gem.
                    gem += leftTime / rushGemConfig.SecondPerGem + (leftTime % rushGemConfig.SecondPerGem > 0 ? 1 : 0);
                    break;
                }
                // A tier that is fully consumed uses plain integer division, so its own remainder
                // is not rounded up.
                gem += rushGemConfig.RemainTime / rushGemConfig.SecondPerGem;
                leftTime -= rushGemConfig.RemainTime;
            }
            // If the time exceeds the sum of all tiers, the loop ends without the break, and the
            // time beyond the last tier adds no gems.
            return gem;
        }

        #endregion


        #region Cheat buy IAP

        public bool CheatBuyIAP
        {
            get
            {
                return _CheatBuyIAP;
            }
        }

        public void ToggleCheatBuyIAP()
        {
            // This flag and the other toggles below only flip a field in memory. Nothing here
            // saves them.
            _CheatBuyIAP = !_CheatBuyIAP;
        }

        #endregion

        #region Cheat skip video

        public bool CheatSkipVideo
        {
            get
            {
                return _CheatSkipVideo;
            }
        }

        public void ToggleCheatSkipVideo()
        {
            _CheatSkipVideo = !_CheatSkipVideo;
        }

        #endregion

        #region Cheat Force Shiny

        public bool CheatForceShiny
        {
            get
            {
                return _CheatForceShiny;
            }
        }

        public void ToggleCheatForceShiny()
        {
            _CheatForceShiny = !_CheatForceShiny;
        }

        #endregion

        #region Cheat ShowHint

        public bool CheatShowHint
        {
            get
            {
                return _CheatShowHint;
            }
        }

        public void ToggleCheatShowHint()
        {
            _CheatShowHint = !_CheatShowHint;
        }

        #endregion

        #region Cheat Event

        protected List<TriggerEvent> triggerEventList
        {
            get
            {
                if (_triggerEventList == null)
                {
                    // Takes a snapshot of TriggerEventDict values on first use. Cycling follows
                    // this list's order.
                    _triggerEventList = TriggerEventDict.Values.ToList();
                }
                return _triggerEventList;
            }
        }

        public int CheatTriggerEventId
        {
            get
            {
                return _CheatTriggerEventId;
            }
        }

        /// <summary>
        /// Advances the selected event to the next one in triggerEventList. After the last entry it
        /// wraps to id 1 rather than to the first entry.
        /// </summary>
        public void ToggleCheatTriggerEventId()
        {
            var triggerEvent = GetTriggerEvent(_CheatTriggerEventId);
            // If the current event is not in the list, IndexOf gives -1 and the next pick is the
            // entry at index 0.
            var index = triggerEventList.IndexOf(triggerEvent);
            if (index == triggerEventList.Count - 1)
            {
                _CheatTriggerEventId = 1;
            }
            else
            {
                _CheatTriggerEventId = triggerEventList[index + 1].TriggerEventId;
            }
        }

        public bool CheatEventSeatCooldown
        {
            get
            {
                return _CheatEventSeatCooldown;
            }
        }

        public void ToggleCheatEventSeatCooldown()
        {
            _CheatEventSeatCooldown = !_CheatEventSeatCooldown;
            // Only the switch-on path changes data. Switching off does not restore the cooldowns
            // that were shortened.
            if (_CheatEventSeatCooldown)
            {
                foreach (var userEventSeat in UserEventSeatList)
                {
                    // Caps every seat with a "Cooldown" action at 3 remaining. Seats already at 3
                    // or less are left alone and not saved.
                    if (userEventSeat.ActionType == "Cooldown" && userEventSeat.RemainTime > 3)
                    {
                        userEventSeat.RemainTime = 3;
                        UserEventSeatDao.Save(userEventSeat);
                    }
                }
            }
        }

        #endregion

        #region Tag

        [Preload]
        public Dictionary<int, Tag> TagDict
        {
            get
            {
                if (_TagDict == null)
                {
                    _TagDict = TagDao.GetAll().ToDictionary(x => x.TagId);
                }
                return _TagDict;
            }
        }

        public Tag GetTag(int tagId)
        {
            if (TagDict.ContainsKey(tagId))
            {
                return TagDict[tagId];
            }
            return null;
        }

        /// <summary>
        /// Always yields exactly three entries for a known group, and any of them can be null if
        /// its tag id is not in TagDict. An unknown group yields an empty list.
        /// </summary>
        public List<Tag> GetTagList(int tagGroup)
        {
            var tagList = new List<Tag>();
            var tagGroupConfig = GetTagGroupConfig(tagGroup);
            if (tagGroupConfig != null)
            {
                tagList.Add(GetTag(tagGroupConfig.TagId1));
                tagList.Add(GetTag(tagGroupConfig.TagId2));
                tagList.Add(GetTag(tagGroupConfig.TagId3));
            }
            return tagList;
        }

        #endregion

        #region User Tag

        [Preload]
        public Dictionary<int, UserTag> UserTagDict
        {
            get
            {
                if (_UserTagDict == null)
                {
                    // Each UserTag is linked to its Tag config here. If a tag id is no longer in
                    // TagDict, the link is null.
                    _UserTagDict = UserTagDao.GetAll().ToDictionary(x => x.TagId);
                    foreach (var userTag in _UserTagDict.Values)
                    {
                        userTag.Tag = GetTag(userTag.TagId);
                    }
                }
                return _UserTagDict;
            }
        }

        public UserTag GetUserTag(int tagId)
        {
            if (UserTagDict.ContainsKey(tagId))
            {
                return UserTagDict[tagId];
            }
            return null;
        }

        /// <summary>
        /// Adds a zero-count UserTag for every tag that has none yet, so later GetUserTag calls for
        /// configured tags find a row.
        /// </summary>
        public void InitUserTag()
        {
            foreach (var tag in TagDict.Values)
            {
                var userTag = GetUserTag(tag.TagId);
                if (userTag == null)
                {
                    userTag = new UserTag()
                    {
                        TagId = tag.TagId,
                        MatchCount = 0
                    };
                    // The row is created in the database and also added to the cached dictionary.
                    // Without the Add, the new row would stay invisible until the cache is
                    // reloaded.
                    UserTagDao.Create(userTag);
                    UserTagDict.Add(userTag.TagId, userTag);
                    userTag.Tag = tag;
                }
            }
        }

        /// <summary>
        /// The tag must already exist, for example after InitUserTag. The count is saved on every
        /// match.
        /// </summary>
        public void UpdateMatchTagCount(int tagId)
        {
            var userTag = GetUserTag(tagId);
            userTag.MatchCount++;
            UserTagDao.Save(userTag);
        }

        #endregion

        #region TagGroup Config

        [Preload]
        public Dictionary<int, TagGroupConfig> TagGroupConfigDict
        {
            get
            {
                if (_TagGroupConfigDict == null)
                {
                    _TagGroupConfigDict = TagGroupConfigDao.GetAll().ToDictionary(x => x.TagGroup);
                }
                return _TagGroupConfigDict;
            }
        }

        private TagGroupConfig GetTagGroupConfig(int tagGroup)
        {
            if (TagGroupConfigDict.ContainsKey(tagGroup))
            {
                return TagGroupConfigDict[tagGroup];
            }
            return null;
        }

        #endregion

        #region Recipe Rating

        [Preload]
        public List<RecipeRating> RecipeRatingList
        {
            get
            {
                if (_RecipeRatingList == null)
                {
                    // Sorted by RequireFV from high to low. GetRecipeRating matches on Rating, so
                    // this order only decides which row wins when two rows share a Rating.
                    _RecipeRatingList = RecipeRatingDao.GetAll().OrderByDescending(x => x.RequireFV).ToList();
                }
                return _RecipeRatingList;
            }
        }

        /// <summary>
        /// A Rating with no row gives null. EarnFV reads a null next rating as "full rating".
        /// </summary>
        public RecipeRating GetRecipeRating(int rating)
        {
            return RecipeRatingList.FirstOrDefault(x => x.Rating == rating);
        }

        #endregion

        #region Ingredient Group Config

        [Preload]
        public List<IngredientGroupConfig> IngredientGroupConfigList
        {
            get
            {
                if (_IngredientGroupConfigList == null)
                {
                    _IngredientGroupConfigList = IngredientGroupConfigDao.GetAll().ToList();
                }
                return _IngredientGroupConfigList;
            }
        }

        public List<IngredientGroupConfig> GetIngredientGroupConfigList(int ingredientGroup)
        {
            // Filters on each call. UserRecipe setup expects exactly two rows per group, one for
            // each ingredient type.
            return IngredientGroupConfigList.Where(x => x.IngredientGroup == ingredientGroup).ToList();
        }

        /// <summary>
        /// Finds a group that holds both ingredient types. The first matching config for
        /// ingredient1, in list order, wins. The result is 0 when both types are the same or when
        /// no group contains both.
        /// </summary>
        public int GetIngredientGroup(Ingredient ingredient1, Ingredient ingredient2)
        {
            if (ingredient1.IngredientType != ingredient2.IngredientType)
            {
                foreach (var config1 in IngredientGroupConfigList)
                {
                    if (config1.IngredientType == ingredient1.IngredientType)
                    {
                        foreach (var config2 in IngredientGroupConfigList)
                        {
                            if (config1.IngredientGroup == config2.IngredientGroup && config2.IngredientType == ingredient2.IngredientType)
                            {
                                return config1.IngredientGroup;
                            }
                        }
                    }
                }
            }
            return 0;
        }

        #endregion

        #region Recipe

        [Preload]
        public Dictionary<int, Recipe> RecipeDict
        {
            get
            {
                if (_RecipeDict == null)
                {
                    _RecipeDict = RecipeDao.GetAll().ToDictionary(x => x.RecipeId);
                }
                return _RecipeDict;
            }
        }

        public Recipe GetRecipe(int recipeId)
        {
            if (RecipeDict.ContainsKey(recipeId))
            {
                return RecipeDict[recipeId];
            }
            return null;
        }

        /// <summary>
        /// Only the first two entries of tagList are checked, and each must appear among the
        /// recipe's tags. An empty list matches every recipe. Extra entries are ignored.
        /// </summary>
        public bool MatchTagList(Recipe recipe, List<Tag> tagList)
        {
            // Needs the recipe's UserRecipe to be loaded, which means the recipe id must survive
            // the cleanup in UserRecipeDict.
            var tags = GetUserRecipe(recipe.RecipeId).TagList;
            var match = true;
            if (tagList.Count > 0 && !tags.Any(x => x.TagId == tagList[0].TagId))
            {
                match = false;
            }
            if (tagList.Count > 1 && !tags.Any(x => x.TagId == tagList[1].TagId))
            {
                match = false;
            }
            return match;
        }

        #endregion

        #region User Recipe

        [Preload]
        public Dictionary<int, UserRecipe> UserRecipeDict
        {
            get
            {
                if (_UserRecipeDict == null)
                {
                    // Building this cache also reads RecipeDict, IngredientGroupConfigList,
                    // TagDict and RecipeRatingList through their own lazy getters.
                    _UserRecipeDict = UserRecipeDao.GetAll().ToDictionary(x => x.RecipeId);
                    var removeList = new List<UserRecipe>();
                    foreach (var userRecipe in _UserRecipeDict.Values)
                    {
                        userRecipe.Recipe = GetRecipe(userRecipe.RecipeId);
                        if (userRecipe.Recipe != null)
                        {
                            var ingredientGroupConfigList = GetIngredientGroupConfigList(userRecipe.Recipe.IngredientGroup);
                            // Ingredient1 and Ingredient2 are filled only when the recipe's group
                            // has exactly two config rows. Otherwise they keep their loaded
                            // values.
                            if (ingredientGroupConfigList != null && ingredientGroupConfigList.Count == 2)
                            {
                                userRecipe.Ingredient1 = GetIngredient(ingredientGroupConfigList[0].IngredientType, 1);
                                userRecipe.Ingredient2 = GetIngredient(ingredientGroupConfigList[1].IngredientType, 1);
                            }
                            userRecipe.TagList = GetTagList(userRecipe.Recipe.TagGroup);
                            UpdateRecipeRating(userRecipe);
                        }
                        else
                        {
                            // User rows whose recipe is no longer configured are collected here
                            // and dropped after the loop. Removing inside the foreach would throw,
                            // because the dictionary would change during enumeration.
                            removeList.Add(userRecipe);
                        }
                    }
                    // Logged on every first load, including when the count is 0.
                    Debug.LogWarning("!!!!!!! recipe remove count: " + removeList.Count);
                    if (removeList.Count > 0)
                    {
                        foreach (var userRecipe in removeList)
                        {
                            // Removed only from the cache. The database rows stay.
                            _UserRecipeDict.Remove(userRecipe.RecipeId);
                        }
                    }
                }
                return _UserRecipeDict;
            }
        }

        public UserRecipe GetUserRecipe(int recipeId)
        {
            if (UserRecipeDict.ContainsKey(recipeId))
            {
                return UserRecipeDict[recipeId];
            }
            return null;
        }

        /// <summary>
        /// Creates a fresh, locked, new-flagged UserRecipe for every configured recipe that lacks
        /// one. It then wires up the recipe links the same way the loader does, so new rows are
        /// usable straight away.
        /// </summary>
        public void InitUserRecipe()
        {
            foreach (var recipe in RecipeDict.Values)
            {
                var userRecipe = GetUserRecipe(recipe.RecipeId);
                if (userRecipe == null)
                {
                    userRecipe = new UserRecipe()
                    {
                        RecipeId = recipe.RecipeId,
                        FV = 0,
                        Rating = 0,
                        GachaCount = 0,
                        RecipePoolGachaCount = 0,
                        ShowHint = false,
                        IsUnlocked = false,
                        IsNew = true,
                        GemStep = 0,
                    };
                    UserRecipeDao.Create(userRecipe);
                    // The row is added to the cache before its links are set. Because it is the
                    // same object, the cached entry receives them too.
                    UserRecipeDict.Add(userRecipe.RecipeId, userRecipe);
                    userRecipe.Recipe = recipe;
                    var ingredientGroupConfigList = GetIngredientGroupConfigList(userRecipe.Recipe.IngredientGroup);
                    if (ingredientGroupConfigList != null && ingredientGroupConfigList.Count == 2)
                    {
                        userRecipe.Ingredient1 = GetIngredient(ingredientGroupConfigList[0].IngredientType, 1);
                        userRecipe.Ingredient2 = GetIngredient(ingredientGroupConfigList[1].IngredientType, 1);
                    }
                    userRecipe.TagList = GetTagList(userRecipe.Recipe.TagGroup);
                    UpdateRecipeRating(userRecipe);
                }
            }
        }

        /// <summary>
        /// Rating 0 maps to the row with Rating 0, if one exists. The next rating becomes null past
        /// the top row.
        /// </summary>
        public void UpdateRecipeRating(UserRecipe userRecipe)
        {
            userRecipe.CurrentRecipeRating = GetRecipeRating(userRecipe.Rating);
            userRecipe.NextRecipeRating = GetRecipeRating(userRecipe.Rating + 1);
        }

        /// <summary>
        /// return if rating up
        /// </summary>
        public bool EarnFV(UserRecipe userRecipe, int fv)
        {
            // At full rating, FV is not added at all, so the total freezes at its last value.
            if (userRecipe.NextRecipeRating == null)
            {
                //full rating
                return false;
            }
            // FV is a running total that is never reset, and RequireFV is compared against that
            // total. From 90 with 100 required, earning 20 gives 110 and one rating up.
            userRecipe.FV += fv;
            if (userRecipe.FV >= userRecipe.NextRecipeRating.RequireFV)
            {
                //level up
                userRecipe.Rating++;
                UserRecipeDao.Save(userRecipe);
                // Refreshes Current and Next, so the following EarnFV compares against the new
                // next threshold.
                UpdateRecipeRating(userRecipe);
                return true;
            }
            UserRecipeDao.Save(userRecipe);
            return false;
        }

        /// <summary>
        /// Every RequireGemStep steps award one gem. The counter resets to 0 instead of carrying
        /// over, so with 5 required, 4 + 3 gives one gem and a GemStep of 0.
        /// </summary>
        public void EarnGemStep(UserRecipe userRecipe, int amount)
        {
            userRecipe.GemStep += amount;
            if (userRecipe.GemStep >= userRecipe.Recipe.RequireGemStep)
            {
                userRecipe.GemStep = 0;
                EarnGem(1);
            }
            UserRecipeDao.Save(userRecipe);
        }

        /// <summary>
        /// Saves only when the flag actually changes, which avoids needless writes.
        /// </summary>
        public void ReadUserRecipe(UserRecipe userRecipe)
        {
            if (userRecipe.IsNew)
            {
                userRecipe.IsNew = false;
                UserRecipeDao.Save(userRecipe);
            }
        }

        public void ShowHintUserRecipe(UserRecipe userRecipe)
        {
            if (!userRecipe.ShowHint)
            {
                userRecipe.ShowHint = true;
                UserRecipeDao.Save(userRecipe);
            }
        }

        /// <summary>
        /// Locked recipes earn 0, and so does the environment bonus. The recipe must exist in
        /// UserRecipeDict.
        /// </summary>
        public int GetRecipeServeCoin(int recipeId, bool shiny)
        {
            var userRecipe = GetUserRecipe(recipeId);
            if (!userRecipe.IsUnlocked)
            {
                return 0;
            }
            int serveCoin = 0;
            if (shiny)
            {
                // The value is truncated after all multipliers. With ServeCoin 10, a rating
                // multiplier of 1.5 and a shiny multiplier of 2, it gives 30. A missing
                // "ShinyCoinMultiplier" config gives 0 before the bonus.
                serveCoin = (int)(userRecipe.Recipe.ServeCoin * userRecipe.CurrentRecipeRating.ServeCoinMultiplier * GetGeneralConfig("ShinyCoinMultiplier"));
            }
            else
            {
                // For example, 10 × 1.25 = 12.5 truncates to 12.
                serveCoin = (int)(userRecipe.Recipe.ServeCoin * userRecipe.CurrentRecipeRating.ServeCoinMultiplier);
            }
            serveCoin += GetEnvironmentBonus(userRecipe);
            return serveCoin;
        }

        public void ServeUserRecipe(UserRecipe userRecipe, bool shiny)
        {
            EarnCoin(GetRecipeServeCoin(userRecipe.RecipeId, shiny));
        }

        /// <summary>
        /// Adds flat customization bonuses: a general one, one per recipe tag, and one for the
        /// recipe's event when EventId is above 0. Each is truncated to int separately before it is
        /// summed.
        /// </summary>
        public int GetEnvironmentBonus(UserRecipe userRecipe)
        {
            var serveCoin = 0;
            serveCoin += (int)GetCustomizationBonus("ServeCoin", 0);
            foreach (var tag in userRecipe.TagList)
            {
                // The tag list comes from GetTagList and can hold null entries. This loop reads
                // TagId from each entry.
                serveCoin += (int)GetCustomizationBonus("TagServeCoin", tag.TagId);
            }
            if (userRecipe.Recipe.EventId > 0)
            {
                serveCoin += (int)GetCustomizationBonus("EventServeCoin", userRecipe.Recipe.EventId);
            }
            return serveCoin;
        }

        #endregion

        #region tool config

        [Preload]
        public List<ToolConfig> ToolConfigList
        {
            get
            {
                if (_ToolConfigList == null)
                {
                    _ToolConfigList = ToolConfigDao.GetAll().ToList();
                }
                return _ToolConfigList;
            }
        }

        public int GetDishCount(Tool tool, int ingredientRarity)
        {
            // Uses the first config row matching the tool type and ingredient rarity as the base
            // dish count.
            var dishCount = ToolConfigList.FirstOrDefault(x => x.ToolType == tool.ToolType && x.IngredientRarity == ingredientRarity).DishCount;
            // Only the "BonusDishCount" skill changes the count, and its amount is truncated
            // before it is added.
            if (tool.ToolSkillType == "BonusDishCount")
            {
                dishCount += (int)tool.ToolSkillAmount;
            }
            return dishCount;
        }

        #endregion

        #region Tool

        [Preload]
        public Dictionary<int, Tool> ToolDict
        {
            get
            {
                if (_ToolDict == null)
                {
                    _ToolDict = ToolDao.GetAll().ToDictionary(x => x.ToolId);
                }
                return _ToolDict;
            }
        }

        public Tool GetTool(int toolId)
        {
            if (ToolDict.ContainsKey(toolId))
            {
                return ToolDict[toolId];
            }
            return null;
        }

        /// <summary>
        /// A rarity of 0 means any rarity: the first tool of that type in ToolDict is returned.
        /// </summary>
        public Tool GetTool(string toolType, int rarity = 0)
        {
            if (rarity == 0)
            {
                return ToolDict.Values.FirstOrDefault(x => x.ToolType == toolType);
            }
            return ToolDict.Values.FirstOrDefault(x => x.ToolType == toolType && x.Rarity == rarity);
        }

        #endregion

        #region User Tool

        [Preload]
        public Dictionary<int, UserTool> UserToolDict
        {
            get
            {
                if (_UserToolDict == null)
                {
                    _UserToolDict = UserToolDao.GetAll().ToDictionary(x => x.ToolId);
                    foreach (var userTool in _UserToolDict.Values)
                    {
                        // Each UserTool is linked to its Tool config. Later filters such as
                        // HasNewTool read x.Tool.
                        userTool.Tool = GetTool(userTool.ToolId);
                    }
                }
                return _UserToolDict;
            }
        }

        public UserTool GetUserTool(int toolId)
        {
            if (UserToolDict.ContainsKey(toolId))
            {
                return UserToolDict[toolId];
            }
            return null;
        }

        public void InitUserTool()
        {
            foreach (var tool in ToolDict.Values)
            {
                var userTool = GetUserTool(tool.ToolId);
                if (userTool == null)
                {
                    // A tool with UnlockDinerLevel 1 and no UnlockType counts as a starter tool.
                    // It starts unlocked and not new. Every other tool starts locked and flagged
                    // new.
                    userTool = new UserTool()
                    {
                        ToolId = tool.ToolId,
                        Level = 1,
                        IsUnlocked = tool.UnlockDinerLevel == 1 && string.IsNullOrEmpty(tool.UnlockType),
                        IsNew = !(tool.UnlockDinerLevel == 1 && string.IsNullOrEmpty(tool.UnlockType)),
                    };
                    UserToolDao.Create(userTool);
                    userTool.Tool = tool;
                    UserToolDict.Add(userTool.ToolId, userTool);
                }
            }
        }

        /// <summary>
        /// Charges the unlock cost only for Coin, Gem or Cash unlock types, and only when
        /// freeUnlock is false. Any other type unlocks for free.
        /// </summary>
        public void UnlockUserTool(UserTool userTool, bool freeUnlock = false)
        {
            if (!freeUnlock)
            {
                switch (userTool.Tool.UnlockType)
                {
                    case "Coin":
                    case "Gem":
                    case "Cash":
                        SpendCurrency(userTool.Tool.UnlockType, userTool.Tool.UnlockRequireAmount);
                        break;
                    default:
                        break;
                }
            }
            userTool.IsUnlocked = true;
            UserToolDao.Save(userTool);
            // Expects a spot for this tool type to exist, which InitUserToolSpot creates.
            var userToolSpot = GetUserToolSpot(userTool.Tool.ToolType);
            // The newly unlocked tool is equipped only if the spot is empty. It is then also
            // marked as seen, so it does not raise a new-tool badge.
            if (userToolSpot.Tool == null)
            {
                userTool.IsNew = false;
                UserToolDao.Save(userTool);
                userToolSpot.ToolId = userTool.ToolId;
                userToolSpot.Tool = userTool.Tool;
                UserToolSpotDao.Save(userToolSpot);
            }
        }

        public bool HasNewTool(string toolType = null)
        {
            if (toolType == null)
            {
                // Tools above the user's diner level are not counted, even when they are flagged
                // new.
                return UserToolDict.Values.Any(x => x.IsNew && x.Tool.UnlockDinerLevel <= UserData.DinerLevel);
            }
            return UserToolDict.Values.Where(x => x.Tool.ToolType == toolType).Any(x => x.IsNew && x.Tool.UnlockDinerLevel <= UserData.DinerLevel);
        }

        /// <summary>
        /// Unlike HasNewTool, this ignores diner level and counts only unlocked tools.
        /// </summary>
        public bool HasNewUnlockedTool(string toolType)
        {
            return UserToolDict.Values.Any(x => x.Tool.ToolType == toolType && x.IsUnlocked && x.IsNew);
        }

        public void ReadUserTool(UserTool userTool)
        {
            // Uses the same diner-level guard as HasNewTool. A tool that is not reachable yet
            // stays new.
            if (userTool.IsNew && userTool.Tool.UnlockDinerLevel <= UserData.DinerLevel)
            {
                userTool.IsNew = false;
                UserToolDao.Save(userTool);
            }
        }

        /// <summary>
        /// True when at least one unlocked tool of the type is not referenced by any
        /// UserCookSpotList entry.
        /// </summary>
        public bool HasAvailableTool(string toolType)
        {
            foreach (var userTool in UserToolDict.Values.Where(x => x.Tool.ToolType == toolType && x.IsUnlocked))
            {
                // Copied into a local so the lambda below captures this iteration's id.
                var toolId = userTool.ToolId;
                if (!UserCookSpotList.Any(x => x.ToolId == toolId))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region User ToolSpot

        [Preload]
        public List<UserToolSpot> UserToolSpotList
        {
            get
            {
                if (_UserToolSpotList == null)
                {
                    _UserToolSpotList = UserToolSpotDao.GetAll().ToList();
                    foreach (var userToolSpot in _UserToolSpotList)
                    {
                        // A ToolId that matches no tool, such as 0 for an empty spot, leaves Tool
                        // null. UnlockUserTool tests that null.
                        userToolSpot.Tool = GetTool(userToolSpot.ToolId);
                    }
                }
                return _UserToolSpotList;
            }
        }

        public UserToolSpot GetUserToolSpot(string toolType)
        {
            return UserToolSpotList.FirstOrDefault(x => x.ToolType == toolType);
        }

        /// <summary>
        /// Creates one spot per distinct tool type. The spot holds the first tool of that type
        /// found in ToolDict, but only if that tool is a starter tool (UnlockDinerLevel 1, no
        /// UnlockType). Otherwise the spot starts empty.
        /// </summary>
        public void InitUserToolSpot()
        {
            foreach (var toolType in ToolDict.Values.Select(x => x.ToolType).Distinct())
            {
                var tool = ToolDict.Values.First(x => x.ToolType == toolType);
                var userToolSpot = GetUserToolSpot(toolType);
                if (userToolSpot == null)
                {
                    userToolSpot = new UserToolSpot()
                    {
                        ToolType = toolType,
                        ToolId = tool.UnlockDinerLevel == 1 && string.IsNullOrEmpty(tool.UnlockType) ? tool.ToolId : 0,
                    };
                    UserToolSpotDao.Create(userToolSpot);
                    UserToolSpotList.Add(userToolSpot);
                    // The Tool link is set after the spot is added to the list. The cached entry
                    // is the same object, so it gets the link.
                    userToolSpot.Tool = tool.UnlockDinerLevel == 1 && string.IsNullOrEmpty(tool.UnlockType) ? tool : null;
                }
            }
        }

        /// <summary>
        /// Returns the spots that can cook the two ingredients, ordered by the unlock diner level
        /// of the first tool of each spot's type.
        /// </summary>
        public List<UserToolSpot> GetUserToolSpotList(Ingredient ingredient1, Ingredient ingredient2)
        {
            // When no group is found, this is 0, so only recipes with IngredientGroup 0 can match
            // below.
            var ingredientGroup = GetIngredientGroup(ingredient1, ingredient2);
            var userToolSpotList = new List<UserToolSpot>();
            foreach (var userToolSpot in UserToolSpotList.OrderBy(x => GetTool(x.ToolType, 0).UnlockDinerLevel))
            {
                // A spot qualifies when some non-event recipe uses its tool type and this
                // ingredient group, and is unlocked at the user's current diner level.
                if (RecipeDict.Values.Any(x => x.ToolType == userToolSpot.ToolType && x.IngredientGroup == ingredientGroup && x.UnlockDinerLevel <= UserData.DinerLevel && x.EventId == 0))
                {
                    userToolSpotList.Add(userToolSpot);
                }
            }
            return userToolSpotList;
        }

        #endregion

    }
}
