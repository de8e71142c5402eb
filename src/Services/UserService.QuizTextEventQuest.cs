/*
 * Extends the user service with four areas that share its cached tables and user data: building
 * food-quiz questions from the player's unlocked recipes, choosing and storing the display
 * language, looking up localized strings in several text tables, and running the event-seat
 * challenge cycle. Each text table is read from its data access object on first access and then
 * cached, and each text getter maps CurrentLanguage to one column. For events,
 * UpdateEventChallengeRecipeList rolls each challenge slot and CheckAssignEventChallengeRecipe
 * fills slots as dishes are cooked. Completing or skipping a quest clears the seat, and
 * CheckCollectEventReward turns event points into reward levels.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using QUARENEX.Models;
using QUARENEX.Business;
using SQLite4Unity3d;

namespace QUARENEX.Services
{
    public partial class UserService
    {
        /// <summary>
        /// Loaded from the data access object on the first read and cached in the backing field, so
        /// later reads return the same list without querying again.
        /// </summary>
        [Preload]
        public List<FoodQuizConfig> FoodQuizConfigList
        {
            get
            {
                if (_FoodQuizConfigList == null) _FoodQuizConfigList = FoodQuizConfigDao.GetAll().ToList();
                return _FoodQuizConfigList;
            }
        }

        /// <summary>
        /// The quiz needs at least three unlocked recipes and a config whose diner-level range
        /// contains the player's level (both ends inclusive) and whose NpcId is the current NPC.
        /// </summary>
        public bool CanStartFoodQuiz()
        {
            if (UserRecipeDict.Values.Count(x=>x.IsUnlocked) < 3) return false;

            return FoodQuizConfigList.Any(x => x.StartDinerLevel <= UserData.DinerLevel && UserData.DinerLevel <= x.EndDinerLevel && x.NpcId == UserData.CurrentNpcId);
        }

        /// <summary>
        /// Relies on a config matching the same level and NPC rule as CanStartFoodQuiz, because its
        /// RecipeCount is read without a null check. The chosen correct and wrong recipes are also
        /// kept in _correctAnswerList and _wrongAnswerList, so they outlast this call.
        /// </summary>
        public FoodQuizQuestionData GetFoodQuizQuestionData()
        {
            var foodQuizQuestionData = new FoodQuizQuestionData();

            foodQuizQuestionData.FoodQuizConfig = FoodQuizConfigList.FirstOrDefault(x => x.StartDinerLevel <= UserData.DinerLevel && UserData.DinerLevel <= x.EndDinerLevel && x.NpcId == UserData.CurrentNpcId);

            // Keeps only unlocked recipes whose TagGroup has at least RecipeCount unlocked
            // members. With RecipeCount 3, a group of two unlocked recipes drops out entirely.
            var eligibleRecipeList = UserRecipeDict.Values.Where(x => x.IsUnlocked).GroupBy(x => x.Recipe.TagGroup).Where(group => group.Count() >= foodQuizQuestionData.FoodQuizConfig.RecipeCount).SelectMany(x => x).ToList();
            if (eligibleRecipeList.Count > 0)
            {
                // Ordering by a random key shuffles the list, so this takes one random eligible
                // recipe and then up to two of its tags in random order; a recipe with a single
                // tag gives a one-tag list.
                foodQuizQuestionData.TagList = eligibleRecipeList.OrderBy(x => Melsatra.SecureRandom.value).First().TagList.OrderBy(x => Melsatra.SecureRandom.value).Take(2).ToList();

                var count = foodQuizQuestionData.FoodQuizConfig.RecipeCount;

                foodQuizQuestionData.RecipeList = new List<List<UserRecipe>>();
                // The answer lists are cleared so that recipes used by an earlier question do not
                // block this one.
                _correctAnswerList.Clear();
                _wrongAnswerList.Clear();
                // Builds RecipeCount rounds, each with up to one recipe matching the tag list and
                // up to two that do not. With RecipeCount 3, that is three lists of at most three
                // recipes, all distinct from each other.
                for (int i = 0; i < count; i++)
                {
                    var list = new List<UserRecipe>();
                    // Walks the unlocked recipes in a fresh random order and takes the first match
                    // not already used as a correct answer. If every match is used, the round gets
                    // no correct answer.
                    foreach (var x in UserRecipeDict.Values.Where(x => x.IsUnlocked).OrderBy(x => Melsatra.SecureRandom.value))
                    {
                        if (MatchTagList(x.Recipe, foodQuizQuestionData.TagList) && !_correctAnswerList.Contains(x))
                        {
                            _correctAnswerList.Add(x);
                            list.Add(x);
                            break;
                        }
                    }

                    // Two distractors per round. The loop stops early once both are found, but can
                    // end with fewer if too few unused non-matching recipes remain.
                    var tempWrongAnswerCount = 2;
                    foreach (var x in UserRecipeDict.Values.Where(x => x.IsUnlocked).OrderBy(x => Melsatra.SecureRandom.value))
                    {
                        if (!MatchTagList(x.Recipe, foodQuizQuestionData.TagList) && !_wrongAnswerList.Contains(x))
                        {
                            _wrongAnswerList.Add(x);
                            list.Add(x);
                            tempWrongAnswerCount--;
                            if (tempWrongAnswerCount == 0) break;
                        }
                    }
                    foodQuizQuestionData.RecipeList.Add(list);
                }
            }
            else
            {
                // Reached when no tag group has enough unlocked recipes; the returned data then
                // carries the config but no tag or recipe lists.
                Debug.LogWarning("no available recipe for FoodQuizConfig with recipe count " + foodQuizQuestionData.FoodQuizConfig.RecipeCount);
            }

            return foodQuizQuestionData;
        }

        public string CurrentLanguage
        {
            get
            {
                return _CurrentLanguage;
            }
            set
            {
                // Assigning the same value again does nothing.
                if (_CurrentLanguage == value) return;
                _CurrentLanguage = value;
            }
        }

        /// <summary>
        /// On first run the language comes from the system language, with English for anything
        /// unlisted, and is then stored by SetLanguage. Later runs reuse the stored value, which
        /// may also be one of the codes only the text getters list, such as RU.
        /// </summary>
        public void InitLanguage()
        {
            if (!PlayerPrefs.HasKey("language"))
            {
                if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
                {
                    SetLanguage("zhTW");
                }
                else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
                {
                    SetLanguage("zhCN");
                }
                else if (Application.systemLanguage == SystemLanguage.French)
                {
                    SetLanguage("FR");
                }
                else if (Application.systemLanguage == SystemLanguage.Japanese)
                {
                    SetLanguage("JP");
                }
                else if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    SetLanguage("KR");
                }
                else
                {
                    SetLanguage("EN");
                }
            }
            else
            {
                SetLanguage(PlayerPrefs.GetString("language"));
            }
        }
        
        /// <summary>
        /// Updates the in-memory language and writes it to PlayerPrefs at once, so the choice
        /// survives a restart.
        /// </summary>
        public void SetLanguage(string language)
        {
            CurrentLanguage = language;
            PlayerPrefs.SetString("language", CurrentLanguage);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Cached on first read like the other preloaded tables.
        /// </summary>
        [Preload]
        public List<RecipeText> RecipeTextList
        {
            get
            {
                if (_RecipeTextList == null) _RecipeTextList = RecipeTextDao.GetAll().ToList();
                return _RecipeTextList;
            }
        }

        /// <summary>
        /// Uses the first row matching both type and recipe id. An unknown id or an unlisted
        /// language code gives an empty string.
        /// </summary>
        public string GetRecipeText(string recipeTextType, int recipeId)
        {
            // The match is kept in a field rather than a local, so the last looked-up row stays on
            // the service.
            _recipeText = RecipeTextList.Where(x => x.RecipeTextType == recipeTextType && x.RecipeId == recipeId).FirstOrDefault();
            if (_recipeText != null)
            {
                switch (CurrentLanguage)
                {
                    case "EN":
                        return _recipeText.TextEN;
                    case "zhTW":
                        return _recipeText.TextZHTW;
                    case "zhCN":
                        return _recipeText.TextZHCN;
                    case "JP":
                        return _recipeText.TextJP;
                    case "KR":
                        return _recipeText.TextKR;
                    case "FR":
                        return _recipeText.TextFR;
                    case "RU":
                        return _recipeText.TextRU;
                }
            }
            return string.Empty;
        }

        [Preload]
        public List<TriggerEventText> TriggerEventTextList
        {
            get
            {
                if (_TriggerEventTextList == null) _TriggerEventTextList = TriggerEventTextDao.GetAll().ToList();
                return _TriggerEventTextList;
            }
        }

        /// <summary>
        /// Picks a random row among all rows with this type and event id, so repeated calls can
        /// return different variants of the same text.
        /// </summary>
        public string GetTriggerEventText(string triggerEventTextType, int triggerEventId)
        {
            _triggerEventText = TriggerEventTextList.Where(x => x.TriggerEventTextType == triggerEventTextType && x.TriggerEventId == triggerEventId).OrderBy(x => Melsatra.SecureRandom.value).FirstOrDefault();
            if (_triggerEventText != null)
            {
                switch (CurrentLanguage)
                {
                    case "EN":
                        return _triggerEventText.TextEN;
                    case "zhTW":
                        return _triggerEventText.TextZHTW;
                    case "zhCN":
                        return _triggerEventText.TextZHCN;
                    case "JP":
                        return _triggerEventText.TextJP;
                    case "KR":
                        return _triggerEventText.TextKR;
                    case "FR":
                        return _triggerEventText.TextFR;
                    case "RU":
                        return _triggerEventText.TextRU;
                }
            }
            return string.Empty;
        }

        [Preload]
        public Dictionary<string, TutorialText> TutorialTextDict
        {
            get
            {
                // Keyed by TutorialName, so tutorial names must be unique for ToDictionary to
                // build the table.
                if (_TutorialTextDict == null) _TutorialTextDict = TutorialTextDao.GetAll().ToDictionary(x => x.TutorialName);
                return _TutorialTextDict;
            }
        }

        /// <summary>
        /// An unknown tutorial name or an unlisted language code gives an empty string.
        /// </summary>
        public string GetTutorialText(string tutorialName)
        {
            if (TutorialTextDict.ContainsKey(tutorialName))
            {
                switch (CurrentLanguage)
                {
                    case "EN":
                        return TutorialTextDict[tutorialName].TextEN;
                    case "zhTW":
                        return TutorialTextDict[tutorialName].TextZHTW;
                    case "zhCN":
                        return TutorialTextDict[tutorialName].TextZHCN;
                    case "JP":
                        return TutorialTextDict[tutorialName].TextJP;
                    case "KR":
                        return TutorialTextDict[tutorialName].TextKR;
                    case "FR":
                        return TutorialTextDict[tutorialName].TextFR;
                    case "RU":
                        return TutorialTextDict[tutorialName].TextRU;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns 0 when the tutorial name is not in the table.
        /// </summary>
        public int GetTutorialNpc(string tutorialName)
        {
            if (TutorialTextDict.ContainsKey(tutorialName))
            {
                return TutorialTextDict[tutorialName].NpcId;
            }
            return 0;
        }

        [Preload]
        public Dictionary<string, UIText> UITextDict
        {
            get
            {
                if (_UITextDict == null)
                {
                    _UITextDict = new Dictionary<string, UIText>();
                    foreach(var x in UITextDao.GetAll())
                    {
                        // When names repeat, the first row read is kept and each later duplicate
                        // only logs a warning, so lookups keep working.
                        if (!_UITextDict.ContainsKey(x.UITextName)) 
                        {
                            _UITextDict.Add(x.UITextName, x);
                        }
                        else
                        {
                            Debug.LogWarning("Duplicated UIText - " + x.UITextName);
                        }
                    }
                }
                return _UITextDict;
            }
        }

        /// <summary>
        /// Same column mapping as the other getters; a missing name gives an empty string.
        /// </summary>
        public string GetUIText(string uiTextName)
        {
            if (UITextDict.ContainsKey(uiTextName))
            {
                switch (CurrentLanguage)
                {
                    case "EN":
                        return UITextDict[uiTextName].TextEN;
                    case "zhTW":
                        return UITextDict[uiTextName].TextZHTW;
                    case "zhCN":
                        return UITextDict[uiTextName].TextZHCN;
                    case "JP":
                        return UITextDict[uiTextName].TextJP;
                    case "KR":
                        return UITextDict[uiTextName].TextKR;
                    case "FR":
                        return UITextDict[uiTextName].TextFR;
                    case "RU":
                        return UITextDict[uiTextName].TextRU;
                }
            }
            return string.Empty;
        }

        [Preload]
        public List<OtherText> OtherTextList
        {
            get
            {
                if (_OtherTextList == null) _OtherTextList = OtherTextDao.GetAll().ToList();
                return _OtherTextList;
            }
        }

        /// <summary>
        /// Uses the first row matching both type and reference id, with an empty string for a
        /// missing row or an unlisted language.
        /// </summary>
        public string GetOtherText(string otherTextType, int referenceId)
        {
            _otherText = OtherTextList.Where(x => x.OtherTextType == otherTextType && x.ReferenceId == referenceId).FirstOrDefault();
            if (_otherText != null)
            {
                switch (CurrentLanguage)
                {
                    case "EN":
                        return _otherText.TextEN;
                    case "zhTW":
                        return _otherText.TextZHTW;
                    case "zhCN":
                        return _otherText.TextZHCN;
                    case "JP":
                        return _otherText.TextJP;
                    case "KR":
                        return _otherText.TextKR;
                    case "FR":
                        return _otherText.TextFR;
                    case "RU":
                        return _otherText.TextRU;
                }
            }
            return string.Empty;
        }

        [Preload]
        public List<ScheduleNotificationText> ScheduleNotificationTextList
        {
            get
            {
                if (_ScheduleNotificationTextList == null) _ScheduleNotificationTextList = ScheduleNotificationTextDao.GetAll().ToList();
                return _ScheduleNotificationTextList;
            }
        }

        /// <summary>
        /// Chooses one row of the given type at random, so each notification of a type can vary.
        /// </summary>
        public string GetRandomScheduleNotificationText(string scheduleNotificationType)
        {
            _scheduleNotificationText = ScheduleNotificationTextList.Where(x => x.ScheduleNotificationType == scheduleNotificationType).OrderBy(x => Melsatra.SecureRandom.value).FirstOrDefault();
            if (_scheduleNotificationText != null)
            {
                switch (CurrentLanguage)
                {
                    case "EN":
                        return _scheduleNotificationText.TextEN;
                    case "zhTW":
                        return _scheduleNotificationText.TextZHTW;
                    case "zhCN":
                        return _scheduleNotificationText.TextZHCN;
                    case "JP":
                        return _scheduleNotificationText.TextJP;
                    case "KR":
                        return _scheduleNotificationText.TextKR;
                    case "FR":
                        return _scheduleNotificationText.TextFR;
                    case "RU":
                        return _scheduleNotificationText.TextRU;
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// A positive updateEventQuestId moves every slot of the seat to that quest and rerolls it.
        /// With the default 0, each slot keeps its quest, and only uncompleted slots that still
        /// lack a recipe or tag get filled. Every slot is saved whichever path it takes.
        /// </summary>
        public void UpdateEventChallengeRecipeList(int seat, int updateEventQuestId = 0)
        {
            var userEventChallengeRecipeList = GetUserEventChallengeRecipeList(seat);
            foreach (var x in userEventChallengeRecipeList)
            {
                if (updateEventQuestId > 0)
                {
                    // The slot's challenge definition is looked up by quest id and slot number, so
                    // each slot of a quest can carry a different challenge.
                    x.EventChallengeRecipe = GetEventChallengeRecipe(updateEventQuestId, x.Slot);
                    x.EventQuestId = updateEventQuestId;
                } else
                {
                    x.EventChallengeRecipe = GetEventChallengeRecipe(x.EventQuestId, x.Slot);
                }
                // A slot whose quest and slot give no challenge is reset to empty and saved.
                if (x.EventChallengeRecipe != null)
                {
                    // Equivalent to: reassigning to a new quest, or refreshing a slot not yet
                    // completed. Completed slots keep their recipe when refreshing.
                    if (updateEventQuestId > 0 || (updateEventQuestId == 0 && !x.Completed))
                    {
                        switch (x.EventChallengeRecipe.ChefChallengeType)
                        {
                            case "SpecificDish":
                                Debug.LogWarning("ChallengeType " + x.EventChallengeRecipe.ChefChallengeType + " should not exist in EventChallengeRecipe");
                                break;
                            case "EventDish":
                                // On a refresh, a slot that already has a recipe keeps it; only a
                                // new quest forces a new random pick.
                                if (x.Recipe != null && updateEventQuestId == 0) break;
                                // An empty or null ToolType means any dish of the current event that is
                                // unlocked at the player's diner level.
                                if (!string.IsNullOrEmpty(x.EventChallengeRecipe.ToolType))
                                {
                                    x.Recipe = RecipeDict.Values.Where(y => y.EventId == UserData.ServerEventId && y.UnlockDinerLevel <= UserData.DinerLevel && y.ToolType == x.EventChallengeRecipe.ToolType).OrderBy(y => Melsatra.SecureRandom.value).FirstOrDefault();
                                } else
                                {
                                    x.Recipe = RecipeDict.Values.Where(y => y.EventId == UserData.ServerEventId && y.UnlockDinerLevel <= UserData.DinerLevel).OrderBy(y => Melsatra.SecureRandom.value).FirstOrDefault();
                                }
                                // No matching event dish leaves RecipeId at 0.
                                x.RecipeId = x.Recipe != null ? x.Recipe.RecipeId : 0;
                                break;
                            case "RandomOwnedDish":
                                Debug.LogWarning("ChallengeType " + x.EventChallengeRecipe.ChefChallengeType + " should not exist in EventChallengeRecipe");
                                break;
                            case "NewDish":
                                Debug.LogWarning("ChallengeType " + x.EventChallengeRecipe.ChefChallengeType + " should not exist in EventChallengeRecipe");
                                break;
                            case "Dish":
                                Debug.LogWarning("ChallengeType " + x.EventChallengeRecipe.ChefChallengeType + " should not exist in EventChallengeRecipe");
                                break;
                            case "EventPoolDish":
                                // Picks a random pool entry for the current event and tool type,
                                // then resolves its recipe; an empty pool leaves the slot with
                                // RecipeId 0.
                                if (x.Recipe != null && updateEventQuestId == 0) break;
                                var eventRecipePool = GetRandomEventRecipePool(UserData.ServerEventId, x.EventChallengeRecipe.ToolType);
                                x.Recipe = (eventRecipePool != null) ? GetRecipe(eventRecipePool.RecipeId) : null;
                                x.RecipeId = x.Recipe != null ? x.Recipe.RecipeId : 0;
                                break;
                            case "EventRegionDish":
                                // Tag-based slots are satisfied by any dish carrying the tag, so
                                // they store a TagId and clear the recipe. On a refresh, an
                                // existing TagId is kept.
                                if (x.TagId > 0 && updateEventQuestId == 0) break;
                                var tagPool = GetRandomEventTagPool(UserData.ServerEventId, "Region");
                                x.TagId = tagPool != null ? tagPool.TagId : 0;
                                x.Recipe = null;
                                x.RecipeId = 0;
                                break;
                            case "EventIngredientDish":
                                if (x.TagId > 0 && updateEventQuestId == 0) break;
                                tagPool = GetRandomEventTagPool(UserData.ServerEventId, "Ingredient");
                                x.TagId = tagPool != null ? tagPool.TagId : 0;
                                x.Recipe = null;
                                x.RecipeId = 0;
                                break;
                            // Any other challenge type leaves the slot without a recipe.
                            default:
                                x.Recipe = null;
                                x.RecipeId = 0;
                                break;
                        }
                    }
                    // Only a new quest resets the hint timer, the shiny flag and completion. A
                    // refresh keeps these as they were.
                    if (updateEventQuestId > 0)
                    {
                        // The hint timer starts at the recipe's ShowHintTime only if the player
                        // owns the recipe and its hint is not yet shown. Tag-based slots have
                        // RecipeId 0 here.
                        var userRecipe = GetUserRecipe(x.RecipeId);
                        if (userRecipe != null && !userRecipe.ShowHint)
                        {
                            x.ShowHintRemainTime = userRecipe.Recipe.ShowHintTime;
                        } else
                        {
                            x.ShowHintRemainTime = 0;
                        }
                        x.Shiny = false;
                        x.Completed = false;
                    }
                    UserEventChallengeRecipeDao.Save(x);
                } else
                {
                    x.RecipeId = 0;
                    x.Recipe = null;
                    x.TagId = 0;
                    x.ShowHintRemainTime = 0;
                    x.Shiny = false;
                    x.Completed = false;
                    UserEventChallengeRecipeDao.Save(x);
                }
            }
        }

        /// <summary>
        /// Rewards are read from the seat's quest and event seat before EventQuest is cleared,
        /// because the coin amount comes from the quest object being released.
        /// </summary>
        public void CompleteEventQuest(UserEventSeat userEventSeat)
        {
            EarnEventPoint(userEventSeat.EventSeat.EarnEventPoint);
            EarnCoin(userEventSeat.EventQuest.EarnCoin);

            userEventSeat.EventQuest = null;
            userEventSeat.EventQuestId = 0;
            userEventSeat.RemainTime = 0;
            // The seat is put into cooldown with RemainTime 0 before CheckUpdateEventSeat takes it
            // over.
            userEventSeat.ActionType = "Cooldown";

            CheckUpdateEventSeat(userEventSeat);
        }

        /// <summary>
        /// Collects as many reward levels as the points cover and returns their level numbers in
        /// order. Example: 250 points with levels needing 100 and then 120 collect both, leave 30,
        /// and stop at a next level needing more than 30.
        /// </summary>
        public List<int> CheckCollectEventReward()
        {
            var levelList = new List<int>();
            // Stops when the points run short or when no next reward exists past the last level.
            while (UserData.NextEventReward != null && UserData.UserEventPoint >= UserData.NextEventReward.RequireEventPoint)
            {
                levelList.Add(UserData.NextEventReward.Level);
                EarnRewardGroup(UserData.NextEventReward.RewardGroup, addToRefund: false);
                // Called with CurrentEventRewardLevel + 1 before the increment, which is the level
                // being collected now.
                CheckUpdateEventLevelFinish(UserData.NextEventReward.EventId, UserData.CurrentEventRewardLevel + 1);

                // Points are taken off before NextEventReward is replaced, because the cost is
                // read from the reward just collected.
                UserData.UserEventPoint -= UserData.NextEventReward.RequireEventPoint;
                UserData.CurrentEventRewardLevel++;
                UserData.NextEventReward = GetEventReward(UserData.ServerEventId, UserData.CurrentEventRewardLevel + 1);
                // User data is saved on each pass, so every collected level is stored on its own.
                UserDataDao.Save(UserData);
                CheckUpdateUserEventRecord(UserData.ServerEventId, UserData.CurrentEventRewardLevel);
            }

            return levelList;
        }

        /// <summary>
        /// Puts the seat into cooldown from the current game time, then detaches its challenge
        /// slots from the quest and runs a refresh on them.
        /// </summary>
        public void SkipEventQuest(QUARENEX.Business.UserEventSeat userEventSeat)
        {
            userEventSeat.EventQuest = null;
            userEventSeat.EventQuestId = 0;
            userEventSeat.LastUpdateTime = _currentGameTime;
            // The cheat flag shortens the cooldown to 3; otherwise the length comes from the
            // EventSeatRefreshTime config value.
            userEventSeat.RemainTime = _CheatEventSeatCooldown ? 3 : (int)GetGeneralConfig("EventSeatRefreshTime");
            userEventSeat.ActionType = "Cooldown";
            UserEventSeatDao.Save(userEventSeat);

            // Each slot loses its challenge and quest id and is saved before the refresh. The
            // refresh then looks its challenge up with quest id 0.
            var userEventChallengeRecipeList = GetUserEventChallengeRecipeList(userEventSeat.Seat);
            foreach (var x in userEventChallengeRecipeList)
            {
                x.EventChallengeRecipe = null;
                x.EventQuestId = 0;
                UserEventChallengeRecipeDao.Save(x);
            }
            UpdateEventChallengeRecipeList(userEventSeat.Seat);
        }

        /// <summary>
        /// Called after a dish is cooked. Fills at most one open challenge slot, the first that the
        /// dish satisfies in priority order, and returns it, or null if none accepts it.
        /// </summary>
        public QUARENEX.Business.UserEventChallengeRecipe CheckAssignEventChallengeRecipe(UserRecipe userRecipe, bool shiny, bool withMagicPowder)
        {
            if (!HasServerEvent()) return null;
            // With no next reward level, event points can no longer be spent, so no slot is
            // filled.
            if (UserData.NextEventReward == null) return null; //the current level is max ever

            // Higher numbers are checked first. Unlisted types get 0 and sort last; the switch
            // below also has no case for them, so they are never filled.
            int GetEventChallengeTypeCheckOrder(EventChallengeRecipe eventChallengeRecipe)
            {
                switch (eventChallengeRecipe.ChefChallengeType)
                {
                    case "EventDish": return 12;
                    case "EventPoolDish": return 11;
                    case "ShinyDish": return 10;
                    case "MagicPowderDish": return 9;
                    case "EventRegionDish": return 8;
                    case "EventIngredientDish": return 7;
                }
                return 0;
            }

            // Only slots with a challenge that are not yet completed are checked, by type priority
            // and then lowest slot number first. A shiny dish that matches an EventDish slot fills
            // that slot rather than a ShinyDish one.
            foreach (var x in UserEventChallengeRecipeList.Where(x=>x.EventChallengeRecipe != null && !x.Completed).OrderByDescending(x=>GetEventChallengeTypeCheckOrder(x.EventChallengeRecipe)).ThenBy(x=>x.Slot))
            {
                switch (x.EventChallengeRecipe.ChefChallengeType)
                {
                    case "EventDish":
                    case "EventPoolDish":
                        // The dish must be the slot's exact recipe at or above the required
                        // rating.
                        if (userRecipe.RecipeId == x.RecipeId && userRecipe.Rating >= x.EventChallengeRecipe.Rating)
                        {
                            AssignEventChallengeRecipe(x, userRecipe, shiny);
                            return x;
                        }
                        continue;
                    case "ShinyDish":
                        // Any shiny dish qualifies here, whatever its recipe or rating.
                        if (shiny)
                        {
                            AssignEventChallengeRecipe(x, userRecipe, shiny);
                            return x;
                        }
                        continue;
                    case "MagicPowderDish":
                        if (withMagicPowder && userRecipe.Rating >= x.EventChallengeRecipe.Rating)
                        {
                            AssignEventChallengeRecipe(x, userRecipe, shiny);
                            return x;
                        }
                        continue;
                    case "EventRegionDish":
                    case "EventIngredientDish":
                        // A TagId of 0 accepts any dish; otherwise the dish must carry that tag.
                        if (x.TagId > 0 && !userRecipe.TagList.Any(y=>y.TagId == x.TagId))
                        {
                            continue;
                        }
                        // An empty ToolType accepts any tool.
                        if (!string.IsNullOrEmpty(x.EventChallengeRecipe.ToolType) && userRecipe.Recipe.ToolType != x.EventChallengeRecipe.ToolType)
                        {
                            continue;
                        }
                        if (userRecipe.Rating >= x.EventChallengeRecipe.Rating)
                        {
                            AssignEventChallengeRecipe(x, userRecipe, shiny);
                            return x;
                        }
                        continue;
                }
            }
            return null;
        }

        /// <summary>
        /// Records the dish on the slot and marks it completed. Completed slots are skipped by
        /// later checks and keep their recipe on refreshes.
        /// </summary>
        public void AssignEventChallengeRecipe(UserEventChallengeRecipe userEventChallengeRecipe, UserRecipe userRecipe, bool shiny)
        {
            userEventChallengeRecipe.Recipe = userRecipe.Recipe;
            userEventChallengeRecipe.RecipeId = userRecipe.RecipeId;
            userEventChallengeRecipe.Shiny = shiny;
            userEventChallengeRecipe.Completed = true;
            UserEventChallengeRecipeDao.Save(userEventChallengeRecipe);
        }

    }
}
