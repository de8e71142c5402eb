/*
 * Keeps the player's trigger events, tutorial progress and timed game state in step. Trigger
 * events and tutorials are loaded lazily into dictionaries, filled in with default rows by the
 * Init methods, and then read and changed through lookup helpers that save each change through the
 * matching Dao. ApplyTriggerEventOption turns a chosen option into a reward or a change to cook,
 * shop or buff timers. UpdateGameProgress is driven by elapsed time and runs a fixed series of
 * countdown updaters, each taking at most one step per game second. InitUpdateConstraints must run
 * before the first tick so that the NPC diner-level gate has its value.
 */
using System.Collections.Generic;
using Soldavex.Base.Services;
using UnityEngine;
using QUARENEX.Business;
using QUARENEX.Models;
using System.Linq;
using Soldavex.Base.Utilities;
using Spine.Unity;
using DG.Tweening;
using System.Reflection;
using Spine;

namespace QUARENEX.Services
{
    public partial class UserService
    {
        #region Init

        /// <summary>
        /// Builds a new list on each call by filtering the whole TriggerEventCharacterList, so
        /// callers may change the result freely; an id with no matches gives an empty list, not
        /// null.
        /// </summary>
        public List<TriggerEventCharacter> GetTriggerEventCharacterList(int triggerEventId)
        {
            return TriggerEventCharacterList.Where(x => x.TriggerEventId == triggerEventId).ToList();
        }

