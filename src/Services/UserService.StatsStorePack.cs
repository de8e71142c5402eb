/*
 * Keeps the player's stats, store purchases, starter-pack progress, refunds and trigger-event
 * data, and forwards analytics events through TenjinService. Most data is read once from its DAO
 * into a private backing field through a lazy property, and later calls read and change that same
 * cached object before saving it back. Starter packs move between "Active" and "Cooldown" states.
 * InitUserStarterPack sets up or restores the pack, PurchaseUserStarterPack and
 * TimeoutUserStarterPack end it, and UpdateNextStarterPack follows the config's yes or no link to
 * the next pack. Trigger events are chosen at random from the cached table, with filters on the
 * player's diner level, the NPC, trigger limits and inventory.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QUARENEX.Models;
using QUARENEX.Business;
using Melsatra;

namespace QUARENEX.Services
{
    public partial class UserService
    {
        [Preload]
        public UserStats UserStats
        {
            get
            {
                // Loads once: the first stored row becomes the single stats record. When the table
                // is empty, a record with all counters at zero and all flags false is created and
                // persisted, so callers never get null.
                if (_UserStats == null)
                {
                    _UserStats = UserStatsDao.GetAll().ToList().FirstOrDefault();
                    if (_UserStats == null)
                    {
                        _UserStats = new UserStats();
                        _UserStats.UsedCheat = false;
                        _UserStats.WinFoodQuizCount = 0;
                        _UserStats.UseMagicPowderCount = 0;
                        _UserStats.CookCount = 0;
                        _UserStats.ShinyCookCount = 0;
                        _UserStats.LevelDishCount = 0;
                        _UserStats.FacebookButtonShown = false;
                        _UserStats.FacebookShared = false;
                        UserStatsDao.Create(_UserStats);
                    }
                }
                return _UserStats;
            }
        }

        public void UpdateUsedCheat()
        {
            // Only the first call writes. Later calls find the flag already true and skip the
            // save.
            if (UserStats.UsedCheat == false)
            {
                UserStats.UsedCheat = true;
                UserStatsDao.Save(UserStats);
            }
        }

        public void UpdateWinFoodQuizCount()
        {
            // The increment acts on the cached instance, so the save that follows persists the new
            // count.
            ++UserStats.WinFoodQuizCount;
            UserStatsDao.Save(UserStats);
        }

        public void ResetLevelDishCount()
        {
            // Sets the per-level dish counter back to zero; AddLevelDishCount then counts up from
            // there.
            UserStats.LevelDishCount = 0;
            UserStatsDao.Save(UserStats);
        }

        public void AddLevelDishCount()
        {
            ++UserStats.LevelDishCount;
            UserStatsDao.Save(UserStats);
        }

        public void UpdateFacebookButtonShown()
        {
            // Unlike the counter updates above, this also calls CommitUnitOfWork and
            // CommitDatabase after the save, and does so only the first time the flag flips.
            if (UserStats.FacebookButtonShown == false)
            {
                UserStats.FacebookButtonShown = true;
                UserStatsDao.Save(UserStats);
                CommitUnitOfWork();
                CommitDatabase();
            }
        }

        public void UpdateFacebookShared()
        {
            // Same one-time pattern as UpdateFacebookButtonShown: logs the new value, then commits
            // the unit of work and the database.
            if (UserStats.FacebookShared == false)
            {
                UserStats.FacebookShared = true;
                UserStatsDao.Save(UserStats);
                Debug.Log("FacebookShared: " + UserStats.FacebookShared);
                CommitUnitOfWork();
                CommitDatabase();
            }
        }

        public void CheckUpdateEventLevelStart(int eventId, int level)
        {
            // Records a start time only when the event or level differs from the cached pair.
            // Restarting the same level keeps the first start time and sends no second start
            // event. Example: eventId 12, level 7 is tracked as "event_level_start_12_007" with an
            // empty value.
            if (UserStats.CacheEventId != eventId || UserStats.CacheEventLevel != level)
            {
                UserStats.CacheEventId = eventId;
                UserStats.CacheEventLevel = level;
                UserStats.CacheEventLevelStartTime = ServerEventService.GetCurrentServerTime();
                UserStatsDao.Save(UserStats);
                TrackStats("event_level_start_{0}_{1}", string.Empty, eventId.ToString(), level.ToString("D3"));
            }
        }

        public void CheckUpdateEventLevelFinish(int eventId, int level)
        {
            // Sends a finish event only when the pair matches the one recorded at start. The value
            // is current server time minus the cached start time, so a finish with no matching
            // start is silently dropped.
            if (UserStats.CacheEventId == eventId && UserStats.CacheEventLevel == level)
            {
                var timeDiff = ServerEventService.GetCurrentServerTime() - UserStats.CacheEventLevelStartTime;
                TrackStats("event_level_finish_{0}_{1}", timeDiff.ToString(), eventId.ToString(), level.ToString("D3"));
            }
        }

        public void TrackStats(string statsType, string value = "", string subString1 = "", string subString2 = "")
        {
            // Holds _statsLock for the whole body, so formatting, the TrackEvent call and the
            // stats save run one caller at a time.
            lock (_statsLock)
            {
                // The format placeholders in the key decide how many substrings are used. Keys in
                // this group take only subString1. For example, "buy_tool_{0}" with subString1 "5"
                // becomes "buy_tool_5".
                switch (statsType)
                {
                    case "level_dishcount_{0}":
                    case "level_playtime_{0}":
                    case "level_coinamount_{0}":
                    case "cook_rush_{0}":
                    case "triggerevent_{0}":
                    case "buy_tool_{0}":
                    case "buy_booster_{0}":
                    case "buy_customization_{0}":
                    case "shopgacha_{0}":
                    case "shopgacha_gem_{0}":
                    case "shopgacha_video_{0}":
                    case "starterpack_open_{0}":
                    case "starterpack_close_{0}":
                    case "starterpack_purchaseattempt_{0}":
                    case "starterpack_purchasefail_{0}":
                    case "starterpack_purchasesuccess_{0}":
                        statsType = string.Format(statsType, subString1);
                        // An empty value sends the event with no value argument. Any other value
                        // is passed along as the event's value.
                        if (value != string.Empty)
                        {
                            TenjinService.TrackEvent(statsType, value);
                        }
                        else
                        {
                            TenjinService.TrackEvent(statsType);
                        }
                        break;
                    case "event_level_start_{0}_{1}":
                    case "event_level_finish_{0}_{1}":
                    case "buy_playerskill_{0}_{1}":
                    case "tutorial_{0}_{1}":
                        // Keys with two placeholders take subString1 and subString2 in order.
                        // Example: "tutorial_{0}_{1}" with "2" and "3" becomes "tutorial_2_3".
                        statsType = string.Format(statsType, subString1, subString2);
                        if (value != string.Empty)
                        {
                            TenjinService.TrackEvent(statsType, value);
                        }
                        else
                        {
                            TenjinService.TrackEvent(statsType);
                        }
                        break;
                    // Any other key is sent exactly as given, with no formatting, so a placeholder
                    // in an unlisted key stays literal.
                    default:
                        if (value != string.Empty)
                        {
                            TenjinService.TrackEvent(statsType, value);
                        }
                        else
                        {
                            TenjinService.TrackEvent(statsType);
                        }
                        break;
                }
                // The stats record is saved on every call, even though nothing in this method
                // changes it.
                UserStatsDao.Save(UserStats);
            }
        }

        [Preload]
        public List<StoreProduct> StoreProductList
        {
            get
            {
                // Loaded once from the DAO; later calls return the same list instance.
                if (_StoreProductList == null)
                {
                    _StoreProductList = StoreProductDao.GetAll().ToList();
                }
                return _StoreProductList;
            }
        }

        public StoreProduct GetStoreProduct(int storeProductId)
        {
            // Returns null when no product has that id.
            return StoreProductList.FirstOrDefault(x => x.StoreProductId == storeProductId);
        }

        public StoreProduct GetStoreProductBySku(string sku)
        {
            // Returns null when no product has that SKU.
            return StoreProductList.FirstOrDefault(x => x.Sku == sku);
        }

        public List<StoreProduct> GetNotEnoughGemStoreProductList(string currencyType, int requireAmount)
        {
            // Looks only at products whose StoreType is "Store", and checks only the first reward
            // in each product's reward group; First throws if a group has no rewards. The result
            // holds the first product that pays at least requireAmount of currencyType. It also
            // holds the last "Store" product when that one matches too and was not the first
            // match. So the list has zero, one or two entries.
            var result = new List<StoreProduct>();
            var added = false;
            var storeProductList = StoreProductList.Where(x => x.StoreType == "Store").ToList();
            foreach (var storeProduct in storeProductList)
            {
                var reward = GetRewardList(storeProduct.RewardGroup).First();
                if (reward.RewardType == currencyType && reward.RewardAmount >= requireAmount)
                {
                    if (added == false)
                    {
                        result.Add(storeProduct);
                        added = true;
                    }
                    else if (storeProduct == storeProductList.Last())
                    {
                        result.Add(storeProduct);
                    }
                }
            }
            return result;
        }

        [Preload]
        public List<UserStoreProduct> UserStoreProductList
        {
            get
            {
                // Cached once. InitUserStoreProduct adds new rows to this same list, so lookups
                // through GetUserStoreProduct see them.
                if (_UserStoreProductList == null)
                {
                    _UserStoreProductList = UserStoreProductDao.GetAll().ToList();
                }
                return _UserStoreProductList;
            }
        }

        public UserStoreProduct GetUserStoreProduct(int storeProductId)
        {
            // Returns null when the product has no purchase record yet. InitUserStoreProduct
            // creates the missing records.
            return UserStoreProductList.FirstOrDefault(x => x.StoreProductId == storeProductId);
        }

        public void UpdatePurchaseCount(int storeProductId)
        {
            var userStoreProduct = GetUserStoreProduct(storeProductId);
            // An unknown product id does nothing: no count change and no starter-pack change.
            if (userStoreProduct != null)
            {
                ++userStoreProduct.PurchaseCount;
                UserStoreProductDao.Save(userStoreProduct);

                if (UserStarterPack != null)
                {
                    // When the purchased product is the currently active starter pack, the pack
                    // moves to "Cooldown" and is marked purchased. UpdateNextStarterPack then
                    // follows the config's YesNext link.
                    if (UserStarterPack.StoreProduct != null && UserStarterPack.ActionType == "Active" && UserStarterPack.StoreProduct.StoreProductId == storeProductId)
                    {
                        UserStarterPack.StoreProduct = null;
                        UserStarterPack.ActionRemainTime = 0;
                        UserStarterPack.ActionType = "Cooldown";
                        UserStarterPack.Purchased = true;
                        UserStarterPackDao.Save(UserStarterPack);
                    }
                }
            }
        }

        public void InitUserStoreProduct()
        {
            // Makes sure every store product has a purchase record, starting at count 0. Records
            // that already exist keep their counts. The starter-pack code reads PurchaseCount from
            // these records without a null check, so this needs to run first.
            foreach (var storeProduct in StoreProductList)
            {
                var userStoreProduct = GetUserStoreProduct(storeProduct.StoreProductId);
                if (userStoreProduct == null)
                {
                    userStoreProduct = new UserStoreProduct();
                    userStoreProduct.StoreProductId = storeProduct.StoreProductId;
                    userStoreProduct.PurchaseCount = 0;
                    UserStoreProductDao.Create(userStoreProduct);
                    UserStoreProductList.Add(userStoreProduct);
                }
            }
        }

        [Preload]
        public Dictionary<int, StarterPackConfig> StarterPackConfigDict
        {
            get
            {
                if (_StarterPackConfigDict == null)
                {
                    // Keyed by StarterPackConfigId; ToDictionary throws if two configs share an
                    // id.
                    _StarterPackConfigDict = StarterPackConfigDao.GetAll().ToDictionary(x => x.StarterPackConfigId);
                }
                return _StarterPackConfigDict;
            }
        }

        public StarterPackConfig GetStarterPackConfig(int starterPackConfigId)
        {
            // Returns null for an unknown id, which UpdateNextStarterPack treats as the end of the
            // pack chain.
            if (StarterPackConfigDict.ContainsKey(starterPackConfigId))
            {
                return StarterPackConfigDict[starterPackConfigId];
            }
            return null;
        }

        [Preload]
        public UserStarterPack UserStarterPack
        {
            get
            {
                // Can stay null when no row is stored. InitUserStarterPack is the method that
                // creates the row.
                if (_UserStarterPack == null)
                {
                    _UserStarterPack = UserStarterPackDao.GetAll().ToList().FirstOrDefault();
                }
                return _UserStarterPack;
            }
        }

        public void InitUserStarterPack()
        {
            // First run: starts the first config in the dictionary's enumeration as an active
            // pack, with its product's BundleDuration as the remaining time. AutoPopupShown is set
            // to the opposite of the config's AutoPopup, so a config with AutoPopup false counts
            // as already shown.
            if (UserStarterPack == null)
            {
                var firstStarterPackConfig = StarterPackConfigDict.Values.First();
                var storeProduct = GetStoreProduct(firstStarterPackConfig.StoreProductId);
                _UserStarterPack = new UserStarterPack();
                _UserStarterPack.StarterPackConfigId = firstStarterPackConfig.StarterPackConfigId;
                _UserStarterPack.ActionType = "Active";
                _UserStarterPack.ActionRemainTime = storeProduct.BundleDuration;
                _UserStarterPack.Purchased = false;
                _UserStarterPack.AutoPopupShown = !firstStarterPackConfig.AutoPopup;
                _UserStarterPack.StoreProduct = storeProduct;
                UserStarterPackDao.Create(_UserStarterPack);
            }
            else if (UserStarterPack.ActionType == "Cooldown")
            {
                // A pack in cooldown moves to the next pack in the chain right away.
                UpdateNextStarterPack();
            }
            else
            {
                // An active pack gets its StoreProduct reference looked up again from its config.
                var starterPackConfig = GetStarterPackConfig(_UserStarterPack.StarterPackConfigId);
                if (starterPackConfig != null)
                {
                    var storeProduct = GetStoreProduct(starterPackConfig.StoreProductId);
                    UserStarterPack.StoreProduct = storeProduct;
                }
                else
                {
                    // A stored config id of 0 that matches no config is moved to config 1. The
                    // pack's state is then rebuilt from whether config 1's product has already
                    // been bought. A non-zero unknown id is left as it is.
                    if (UserStarterPack.StarterPackConfigId == 0)
                    {
                        UserStarterPack.StarterPackConfigId = 1;

                        starterPackConfig = GetStarterPackConfig(UserStarterPack.StarterPackConfigId);
                        var starterPackConfigStoreProduct = GetStoreProduct(starterPackConfig.StoreProductId);
                        var userStoreProduct = GetUserStoreProduct(starterPackConfigStoreProduct.StoreProductId);
                        // Never bought: the pack becomes active again with a full BundleDuration.
                        // Already bought: it goes to cooldown and is marked purchased.
                        if (userStoreProduct.PurchaseCount == 0)
                        {
                            UserStarterPack.ActionType = "Active";
                            UserStarterPack.ActionRemainTime = starterPackConfigStoreProduct.BundleDuration;
                            UserStarterPack.Purchased = false;
                            UserStarterPack.AutoPopupShown = !starterPackConfig.AutoPopup;
                            UserStarterPackDao.Save(UserStarterPack);
                            UserStarterPack.StoreProduct = starterPackConfigStoreProduct;
                        }
                        else
                        {
                            UserStarterPack.ActionType = "Cooldown";
                            UserStarterPack.ActionRemainTime = 0;
                            UserStarterPack.Purchased = true;
                            UserStarterPackDao.Save(UserStarterPack);
                        }
                        UserStarterPackDao.Save(UserStarterPack);
                    }
                }
            }
        }

        public void PurchaseUserStarterPack(StoreProduct storeProduct)
        {
            // _starterPackLock keeps purchase and timeout from running over each other on the same
            // pack state.
            lock (_starterPackLock)
            {
                var userStoreProduct = GetUserStoreProduct(storeProduct.StoreProductId);
                // A product already bought at least once returns early, so a repeated purchase
                // call grants no second reward.
                if (userStoreProduct.PurchaseCount > 0)
                {
                    return;
                }

                // UpdatePurchaseCount may already have moved an active pack to cooldown. The lines
                // after it set the same end state whether or not that happened, then
                // EarnRewardGroup hands out the bundle rewards.
                UpdatePurchaseCount(storeProduct.StoreProductId);
                EarnRewardGroup(storeProduct.RewardGroup, true);
                UserStarterPack.StoreProduct = null;
                UserStarterPack.ActionRemainTime = 0;
                UserStarterPack.ActionType = "Cooldown";
                UserStarterPack.Purchased = true;
                UserStarterPackDao.Save(UserStarterPack);
            }
        }

        public void TimeoutUserStarterPack(bool updateNextPack = false)
        {
            lock (_starterPackLock)
            {
                // Only an active pack is expired. Purchased is left unchanged, so a pack that was
                // not bought later takes the config's NoNext link. The change is committed at
                // once.
                if (UserStarterPack.ActionType == "Active")
                {
                    UserStarterPack.StoreProduct = null;
                    UserStarterPack.ActionType = "Cooldown";
                    UserStarterPack.ActionRemainTime = 0;
                    UserStarterPackDao.Save(UserStarterPack);
                    CommitUnitOfWork();
                    CommitDatabase();
                }

                // When asked, moves on to the next pack while still holding the lock, even if the
                // pack was already in cooldown.
                if (updateNextPack == true)
                {
                    UpdateNextStarterPack();
                }
            }
        }

        public void ReadUserStarterPack()
        {
            // Marks the auto popup as seen, once. This calls CommitUnitOfWork but not
            // CommitDatabase.
            if (UserStarterPack.AutoPopupShown == false)
            {
                UserStarterPack.AutoPopupShown = true;
                UserStarterPackDao.Save(UserStarterPack);
                CommitUnitOfWork();
            }
        }

        public void UpdateNextStarterPack()
        {
            // An unknown current config leaves the pack unchanged.
            var starterPackConfig = GetStarterPackConfig(UserStarterPack.StarterPackConfigId);
            if (starterPackConfig != null)
            {
                // A pack counts as bought if the flag is set or its product's PurchaseCount is
                // above zero. Bought packs follow YesNextStarterPackConfigId; packs that were not
                // bought follow NoNextStarterPackConfigId.
                if (UserStarterPack.Purchased == true || GetUserStoreProduct(starterPackConfig.StoreProductId).PurchaseCount > 0)
                {
                    Debug.Log("purchased starter pack " + starterPackConfig.StoreProductId);
                    starterPackConfig = GetStarterPackConfig(starterPackConfig.YesNextStarterPackConfigId);
                }
                else
                {
                    Debug.Log("timeout starter pack " + starterPackConfig.StoreProductId);
                    starterPackConfig = GetStarterPackConfig(starterPackConfig.NoNextStarterPackConfigId);
                }

                // A next id with no config logs a message and leaves the pack state, including its
                // config id, unchanged.
                if (starterPackConfig != null)
                {
                    UserStarterPack.StarterPackConfigId = starterPackConfig.StarterPackConfigId;
                    var storeProduct = GetStoreProduct(starterPackConfig.StoreProductId);
                    // When the next pack's product was already bought, it is put straight into
                    // cooldown and marked purchased. The following UpdateNextStarterPack call then
                    // takes its YesNext link, so repeated calls walk past packs the player already
                    // owns.
                    if (GetUserStoreProduct(storeProduct.StoreProductId).PurchaseCount == 0)
                    {
                        UserStarterPack.ActionType = "Active";
                        UserStarterPack.ActionRemainTime = storeProduct.BundleDuration;
                        UserStarterPack.Purchased = false;
                        // StoreProduct is assigned after the save, as in InitUserStarterPack.
                        UserStarterPack.AutoPopupShown = !starterPackConfig.AutoPopup;
                        UserStarterPackDao.Save(UserStarterPack);
                        UserStarterPack.StoreProduct = storeProduct;
                    }
                    else
                    {
                        UserStarterPack.ActionType = "Cooldown";
                        UserStarterPack.ActionRemainTime = 0;
                        UserStarterPack.Purchased = true;
                        UserStarterPackDao.Save(UserStarterPack);
                    }
                }
                else
                {
                    Debug.Log("no next starter pack available");
                }
            }
        }

        [Preload]
        public List<EventPackConfig> EventPackConfigList
        {
            get
            {
                if (_EventPackConfigList == null)
                {
                    // Cached once; the two lookups below filter this same list.
                    _EventPackConfigList = EventPackConfigDao.GetAll().ToList();
                }
                return _EventPackConfigList;
            }
        }

        public List<EventPackConfig> GetEventPackConfigList(int eventId, int starterPackConfigId)
        {
            // Returns every event pack tied to this event that is offered while the player's
            // current starter pack config matches starterPackConfigId. Returns an empty list when
            // none match.
            return EventPackConfigList.Where(x => x.EventId == eventId && x.CurrentStarterPackConfigId == starterPackConfigId).ToList();
        }

        public bool IsEventPackCustomization(Customization customization)
        {
            // The customization's UnlockReferenceId is matched against EventId. The method returns
            // true as soon as any of those event packs has a "Customization" reward whose
            // reference id is this customization.
            var eventPackConfigList = EventPackConfigList.Where(x => x.EventId == customization.UnlockReferenceId).ToList();
            foreach (var eventPackConfig in eventPackConfigList)
            {
                var storeProduct = GetStoreProduct(eventPackConfig.StoreProductId);
                var rewardList = GetRewardList(storeProduct.RewardGroup);
                if (rewardList.Any(x => x.RewardType == "Customization" && x.RewardReferenceId == customization.CustomizationId))
                {
                    return true;
                }
            }
            return false;
        }

        [Preload]
        public List<UserRefund> UserRefundList
        {
            get
            {
                // Refund rows are reused as slots. A row whose RefundType is empty and whose
                // RefundReferenceId is 0 has already been applied.
                if (_UserRefundList == null)
                {
                    _UserRefundList = UserRefundDao.GetAll().ToList();
                }
                return _UserRefundList;
            }
        }

        public List<UserRefund> GetUserRefundList()
        {
            // Returns only pending refunds: a type is set and the reference id is positive.
            return UserRefundList.Where(x => x.RefundType != string.Empty && x.RefundReferenceId > 0).ToList();
        }

        public void AddToUserRefund(string refundType, int refundReferenceId)
        {
            // Refills the first free slot, one with RefundReferenceId 0. A new row is created and
            // added to the cache only when there is no free slot.
            var userRefund = UserRefundList.FirstOrDefault(x => x.RefundReferenceId == 0);
            if (userRefund == null)
            {
                userRefund = new UserRefund();
                userRefund.RefundType = refundType;
                userRefund.RefundReferenceId = refundReferenceId;
                UserRefundDao.Create(userRefund);
                UserRefundList.Add(userRefund);
            }
            else
            {
                userRefund.RefundType = refundType;
                userRefund.RefundReferenceId = refundReferenceId;
                UserRefundDao.Save(userRefund);
            }
            UpdateHasUserRefund();
        }

        public void ApplyUserRefund(UserRefund userRefund)
        {
            // Gives back the currency the item's unlock cost: Tool uses UnlockRequireAmount and
            // Customization uses UnlockCurrencyAmount. Any other type pays nothing but is still
            // cleared below.
            switch (userRefund.RefundType)
            {
                case "Tool":
                    var tool = GetTool(userRefund.RefundReferenceId);
                    EarnCurrency(tool.UnlockType, tool.UnlockRequireAmount);
                    break;
                case "Customization":
                    var customization = GetCustomization(userRefund.RefundReferenceId);
                    EarnCurrency(customization.UnlockType, customization.UnlockCurrencyAmount);
                    break;
            }
            // Clearing the type and id turns the row back into a free slot for AddToUserRefund and
            // removes it from GetUserRefundList.
            userRefund.RefundType = string.Empty;
            userRefund.RefundReferenceId = 0;
            UserRefundDao.Save(userRefund);
            UpdateHasUserRefund();
        }

        public void UpdateHasUserRefund()
        {
            // The flag is true exactly when at least one refund is pending, using the same rule as
            // GetUserRefundList.
            UserData.HasUserRefund = UserRefundList.Any(x => x.RefundType != string.Empty && x.RefundReferenceId > 0);
        }

        public void UpdateHasServerMail(bool flag, bool requestServer = false)
        {
            // With requestServer set, the flag argument is ignored. HasServerMail is updated only
            // when GetMailList calls back, to true if the server returned any mail.
            if (requestServer)
            {
                ServerMailService.GetMailList(mailInfoList =>
                {
                    UserData.HasServerMail = mailInfoList.Count > 0;
                }, false);
            }
            else
            {
                UserData.HasServerMail = flag;
            }
        }

        [Preload]
        public Dictionary<int, TriggerEvent> TriggerEventDict
        {
            get
            {
                if (_TriggerEventDict == null)
                {
                    // Keyed by TriggerEventId; ToDictionary throws if two events share an id.
                    _TriggerEventDict = TriggerEventDao.GetAll().ToDictionary(x => x.TriggerEventId);
                }
                return _TriggerEventDict;
            }
        }

        public TriggerEvent GetTriggerEvent(int triggerEventId)
        {
            if (TriggerEventDict.ContainsKey(triggerEventId))
            {
                return TriggerEventDict[triggerEventId];
            }
            return null;
        }

        public TriggerEvent GetRandomTriggerEvent(string triggerEventType, int npcId = 0)
        {
            // The two branches differ only in that this one also requires the event's NpcId to
            // equal npcId. With npcId 0 or less, events of any NPC can be picked.
            if (npcId > 0)
            {
                var triggerEventList = new List<TriggerEvent>();
                // Video events are tried only while VideoEventRecoverTime is 0. Candidates must
                // match the type, fall inside the inclusive diner-level range and pass
                // CanTriggerEvent. Sorting by a random key and taking the first gives a random
                // pick.
                if (UserData.VideoEventRecoverTime == 0)
                {
                    triggerEventList = TriggerEventDict.Values.Where(x => x.TriggerEventType == triggerEventType
                                                                     && x.InputType == "Video"
                                                                     && x.NpcId == npcId
                                                                     && x.StartDinerLevel <= UserData.DinerLevel
                                                                     && UserData.DinerLevel <= x.EndDinerLevel
                                                                     && CanTriggerEvent(x))
                                                          .OrderBy(x => SecureRandom.value).ToList();
                }
                // No video candidate, or video still recovering, falls back to the non-video
                // events with the same filters.
                if (triggerEventList.Count == 0)
                {
                    triggerEventList = TriggerEventDict.Values.Where(x => x.TriggerEventType == triggerEventType
                                                                     && x.InputType != "Video"
                                                                     && x.NpcId == npcId
                                                                     && x.StartDinerLevel <= UserData.DinerLevel
                                                                     && UserData.DinerLevel <= x.EndDinerLevel
                                                                     && CanTriggerEvent(x))
                                                          .OrderBy(x => SecureRandom.value).ToList();
                }
                else
                {
                    // A video candidate exists and will be returned, so ResetVideoEventRecoverTime
                    // is called. After that the recover time is no longer guaranteed to be 0 on
                    // the next call.
                    ResetVideoEventRecoverTime();
                }
                // Null when no event passes the filters.
                return triggerEventList.FirstOrDefault();
            }
            else
            {
                var triggerEventList = new List<TriggerEvent>();
                if (UserData.VideoEventRecoverTime == 0)
                {
                    triggerEventList = TriggerEventDict.Values.Where(x => x.TriggerEventType == triggerEventType
                                                                     && x.InputType == "Video"
                                                                     && x.StartDinerLevel <= UserData.DinerLevel
                                                                     && UserData.DinerLevel <= x.EndDinerLevel
                                                                     && CanTriggerEvent(x))
                                                          .OrderBy(x => SecureRandom.value).ToList();
                }
                if (triggerEventList.Count == 0)
                {
                    triggerEventList = TriggerEventDict.Values.Where(x => x.TriggerEventType == triggerEventType
                                                                     && x.InputType != "Video"
                                                                     && x.StartDinerLevel <= UserData.DinerLevel
                                                                     && UserData.DinerLevel <= x.EndDinerLevel
                                                                     && CanTriggerEvent(x))
                                                          .OrderBy(x => SecureRandom.value).ToList();
                }
                else
                {
                    ResetVideoEventRecoverTime();
                }
                return triggerEventList.FirstOrDefault();
            }
        }

        public bool CanTriggerEvent(TriggerEvent triggerEvent)
        {
            // A positive RewardTriggerCount is a cap on how many times the player can trigger the
            // event. A RewardTriggerCount of 0 means no cap. GetUserTriggerEvent's result is used
            // without a null check.
            if (triggerEvent.RewardTriggerCount > 0)
            {
                var userTriggerEvent = GetUserTriggerEvent(triggerEvent.TriggerEventId);
                if (userTriggerEvent.TriggerCount >= triggerEvent.RewardTriggerCount)
                {
                    return false;
                }
            }
            var triggerEventCharacterList = GetTriggerEventCharacterList(triggerEvent.TriggerEventId);
            // Events that include a "Pet" character need a customization placed in the
            // "KitchenPet" spot.
            if (triggerEventCharacterList.Any(x => x.CharacterType == "Pet"))
            {
                var userCustomizationSpot = GetUserCustomizationSpot("KitchenPet");
                if (userCustomizationSpot.Customization == null)
                {
                    return false;
                }
            }
            switch (triggerEvent.InputType)
            {
                case "Ingredient":
                    // Ingredient events need at least one ingredient with a quantity above zero.
                    // All other input types pass.
                    return UserIngredientList.Any(x => x.Quantity > 0);
                default:
                    return true;
            }
        }

        public bool HasAvailableEvent(int npcId)
        {
            // NPC id 4 is the only id checked here; every other id returns true without looking at
            // the table.
            switch (npcId)
            {
                case 4:
                    foreach (var triggerEvent in TriggerEventDict.Values.Where(x => x.NpcId == npcId))
                    {
                        // NPC 4 has an available event if at least one of its events has no cap
                        // (RewardTriggerCount 0) or has been triggered fewer times than its cap.
                        // If it has none, this returns false.
                        if (triggerEvent.RewardTriggerCount == 0)
                        {
                            return true;
                        }
                        else
                        {
                            var userTriggerEvent = GetUserTriggerEvent(triggerEvent.TriggerEventId);
                            if (userTriggerEvent.TriggerCount < triggerEvent.RewardTriggerCount)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
            }
            return true;
        }

        [Preload]
        public List<TriggerEventOption> TriggerEventOptionList
        {
            get
            {
                if (_TriggerEventOptionList == null)
                {
                    _TriggerEventOptionList = TriggerEventOptionDao.GetAll().ToList();
                }
                return _TriggerEventOptionList;
            }
        }

        public TriggerEventOption GetTriggerEventOption(string optionType, int triggerEventId)
        {
            // Returns the first option matching both type and event, or null.
            return TriggerEventOptionList.FirstOrDefault(x => x.OptionType == optionType && x.TriggerEventId == triggerEventId);
        }

        [Preload]
        public List<TriggerEventScene> TriggerEventSceneList
        {
            get
            {
                if (_TriggerEventSceneList == null)
                {
                    _TriggerEventSceneList = TriggerEventSceneDao.GetAll().ToList();
                }
                return _TriggerEventSceneList;
            }
        }

        public List<TriggerEventScene> GetTriggerEventSceneList(int triggerEventId)
        {
            // Returns all scenes for the event in cached-list order; the list is empty when there
            // are none.
            return TriggerEventSceneList.Where(x => x.TriggerEventId == triggerEventId).ToList();
        }

        [Preload]
        public List<TriggerEventCharacter> TriggerEventCharacterList
        {
            get
            {
                if (_TriggerEventCharacterList == null)
                {
                    // Cached once; CanTriggerEvent reads it through GetTriggerEventCharacterList
                    // to check for pet characters.
                    _TriggerEventCharacterList = TriggerEventCharacterDao.GetAll().ToList();
                }
                return _TriggerEventCharacterList;
            }
        }
    }
}