        [Preload]
        public Dictionary<int, UserTriggerEvent> UserTriggerEventDict
        {
            // Lazily loads all stored user trigger events on first access, keyed by
            // TriggerEventId, and caches them in _UserTriggerEventDict for later calls.
            get
            {
                if (_UserTriggerEventDict == null)
                {
                    // ToDictionary throws if two stored rows share a TriggerEventId, so the store
                    // must hold at most one row per event.
                    _UserTriggerEventDict = UserTriggerEventDao.GetAll().ToDictionary(x => x.TriggerEventId);

                    // Attaches the matching TriggerEvent definition to each row here, since the
                    // loaded rows only carry the id.
                    foreach (var userTriggerEvent in _UserTriggerEventDict.Values)
                    {
                        userTriggerEvent.TriggerEvent = GetTriggerEvent(userTriggerEvent.TriggerEventId);
                    }
                }

                return _UserTriggerEventDict;
            }
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown id; callers that dereference the result
        /// must be sure the id exists.
        /// </summary>
        public UserTriggerEvent GetUserTriggerEvent(int triggerEventId)
        {
            if (UserTriggerEventDict.ContainsKey(triggerEventId))
            {
                return UserTriggerEventDict[triggerEventId];
            }

            return null;
        }

        /// <summary>
        /// Makes sure every defined trigger event has a user row, creating one with TriggerCount 0
        /// for each event that has none; existing rows are left untouched, so calling it again adds
        /// only the newly defined events.
        /// </summary>
        public void InitUserTriggerEvent()
        {
            foreach (var triggerEvent in TriggerEventDict.Values)
            {
                // This lookup goes through UserTriggerEventDict, which loads the backing field, so
                // _UserTriggerEventDict is non-null by the time the Add below runs.
                var userTriggerEvent = GetUserTriggerEvent(triggerEvent.TriggerEventId);
                if (userTriggerEvent == null)
                {
                    userTriggerEvent = new UserTriggerEvent()
                    {
                        TriggerEventId = triggerEvent.TriggerEventId,
                        TriggerCount = 0
                    };
                    // The row is stored before it is added to the cache, so the cache and the
                    // store hold the same set of events after each pass.
                    UserTriggerEventDao.Create(userTriggerEvent);
                    _UserTriggerEventDict.Add(userTriggerEvent.TriggerEventId, userTriggerEvent);
                    userTriggerEvent.TriggerEvent = triggerEvent;
                }
            }
        }

        /// <summary>
        /// Adds one to the stored count and saves it at once. The id must have a user row (see
        /// InitUserTriggerEvent), because the lookup result is used without a null check.
        /// </summary>
        public void UpdateTriggerCount(int triggerEventId)
        {
            var userTriggerEvent = GetUserTriggerEvent(triggerEventId);
            userTriggerEvent.TriggerCount += 1;
            UserTriggerEventDao.Save(userTriggerEvent);
        }

        /// <summary>
        /// A Video-input event doubles the option's amount while HasDoubleVideoEventReward holds;
        /// for example an OutputAmount of 50 gives 100. Every other input type returns the amount
        /// unchanged.
        /// </summary>
        public float GetTriggerEventOptionOutputAmount(TriggerEventOption triggerEventOption)
        {
            var triggerEvent = GetTriggerEvent(triggerEventOption.TriggerEventId);

            if (triggerEvent.InputType == "Video" && HasDoubleVideoEventReward())
            {
                return triggerEventOption.OutputAmount * 2;
            }
            else
            {
                return triggerEventOption.OutputAmount;
            }
        }

        /// <summary>
        /// Applies one option's effect to the player. referenceId is read only by the
        /// EarnIngredient case, and an OutputType that matches no case does nothing. Amounts that
        /// fall outside the allowed range are logged as warnings and ignored.
        /// </summary>
        public void ApplyTriggerEventOption(TriggerEventOption triggerEventOption, int referenceId = 0)
        {
            var triggerEvent = GetTriggerEvent(triggerEventOption.TriggerEventId);

            // An Npc-type event resets the current NPC before the reward is applied, whatever the
            // OutputType.
            if (triggerEvent.TriggerEventType == "Npc")
            {
                ResetNpc();
            }

            var amount = GetTriggerEventOptionOutputAmount(triggerEventOption);

            switch (triggerEventOption.OutputType)
            {
                case "EarnCoin":
                {
                    // The float amount is truncated toward zero by the int cast, so 2.9 credits 2.
                    EarnCoin((int) amount);
                    break;
                }
                case "EarnGem":
                {
                    EarnGem((int) amount);
                    break;
                }
                case "EarnCash":
                {
                    EarnCash((int) amount);
                    break;
                }
                case "EarnMagicPowder":
                {
                    EarnMagicPowder((int) amount);
                    break;
                }
                case "EarnIngredient":
                {
                    EarnIngredient(referenceId, (int) amount);
                    break;
                }
                case "UnlockCustomization":
                {
                    // The customization comes from the option's OutputReferenceId, not from
                    // referenceId, and the amount is not used.
                    UnlockUserCustomization(GetUserCustomization(triggerEventOption.OutputReferenceId), false);
                    break;
                }
                case "IncreaseCookPeriod":
                {
                    if (amount < 0)
                    {
                        Debug.LogWarning("IncreaseCookPeriod with wrong value " + amount);
                        break;
                    }

                    // Holds _cookLock so that the per-second cook countdown in
                    // UpdateUserCookSpotRemainTime cannot change RemainTime while this loop reads
                    // and writes it.
                    lock (_cookLock)
                    {
                        foreach (var userCookSpot in UserCookSpotList)
                        {
                            // Adds the truncated amount in seconds to every cook spot, including
                            // spots whose RemainTime is already 0.
                            userCookSpot.RemainTime = userCookSpot.RemainTime + (int) amount;
                            UserCookSpotDao.Save(userCookSpot);
                        }
                    }

                    break;
                }
                case "DecreaseCookPeriod":
                {
                    // Here the amount is a fraction between 0 and 1: the time left is multiplied
                    // by (1 - amount).
                    if (amount < 0 || amount > 1)
                    {
                        Debug.LogWarning("DecreaseCookPeriod with wrong value " + amount);
                        break;
                    }

                    lock (_cookLock)
                    {
                        foreach (var userCookSpot in UserCookSpotList)
                        {
                            // Idle spots with no time left are skipped, so the shortening only
                            // affects cooking that is still under way.
                            if (userCookSpot.RemainTime > 0)
                            {
                                // Example: RemainTime 100 with amount 0.25 becomes (int)(100 *
                                // 0.75) = 75.
                                userCookSpot.RemainTime = (int) (userCookSpot.RemainTime * (1 - amount));
                                if (userCookSpot.RemainTime <= 0)
                                {
                                    // Clamped to 1 rather than 0 because the cook tick only
                                    // handles spots with RemainTime above 0; at 1 the next tick
                                    // brings it to 0 and marks the spot Complete, while a direct 0
                                    // would leave it stuck in Cook.
                                    userCookSpot.RemainTime = 1;
                                }

                                UserCookSpotDao.Save(userCookSpot);
                            }
                        }
                    }

                    break;
                }
                case "AutoMagicPowder":
                {
                    if (amount < 0)
                    {
                        Debug.LogWarning("AutoMagicPowder with wrong value " + amount);
                        break;
                    }

                    // The first argument is the constant 1 and the truncated amount is passed as
                    // the second.
                    UpdateBuff(1, (int) amount);
                    break;
                }
                case "IncreaseShopPrice":
                {
                    if (amount < 0)
                    {
                        Debug.LogWarning("IncreaseShopPrice with wrong value " + amount);
                        break;
                    }

                    lock (_shopLock)
                    {
                        // Only unlocked slots are changed. PriceModifier is replaced by the amount
                        // rather than added to it, so a later option overrides an earlier one.
                        foreach (var shopSlot in UserShopSlotList)
                        {
                            if (shopSlot.IsUnlocked)
                            {
                                shopSlot.PriceModifier = amount;
                                UserShopSlotDao.Save(shopSlot);
                            }
                        }
                    }

                    break;
                }
                case "DecreaseShopPrice":
                {
                    // Accepts amounts from 0 to 1 inclusive; anything else only logs a warning.
                    if (amount < 0 || amount > 1)
                    {
                        Debug.LogWarning("DecreaseShopPrice with wrong value " + amount);
                        break;
                    }

                    lock (_shopLock)
                    {
                        foreach (var shopSlot in UserShopSlotList)
                        {
                            if (shopSlot.IsUnlocked)
                            {
                                shopSlot.PriceModifier = amount;
                                UserShopSlotDao.Save(shopSlot);
                            }
                        }
                    }

                    break;
                }
                case "IncreaseShopRefreshTime":
                {
                    if (amount < 0)
                    {
                        Debug.LogWarning("IncreaseShopRefreshTime with wrong value " + amount);
                        break;
                    }

                    lock (_shopLock)
                    {
                        // Extends the shop refresh countdown by the truncated amount in seconds
                        // and saves UserData at once.
                        UserData.ShopBuyRefreshRemainTime = UserData.ShopBuyRefreshRemainTime + (int) amount;
                        UserDataDao.Save(UserData);
                    }

                    break;
                }
                case "DecreaseShopRefreshTime":
                {
                    if (amount < 0 || amount > 1)
                    {
                        Debug.LogWarning("DecreaseShopRefreshTime with wrong value " + amount);
                        break;
                    }

                    lock (_shopLock)
                    {
                        // The shortened time is computed as (int)(time * (1 - amount)); example:
                        // 60 with amount 0.5 gives 30, and any result of 0 or less becomes 1.
                        if ((int) (UserData.ShopBuyRefreshRemainTime * (1 - amount)) <= 0)
                        {
                            // Keeping 1 lets the next UpdateUserDataRemainTime tick reach 0 and
                            // call RefreshShop; a stored 0 would fail that tick's above-zero check
                            // and the refresh would never fire.
                            UserData.ShopBuyRefreshRemainTime = 1;
                        }
                        else
                        {
                            UserData.ShopBuyRefreshRemainTime =
                                (int) (UserData.ShopBuyRefreshRemainTime * (1 - amount));
                        }

                        UserDataDao.Save(UserData);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Upgrades one recipe under _cookLock and describes the change for display as a one-item
        /// list. A locked recipe is unlocked at rating 1. A recipe with a next rating gains fvGain
        /// FV. A recipe already at its top rating gains one gem step instead.
        /// </summary>
        public List<GachaRecipeData> TriggerEventUpgradeRecipe(UserRecipe userRecipe, int fvGain)
        {
            lock (_cookLock)
            {
                var res = new GachaRecipeData
                {
                    UserRecipe = userRecipe
                };
                if (!userRecipe.IsUnlocked)
                {
                    // A newly unlocked recipe gets IsNew and ShowHint set. It gains no FV in this
                    // call, and its From/To fields keep their defaults.
                    res.IsNew = true;
                    userRecipe.ShowHint = true;
                    userRecipe.IsUnlocked = true;
                    userRecipe.Rating = 1;
                    UserRecipeDao.Save(userRecipe);
                    UpdateRecipeRating(userRecipe);
                }
                else if (userRecipe.NextRecipeRating != null)
                {
                    res.FromFV = userRecipe.FV;
                    res.FromRating = userRecipe.Rating;
                    // The progress bar is FV measured from the current rating's threshold over the
                    // gap to the next one; example: thresholds 100 and 250 with FV 180 give
                    // 80/150.
                    res.FromNumerator = userRecipe.FV - userRecipe.CurrentRecipeRating.RequireFV;
                    res.FromDenominator = userRecipe.NextRecipeRating.RequireFV - userRecipe.CurrentRecipeRating.RequireFV;
                    // EarnFV may raise Rating, so the To values are read only after it returns,
                    // from the recipe's updated state.
                    EarnFV(userRecipe, fvGain);
                    res.ToFV = userRecipe.FV;
                    res.ToRating = userRecipe.Rating;
                    // Checked again because EarnFV may have brought the recipe to its top rating,
                    // where there is no next threshold to measure against.
                    if (userRecipe.NextRecipeRating != null)
                    {
                        res.ToNumerator = userRecipe.FV - userRecipe.CurrentRecipeRating.RequireFV;
                        res.ToDenominator = userRecipe.NextRecipeRating.RequireFV - userRecipe.CurrentRecipeRating.RequireFV;
                    }
                    else
                    {
                        // At the top rating the bar is shown full: numerator and denominator both
                        // equal the gap between the current threshold and the one for Rating - 1,
                        // for example 400 - 250 = 150.
                        var recipeRating = GetRecipeRating(userRecipe.Rating - 1);
                        res.ToNumerator = res.ToDenominator = userRecipe.CurrentRecipeRating.RequireFV - recipeRating.RequireFV;
                    }
                }
                else
                {
                    // At the top rating progress counts in gem steps against the recipe's
                    // RequireGemStep, and the rating stays the same on both sides.
                    res.FromNumerator = userRecipe.GemStep;
                    res.FromDenominator = userRecipe.Recipe.RequireGemStep;
                    EarnGemStep(userRecipe, 1);
                    res.ToNumerator = userRecipe.GemStep;
                    res.ToDenominator = userRecipe.Recipe.RequireGemStep;
                    res.FromRating = res.ToRating = userRecipe.Rating;
                    res.EarnGemStep = true;
                }

                // In the unlock and gem-step branches FromFV and ToFV are never set, so this log
                // shows their default values there.
                Debug.Log($"{GetRecipeText("Name", userRecipe.RecipeId)} fv from {res.FromFV} to {res.ToFV}");

                return new List<GachaRecipeData>
                {
                    res
                };
            }
        }

        [Preload]
        public Dictionary<string, UserTutorial> UserTutorialDict
        {
            // Lazily loads every stored tutorial row on first access, keyed by TutorialName;
            // duplicate names in the store make ToDictionary throw.
            get
            {
                if (_UserTutorialDict == null)
                {
                    _UserTutorialDict = UserTutorialDao.GetAll().ToDictionary(x => x.TutorialName);
                }

                return _UserTutorialDict;
            }
        }

        /// <summary>
        /// Returns null for an unknown name. Most callers below dereference the result at once, so
        /// the name must be one of the Tutorial fields that InitUserTutorial creates.
        /// </summary>
        public UserTutorial GetUserTutorial(string tutorialName)
        {
            if (UserTutorialDict.ContainsKey(tutorialName))
            {
                return UserTutorialDict[tutorialName];
            }

            return null;
        }

        /// <summary>
        /// Creates any missing tutorial rows and chains them into a sequence. Then, for each
        /// tutorial group left half done, it rewinds that group's steps so the group plays again
        /// from its start.
        /// </summary>
        public void InitUserTutorial()
        {
            // The tutorial names are the values of Tutorial's public static fields, read by
            // reflection, so adding a field there adds a tutorial step.
            var fields = typeof(Tutorial).GetFields(BindingFlags.Public | BindingFlags.Static);

            var requireTutorialName = string.Empty;
            foreach (var fieldInfo in fields)
            {
                // The instance passed to GetValue is ignored for a static field; ToString turns
                // the field's value into the tutorial name.
                var tutorialName = fieldInfo.GetValue(this).ToString();
                var userTutorial = GetUserTutorial(tutorialName);
                if (userTutorial == null)
                {
                    // A new row's prerequisite is the previous field's name, and the first one
                    // gets an empty string. This ties each step to the one before it for
                    // CheckStartTutorial. Existing rows keep their stored prerequisite.
                    userTutorial = new UserTutorial
                    {
                        TutorialName = tutorialName,
                        RequireTutorialName = requireTutorialName,
                        ActionType = "None",
                        Recorded = false
                    };
                    UserTutorialDao.Create(userTutorial);
                    UserTutorialDict.Add(tutorialName, userTutorial);
                }

                // Updated for every field, including ones whose row already existed, so the chain
                // follows field order and not the order rows were created.
                requireTutorialName = tutorialName;
            }
            // This list is used only to number tutorials in CheckFinishTutorial's stats, using
            // each tutorial's position in the dictionary's value order.
            _userTutorialList = _UserTutorialDict.Values.ToList();

            var bubbleCookArrow = GetUserTutorial("BubbleCookArrow");
            var selectIngredient1Arrow = GetUserTutorial("SelectIngredient1Arrow");
            var selectIngredient2Arrow = GetUserTutorial("SelectIngredient2Arrow");
            var startCookArrow = GetUserTutorial("StartCookArrow");
            // Cook group: if it was entered but StartCookArrow never finished, the first step is
            // set back to Started and the later arrows to None.
            if (bubbleCookArrow.ActionType != "None" && startCookArrow.ActionType != "Finished")
            {
                bubbleCookArrow.ActionType = "Started";
                UserTutorialDao.Save(bubbleCookArrow);
                selectIngredient1Arrow.ActionType = "None";
                UserTutorialDao.Save(selectIngredient1Arrow);
                selectIngredient2Arrow.ActionType = "None";
                UserTutorialDao.Save(selectIngredient2Arrow);
                startCookArrow.ActionType = "None";
                UserTutorialDao.Save(startCookArrow);
            }

            var bubbleCollectArrow = GetUserTutorial("BubbleCollectArrow");
            var preShopDialog = GetUserTutorial("PreShopDialog");
            // Promotes PreShopDialog to Started once collecting is finished. This runs before the
            // shop check below, so a promotion here also makes that check see PreShopDialog as not
            // None within the same call.
            if (bubbleCollectArrow.ActionType == "Finished" && preShopDialog.ActionType == "None")
            {
                preShopDialog.ActionType = "Started";
                UserTutorialDao.Save(preShopDialog);
            }

            var shopButtonArrow = GetUserTutorial("ShopButtonArrow");
            var shopKeeperDialog = GetUserTutorial("ShopKeeperDialog");
            var normalGachaArrow = GetUserTutorial("NormalGachaArrow");
            var patternHintDialog = GetUserTutorial("PatternHintDialog");
            var patternHintArrow = GetUserTutorial("PatternHintArrow");
            var addStepDialog = GetUserTutorial("AddStepDialog");
            var finishShopDialog = GetUserTutorial("FinishShopDialog");
            // Shop group rewind: besides resetting the steps, it empties every ingredient and
            // refills shop gacha 1's energy to its maximum with a fresh refresh timer, so the shop
            // steps can be replayed.
            if (preShopDialog.ActionType != "None" && finishShopDialog.ActionType != "Finished")
            {
                preShopDialog.ActionType = "Started";
                UserTutorialDao.Save(preShopDialog);
                shopButtonArrow.ActionType = "None";
                UserTutorialDao.Save(shopButtonArrow);
                shopKeeperDialog.ActionType = "None";
                UserTutorialDao.Save(shopKeeperDialog);
                normalGachaArrow.ActionType = "None";
                UserTutorialDao.Save(normalGachaArrow);
                patternHintDialog.ActionType = "None";
                UserTutorialDao.Save(patternHintDialog);
                patternHintArrow.ActionType = "None";
                UserTutorialDao.Save(patternHintArrow);
                addStepDialog.ActionType = "None";
                UserTutorialDao.Save(addStepDialog);
                finishShopDialog.ActionType = "None";
                UserTutorialDao.Save(finishShopDialog);

                foreach (var userIngredient in UserIngredientList)
                {
                    userIngredient.Quantity = 0;
                    UserIngredientDao.Save(userIngredient);
                }
                var userShopGacha = GetUserShopGacha(1);
                userShopGacha.Energy = userShopGacha.MaxEnergy;
                userShopGacha.EnergyRefreshRemainTime = GetShopGachaEnergyRefreshTime(1);
                UserShopGachaDao.Save(userShopGacha);
            }

            var preChallengeDialog = GetUserTutorial("PreChallengeDialog");
            var challengeButtonArrow = GetUserTutorial("ChallengeButtonArrow");
            var finishDialog = GetUserTutorial("FinishDialog");
            // Unlike the other groups, this one applies only when PreChallengeDialog is already
            // Finished but FinishDialog is not; the dialog is then set back to Started.
            if (preChallengeDialog.ActionType == "Finished" && finishDialog.ActionType != "Finished")
            {
                preChallengeDialog.ActionType = "Started";
                UserTutorialDao.Save(preChallengeDialog);
                challengeButtonArrow.ActionType = "None";
                UserTutorialDao.Save(challengeButtonArrow);
                finishDialog.ActionType = "None";
                UserTutorialDao.Save(finishDialog);
            }
            
            var magicPowderDialog = GetUserTutorial("MagicPowderDialog");
            var addMagicPowderArrow = GetUserTutorial("AddMagicPowderArrow");
            // The magic powder group is reset fully to None, not back to Started, so it must be
            // started again through CheckStartTutorial.
            if (magicPowderDialog.ActionType != "None" && addMagicPowderArrow.ActionType != "Finished")
            {
                magicPowderDialog.ActionType = "None";
                UserTutorialDao.Save(magicPowderDialog);
                addMagicPowderArrow.ActionType = "None";
                UserTutorialDao.Save(addMagicPowderArrow);
            }

            var toolIntroDialog = GetUserTutorial("ToolIntroDialog");
            var toolUpgradeButtonArrow = GetUserTutorial("ToolUpgradeButtonArrow");
            var toolTypeButtonArrow = GetUserTutorial("ToolTypeButtonArrow");
            var toolElementArrow = GetUserTutorial("ToolElementArrow");
            var toolConfirmBuyArrow = GetUserTutorial("ToolConfirmBuyArrow");
            // Tool group: the intro dialog goes back to Started and the four arrows that follow it
            // to None.
            if (toolIntroDialog.ActionType != "None" && toolConfirmBuyArrow.ActionType != "Finished")
            {
                toolIntroDialog.ActionType = "Started";
                UserTutorialDao.Save(toolIntroDialog);
                toolUpgradeButtonArrow.ActionType = "None";
                UserTutorialDao.Save(toolUpgradeButtonArrow);
                toolTypeButtonArrow.ActionType = "None";
                UserTutorialDao.Save(toolTypeButtonArrow);
                toolElementArrow.ActionType = "None";
                UserTutorialDao.Save(toolElementArrow);
                toolConfirmBuyArrow.ActionType = "None";
                UserTutorialDao.Save(toolConfirmBuyArrow);
            }
            
            var gachaRecipeInfoDialog = GetUserTutorial("GachaRecipeInfoDialog");
            var gachaRecipeInfoButtonArrow = GetUserTutorial("GachaRecipeInfoButtonArrow");
            // Like the magic powder group, both steps go back to None.
            if (gachaRecipeInfoDialog.ActionType != "None" && gachaRecipeInfoButtonArrow.ActionType != "Finished")
            {
                gachaRecipeInfoDialog.ActionType = "None";
                UserTutorialDao.Save(gachaRecipeInfoDialog);
                gachaRecipeInfoButtonArrow.ActionType = "None";
                UserTutorialDao.Save(gachaRecipeInfoButtonArrow);
            }
        }

        /// <summary>
        /// Moves a tutorial from None to Started only when its prerequisite is empty or Finished,
        /// saves it, and returns true; in every other case nothing changes and it returns false.
        /// </summary>
        public bool CheckStartTutorial(string tutorialName)
        {
            lock (_tutorialLock)
            {
                var tutorial = GetUserTutorial(tutorialName);
                if (tutorial.ActionType == "None")
                {
                    // string.IsNullOrEmpty covers the first tutorial in the chain, whose
                    // prerequisite is the empty string.
                    if (string.IsNullOrEmpty(tutorial.RequireTutorialName) ||
                        IsTutorialFinished(tutorial.RequireTutorialName))
                    {
                        tutorial.ActionType = "Started";
                        UserTutorialDao.Save(tutorial);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Marks a tutorial Finished, records its stats once, and for certain dialogs tries to
        /// start the step that follows. Calling it on a tutorial that is already Finished does
        /// nothing.
        /// </summary>
        public void CheckFinishTutorial(string tutorialName)
        {
            lock (_tutorialLock)
            {
                var tutorial = GetUserTutorial(tutorialName);
                if (tutorial.ActionType != "Finished")
                {
                    // Recorded stays true after a rewind in InitUserTutorial, so a replayed step
                    // is not tracked a second time.
                    if (!tutorial.Recorded)
                    {
                        // The number is the 1-based position in _userTutorialList, formatted to
                        // three digits; for example the seventh tutorial is reported as "007".
                        var index = _userTutorialList.IndexOf(tutorial) + 1;
                        TrackStats("tutorial_{0}_{1}", string.Empty, index.ToString("D3"), tutorial.TutorialName);
                    }

                    tutorial.Recorded = true;
                    tutorial.ActionType = "Finished";
                    UserTutorialDao.Save(tutorial);

                    switch (tutorialName)
                    {
                        case "IntroDialog2":
                            // CheckStartTutorial takes _tutorialLock again while this thread
                            // already holds it; C# lock is reentrant for the same thread, so this
                            // does not deadlock.
                            CheckStartTutorial("BubbleCookArrow");
                            break;
                        case "RushCookDialog":
                            CheckStartTutorial("BubbleRushArrow");
                            break;
                        case "PreShopDialog":
                            CheckStartTutorial("ShopButtonArrow");
                            break;
                        case "ShopKeeperDialog":
                            CheckStartTutorial("NormalGachaArrow");
                            break;
                        case "PreChallengeDialog":
                            CheckStartTutorial("ChallengeButtonArrow");
                            break;
                        case "MagicPowderDialog":
                            CheckStartTutorial("AddMagicPowderArrow");
                            break;
                        case "ToolIntroDialog":
                            CheckStartTutorial("ToolUpgradeButtonArrow");
                            break;
                        case "GachaRecipeInfoDialog":
                            CheckStartTutorial("GachaRecipeInfoButtonArrow");
                            break;
                    }
                }
            }
        }

        public bool IsTutorialStarted(string tutorialName)
        {
            return GetUserTutorial(tutorialName).ActionType == "Started";
        }

        /// <summary>
        /// With no argument this checks FinishDialog, the step treated here as the end of the
        /// tutorial.
        /// </summary>
        public bool IsTutorialFinished(string tutorialName = "FinishDialog")
        {
            return GetUserTutorial(tutorialName).ActionType == "Finished";
        }

        /// <summary>
        /// True while FinishDialog is not yet Finished, or while any tutorial is in the Started
        /// state, for example a group left running after the main tutorial is finished.
        /// </summary>
        public bool HasTutorialActivated()
        {
            return !IsTutorialFinished() || UserTutorialDict.Values.Any(x => x.ActionType == "Started");
        }

        /// <summary>
        /// Stores the lowest StartDinerLevel among Npc trigger events. LINQ Min throws if there are
        /// no Npc events, and this must run before ticks start, since the NPC countdown compares
        /// against this value.
        /// </summary>
        public void InitUpdateConstraints()
        {
            _NpcAppearDinerLevel = TriggerEventDict.Values.Where(x => x.TriggerEventType == "Npc").Min(x => x.StartDinerLevel);
        }

        /// <summary>
        /// Adds the elapsed time to the session and game clocks, then runs each countdown updater
        /// in a fixed order.
        /// </summary>
        public void UpdateGameProgress(float time)
        {
            // TryEnter does not wait: if another thread holds gameProgressLock, this call returns
            // at once and its time is not added to either clock.
            if (System.Threading.Monitor.TryEnter(gameProgressLock))
            {
                try
                {
                    _currentSessionDuration += time;
                    _currentGameTime += time;

                    UpdateUserDataRemainTime();

                    UpdateUserCookSpotRemainTime();

                    UpdateUserShopGachaRemainTime();

                    UpdateUserBuffRemainTime();

                    UpdatePetCustomizationSpotRemainTime();

                    UpdateUserChefChallengeRecipeRemainTime();

                    UpdateUserEventChallengeRecipeRemainTime();

                    UpdateUserEventSeatRemainTime();

                    UpdateUserStarterPackRemainTime();
                }
                finally
                {
                    // Released in finally so an exception in any updater cannot leave the lock
                    // held and block every later tick.
                    System.Threading.Monitor.Exit(gameProgressLock);
                }
            }
        }

        private void UpdateUserDataRemainTime()
        {
            // Runs only when more than one second has passed since LastUpdateTime, so each call
            // moves the countdowns down by at most one.
            if (_currentGameTime - UserData.LastUpdateTime > 1)
            {
                // A gap of at most 2 seconds advances the mark by exactly 1, keeping steady ticks
                // aligned; a longer gap jumps to the current time and counts as a single second.
                // Example: mark 10, time 11.5 gives 11; time 15 gives 15. The same rule is used by
                // every updater below.
                UserData.LastUpdateTime = _currentGameTime - UserData.LastUpdateTime > 2 ? _currentGameTime : UserData.LastUpdateTime + 1;

                // The NPC countdown runs only once the diner reaches the minimum NPC level and
                // while no NPC is present.
                if (UserData.DinerLevel >= _NpcAppearDinerLevel && UserData.NpcAppearRemainTime > 0 && UserData.CurrentNpc == null)
                {
                    UserData.NpcAppearRemainTime--;
                    if (UserData.NpcAppearRemainTime == 0)
                    {
                        UserData.CurrentNpc = GetRandomNpc();
                        UserData.CurrentNpcId = UserData.CurrentNpc != null ? UserData.CurrentNpc.NpcId : 0;
                        if (UserData.CurrentNpc == null)
                        {
                            // If no NPC could be picked, the countdown restarts at 10 so another
                            // attempt is made about 10 ticks later.
                            UserData.NpcAppearRemainTime = 10;
                        }
                    }
                }

                if (UserData.ShopBuyRefreshRemainTime > 0)
                {
                    UserData.ShopBuyRefreshRemainTime--;
                    if (UserData.ShopBuyRefreshRemainTime == 0)
                    {
                        // The refresh fires only on the step that goes from 1 to 0, because a
                        // countdown already at 0 is skipped.
                        RefreshShop();
                    }
                }

                if (UserData.VideoEventRecoverTime > 0)
                {
                    UserData.VideoEventRecoverTime--;
                }

                if (UserData.VideoRetryRecoverTime > 0)
                {
                    UserData.VideoRetryRecoverTime--;
                }

                if (UserData.ServerEventId > 0)
                {
                    // While a server event is set, the remaining time is taken from
                    // ServerEventService on each tick rather than counted down here.
                    UserData.EventRemainTime = ServerEventService.GetEventRemainTime();
                }

                if (UserData.EventPackRemainTime > 0)
                {
                    UserData.EventPackRemainTime--;
                }

                // UserData is saved on every tick that passes the one-second check, unlike the
                // other updaters, which save less often.
                UserDataDao.Save(UserData);
            }
        }

        private void UpdateUserCookSpotRemainTime()
        {
            lock (_cookLock)
            {
                foreach (var userCookSpot in UserCookSpotList)
                {
                    // Only spots that are cooking with time left are counted down.
                    if (userCookSpot.RemainTime > 0 && userCookSpot.ActionType == "Cook" && _currentGameTime - userCookSpot.LastUpdateTime > 1)
                    {
                        userCookSpot.LastUpdateTime = _currentGameTime - userCookSpot.LastUpdateTime > 2 ? _currentGameTime : userCookSpot.LastUpdateTime + 1;
                        // The rush gem price is computed from the time that will be left after
                        // this step, so the price matches the new RemainTime.
                        userCookSpot.RushGem = GetRushGem(userCookSpot.RemainTime - 1);
                        userCookSpot.RemainTime--;

                        // A finished spot is saved at once. Otherwise the countdown is saved only
                        // when the remaining time is a multiple of 5, so at most four seconds of
                        // progress go unsaved.
                        if (userCookSpot.RemainTime == 0)
                        {
                            userCookSpot.ActionType = "Complete";
                            UserCookSpotDao.Save(userCookSpot);
                        }
                        else if (userCookSpot.RemainTime % 5 == 0)
                        {
                            UserCookSpotDao.Save(userCookSpot);
                        }
                    }
                }
            }
        }

        private void UpdateUserShopGachaRemainTime()
        {
            lock (_gachaLock)
            {
                foreach (var userShopGacha in UserShopGachaDict.Values)
                {
                    // Energy recharges only below MaxEnergy; the timer stops once energy is full.
                    if (userShopGacha.Energy < userShopGacha.MaxEnergy && userShopGacha.EnergyRefreshRemainTime > 0 &&
                        _currentGameTime - userShopGacha.LastUpdateTime > 1)
                    {
                        userShopGacha.LastUpdateTime = _currentGameTime - userShopGacha.LastUpdateTime > 2 ? _currentGameTime : userShopGacha.LastUpdateTime + 1;
                        userShopGacha.EnergyRefreshRemainTime--;
                        if (userShopGacha.EnergyRefreshRemainTime == 0)
                        {
                            userShopGacha.Energy++;
                            // Each full countdown adds one energy and restarts the timer using
                            // this gacha's refresh time.
                            userShopGacha.EnergyRefreshRemainTime = GetShopGachaEnergyRefreshTime(userShopGacha.ShopGachaId);
                            UserShopGachaDao.Save(userShopGacha);
                        }
                        else if (userShopGacha.EnergyRefreshRemainTime % 5 == 0)
                        {
                            UserShopGachaDao.Save(userShopGacha);
                        }
                    }
                }
            }
        }

        private void UpdateUserBuffRemainTime()
        {
            lock (_buffLock)
            {
                foreach (var userBuff in UserBuffList)
                {
                    if (userBuff.RemainTime > 0 && _currentGameTime - userBuff.LastUpdateTime > 1)
                    {
                        userBuff.LastUpdateTime = _currentGameTime - userBuff.LastUpdateTime > 2 ? _currentGameTime : userBuff.LastUpdateTime + 1;
                        userBuff.RemainTime--;

                        // Also true when RemainTime reaches 0, so a buff that runs out is always
                        // saved.
                        if (userBuff.RemainTime % 5 == 0)
                        {
                            UserBuffDao.Save(userBuff);
                        }
                    }
                }
            }
        }

        private void UpdatePetCustomizationSpotRemainTime()
        {
            // A single spot held in PetCustomizationSpot; it is saved on multiples of 5, including
            // on reaching 0.
            if (PetCustomizationSpot.RemainPetWaitTime > 0 && _currentGameTime - PetCustomizationSpot.LastUpdateTime > 1)
            {
                PetCustomizationSpot.LastUpdateTime = _currentGameTime - PetCustomizationSpot.LastUpdateTime > 2 ? _currentGameTime : PetCustomizationSpot.LastUpdateTime + 1;
                PetCustomizationSpot.RemainPetWaitTime--;
                if (PetCustomizationSpot.RemainPetWaitTime % 5 == 0)
                {
                    UserCustomizationSpotDao.Save(PetCustomizationSpot);
                }
            }
        }

        private void UpdateUserChefChallengeRecipeRemainTime()
        {
            foreach (var userChefChallengeRecipe in UserChefChallengeRecipeList)
            {
                if (userChefChallengeRecipe.ShowHintRemainTime > 0 && _currentGameTime - userChefChallengeRecipe.LastUpdateTime > 1)
                {
                    userChefChallengeRecipe.LastUpdateTime = _currentGameTime - userChefChallengeRecipe.LastUpdateTime > 2 ? _currentGameTime : userChefChallengeRecipe.LastUpdateTime + 1;
                    userChefChallengeRecipe.ShowHintRemainTime--;
                    // When the hint timer runs out, the hint is shown only if the recipe exists
                    // and its hint is not already shown.
                    if (userChefChallengeRecipe.ShowHintRemainTime == 0)
                    {
                        var userRecipe = GetUserRecipe(userChefChallengeRecipe.RecipeId);
                        if (userRecipe != null && !userRecipe.ShowHint)
                        {
                            ShowHintUserRecipe(userRecipe);
                        }
                    }
                    else if (userChefChallengeRecipe.ShowHintRemainTime % 5 == 0)
                    {
                        UserChefChallengeRecipeDao.Save(userChefChallengeRecipe);
                    }
                }
            }
        }

        private void UpdateUserEventChallengeRecipeRemainTime()
        {
            foreach (var userEventChallengeRecipe in UserEventChallengeRecipeList)
            {
                if (userEventChallengeRecipe.ShowHintRemainTime > 0 && _currentGameTime - userEventChallengeRecipe.LastUpdateTime > 1)
                {
                    userEventChallengeRecipe.LastUpdateTime = _currentGameTime - userEventChallengeRecipe.LastUpdateTime > 2 ? _currentGameTime : userEventChallengeRecipe.LastUpdateTime + 1;
                    userEventChallengeRecipe.ShowHintRemainTime--;
                    // Same rule as the chef challenge hint, applied to event challenge recipes.
                    if (userEventChallengeRecipe.ShowHintRemainTime == 0)
                    {
                        var userRecipe = GetUserRecipe(userEventChallengeRecipe.RecipeId);
                        if (userRecipe != null && !userRecipe.ShowHint)
                        {
                            ShowHintUserRecipe(userRecipe);
                        }
                    }
                    else if (userEventChallengeRecipe.ShowHintRemainTime % 5 == 0)
                    {
                        UserEventChallengeRecipeDao.Save(userEventChallengeRecipe);
                    }
                }
            }
        }

        private void UpdateUserEventSeatRemainTime()
        {
            foreach (var userEventSeat in UserEventSeatList)
            {
                // Only seats in Cooldown are counted down; reaching 0 hands the seat to
                // CheckUpdateEventSeat.
                if (userEventSeat.RemainTime > 0 && userEventSeat.ActionType == "Cooldown" && _currentGameTime - userEventSeat.LastUpdateTime > 1)
                {
                    userEventSeat.LastUpdateTime = _currentGameTime - userEventSeat.LastUpdateTime > 2 ? _currentGameTime : userEventSeat.LastUpdateTime + 1;
                    userEventSeat.RemainTime--;
                    if (userEventSeat.RemainTime == 0)
                    {
                        CheckUpdateEventSeat(userEventSeat);
                    }
                    else if (userEventSeat.RemainTime % 5 == 0)
                    {
                        UserEventSeatDao.Save(userEventSeat);
                    }
                }
            }
        }

        private void UpdateUserStarterPackRemainTime()
        {
            // Only an Active starter pack with time left counts down; reaching 0 calls
            // TimeoutUserStarterPack with false.
            if (UserStarterPack.ActionType == "Active" && UserStarterPack.ActionRemainTime > 0 && _currentGameTime - UserStarterPack.LastUpdateTime > 1)
            {
                UserStarterPack.LastUpdateTime = _currentGameTime - UserStarterPack.LastUpdateTime > 2 ? _currentGameTime : UserStarterPack.LastUpdateTime + 1;
                UserStarterPack.ActionRemainTime--;
                if (UserStarterPack.ActionRemainTime == 0)
                {
                    TimeoutUserStarterPack(false);
                }
                else if (UserStarterPack.ActionRemainTime % 5 == 0)
                {
                    UserStarterPackDao.Save(UserStarterPack);
                }
            }
        }

        #endregion
    }
}
