/*
 * Manages the diner's timed server events: which event is running, the player's reward level for
 * each event, the event pack offer, and four event seats that each hold a randomly chosen quest,
 * guest and challenge recipes. OnServerEventUpdated is the entry point when the server reports an
 * event. It records the event id, refreshes every seat, and on a change of event resets points and
 * seats, restores the reward level and rearms the event pack products. Static tables and per-user
 * rows are loaded lazily into cached lists on first access; new rows are written through their Dao
 * and also appended to the cached list so the two stay aligned. Random picks order candidates by
 * SecureRandom.value and take the first, yielding null (or 0 for guest ids) when nothing
 * qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using QUARENEX.Business;
using QUARENEX.Models;
using Melsatra;
using UnityEngine;

namespace QUARENEX.Services
{
    public partial class UserService
    {
        #region event property

        /// <summary>
        /// Runs the whole event switch-over; the numbered steps depend on order, since the reward
        /// level must be resolved for the new ServerEventId before NextEventReward is recomputed
        /// and the pack products are rearmed.
        /// </summary>
        public void OnServerEventUpdated(Melsatra.EventService.ServerEventInfo serverEventInfo)
        {
            // The event counts as known only when recipes, recipe pools, tag pools and rewards all
            // have at least one row for its id; a single empty table makes HasServerEventInfo and
            // CanShowEventPack false.
            _hasServerEventInfo = RecipeDict.Values.Any(x => x.EventId == serverEventInfo.EventId)
                               && EventRecipePoolList.Any(x => x.EventId == serverEventInfo.EventId)
                               && EventTagPoolList.Any(x => x.EventId == serverEventInfo.EventId)
                               && EventRewardList.Any(x => x.EventId == serverEventInfo.EventId);

            UserData.ServerEventId = serverEventInfo.EventId;
            // This uses the level still stored for the previous event and is recomputed below once
            // the new event's level is known.
            UserData.NextEventReward = GetEventReward(UserData.ServerEventId, UserData.CurrentEventRewardLevel + 1);
            CheckUpdateAllEventSeat();

            // The switch-over branch runs only when the event is unlocked for this diner and the
            // pack is not yet bound to the current server event.
            if (HasServerEvent() && UserData.EventPackEventId != UserData.ServerEventId)
            {
                // A positive EventPackEventId means an earlier event was in progress, so its
                // reached level is stored before points and seats are wiped.
                if (UserData.EventPackEventId > 0)
                {
                    CheckUpdateUserEventRecord(UserData.EventPackEventId, UserData.CurrentEventRewardLevel);
                    ResetEvent();
                }
                else if (UserEventSeatList.Any(x => x.EventId != UserData.ServerEventId && x.EventSeat.UnlockDinerLevel <= UserData.DinerLevel))
                {
                    // With no pack bound yet, a reset is still needed when an unlocked seat holds
                    // a quest from another event id, so stale quests do not carry into this event.
                    ResetEvent();
                }

                // Reads the stored level for the new event, or creates a record from unlocked
                // customizations/tools; creating one also calls ResetEvent again.
                UserData.CurrentEventRewardLevel = GetUserEventRewardLevel(UserData.ServerEventId);
                UserDataDao.Save(UserData);
                UserData.NextEventReward = GetEventReward(UserData.ServerEventId, UserData.CurrentEventRewardLevel + 1);

                // An Active starter pack stops here, leaving the event pack products untouched.
                if (UserStarterPack.ActionType == "Active")
                {
                    return;
                }

                var starterPackConfig = GetStarterPackConfig(UserStarterPack.StarterPackConfigId);
                if (starterPackConfig == null)
                {
                    return;
                }

                var eventPackConfigList = GetEventPackConfigList(UserData.ServerEventId, UserStarterPack.StarterPackConfigId);
                if (eventPackConfigList.Count == 0)
                {
                    return;
                }

                // Each configured pack product is rearmed: a non-consumable bundle restarts its
                // timer from BundleDuration and is bound to this event, and a consumable gets its
                // purchase count cleared so it can be bought again.
                foreach (var eventPackConfig in eventPackConfigList)
                {
                    var storeProduct = GetStoreProduct(eventPackConfig.StoreProductId);
                    if (!storeProduct.IsConsumable)
                    {
                        UserData.EventPackRemainTime = storeProduct.BundleDuration;
                        UserData.EventPackEventId = UserData.ServerEventId;
                        UserDataDao.Save(UserData);
                    }
                    else
                    {
                        var userStoreProduct = GetUserStoreProduct(eventPackConfig.StoreProductId);
                        userStoreProduct.PurchaseCount = 0;
                        UserStoreProductDao.Save(userStoreProduct);
                    }
                }
            }
            else if (UserData.EventPackEventId > 0) {
                UserData.EventPackEventId = UserData.EventPackEventId;
            }
        }

        public bool HasServerEventInfo()
        {
            return _hasServerEventInfo;
        }

        public bool HasServerEvent()
        {
            // Both conditions are needed: an event id above zero and a diner level at or above the
            // EventUnlockDinerLevel config value, cast to int.
            return
                UserData.ServerEventId > 0 &&
                UserData.DinerLevel >= (int) GetGeneralConfig("EventUnlockDinerLevel");
        }

        public bool CanShowEventPack()
        {
            // The config list is fetched for the pack's event id before the checks, so it is
            // looked up even when the later conditions fail.
            var eventPackConfigList = GetEventPackConfigList(UserData.EventPackEventId, UserStarterPack.StarterPackConfigId);
            // The pack shows only while it is bound to an event, still has time left, and at least
            // one of its products has a purchase count of 0.
            return _hasServerEventInfo 
                    && UserData.EventPackEventId > 0 
                    && UserData.EventPackRemainTime > 0
                    && eventPackConfigList.Any(x => GetUserStoreProduct(x.StoreProductId).PurchaseCount == 0);
        }

        #endregion

        #region UserEventRecord

        [Preload]
        public List<UserEventRecord> UserEventRecordList => _UserEventRecordList ?? (_UserEventRecordList = UserEventRecordDao.GetAll().ToList());

        /// <summary>
        /// Returns the first record with this event id, or null when the player has none.
        /// </summary>
        public UserEventRecord GetUserEventRecord(int eventId)
        {
            return UserEventRecordList.FirstOrDefault(x => x.EventId == eventId);
        }

        /// <summary>
        /// Returns the stored reward level, creating the record on first use for an event.
        /// </summary>
        public int GetUserEventRewardLevel(int eventId)
        {
            var userEventRecord = GetUserEventRecord(eventId);
            // No record means this event was never seen; the level is rebuilt from items the
            // player already owns.
            if (userEventRecord == null)
            {
                int eventRewardLevel = 0; // event reward level start at 1
                // For each reward row of the event, only the first reward of its group is checked;
                // when that customization or tool is unlocked the row's level is taken. A later
                // matching row in list order overwrites an earlier one, e.g. rows at levels 2 and
                // 5 both unlocked give 5.
                foreach (var eventReward in EventRewardList.Where(x => x.EventId == eventId))
                {
                    var rewardList = GetRewardList(eventReward.RewardGroup);
                    var reward = rewardList.First();
                    if (reward.RewardType == "Customization" && GetUserCustomization(reward.RewardReferenceId).IsUnlocked)
                    {
                        eventRewardLevel = eventReward.Level;
                    }
                    else if (reward.RewardType == "Tool" && GetUserTool(reward.RewardReferenceId).IsUnlocked)
                    {
                        eventRewardLevel = eventReward.Level;
                    }
                }

                if (eventRewardLevel > 0) {
                    Debug.Log($"update event reward level by customization/tool");
                }
                userEventRecord = new UserEventRecord() { EventId = eventId, EventRewardLevel = eventRewardLevel };
                UserEventRecordDao.Create(userEventRecord);
                // Appended to the cached list as well as persisted so later lookups find it
                // without reloading.
                UserEventRecordList.Add(userEventRecord);

                // reset event when missed some event update
                ResetEvent();
            }

            return userEventRecord.EventRewardLevel;
        }

        /// <summary>
        /// Stores a reached reward level for an event; zero for either argument is ignored.
        /// </summary>
        public void CheckUpdateUserEventRecord(int eventId, int eventRewardLevel)
        {
            if (eventId == 0 || eventRewardLevel == 0) {
                return;
            }

            var userEventRecord = GetUserEventRecord(eventId);
            if (userEventRecord == null)
            {
                userEventRecord = new UserEventRecord() { EventId = eventId, EventRewardLevel = eventRewardLevel };
                UserEventRecordDao.Create(userEventRecord);
                UserEventRecordList.Add(userEventRecord);
            }
            else if (userEventRecord.EventRewardLevel > eventRewardLevel)
            {
                Debug.LogWarning($"wrong event reward level updated: event = {eventId}, event reward level = {eventRewardLevel}");
            }
            else
            {
                userEventRecord.EventRewardLevel = eventRewardLevel;
                UserEventRecordDao.Save(userEventRecord);
            }
        }

        #endregion

        #region EventSeat

        [Preload]
        public List<EventSeat> EventSeatList => _EventSeatList ?? (_EventSeatList = EventSeatDao.GetAll().ToList());

        /// <summary>
        /// Returns the first static seat row for this seat number, or null.
        /// </summary>
        public EventSeat GetEventSeat(int seat)
        {
            return EventSeatList.FirstOrDefault(x => x.Seat == seat);
        }

        [Preload]
        public List<UserEventSeat> UserEventSeatList
        {
            get
            {
                // On first load each user seat is linked to its static seat row and its current
                // quest, so callers can read EventSeat.UnlockDinerLevel and EventQuest directly.
                if (_UserEventSeatList == null)
                {
                    _UserEventSeatList = UserEventSeatDao.GetAll().ToList();
                    foreach (var x in _UserEventSeatList)
                    {
                        x.EventSeat = GetEventSeat(x.Seat);
                        x.EventQuest = GetEventQuest(x.EventQuestId);
                    }
                }
                return _UserEventSeatList;
            }
        }

        public UserEventSeat GetUserEventSeat(int seat)
        {
            return UserEventSeatList.FirstOrDefault(x => x.Seat == seat);
        }

        /// <summary>
        /// Creates a cooldown row with no event, quest or guest for every static seat the user
        /// lacks; existing rows are left as they are, so repeated calls add nothing.
        /// </summary>
        public void InitUserEventSeat()
        {
            foreach (var eventSeat in EventSeatList)
            {
                var userEventSeat = GetUserEventSeat(eventSeat.Seat);
                if (userEventSeat == null)
                {
                    userEventSeat = new UserEventSeat()
                    {
                        Seat = eventSeat.Seat,
                        EventId = 0,
                        EventQuestId = 0,
                        GuestId = 0,
                        ActionType = "Cooldown",
                        RemainTime = 0,
                        Sequence = 0,
                    };
                    UserEventSeatDao.Create(userEventSeat);
                    UserEventSeatList.Add(userEventSeat);
                    userEventSeat.EventSeat = eventSeat;
                    userEventSeat.EventQuest = null;
                }
            }
        }

        #endregion

        #region EventSequence

        [Preload]
        public List<EventSequence> EventSequenceList => _EventSequenceList ?? (_EventSequenceList = EventSequenceDao.GetAll().ToList());

        /// <summary>
        /// Falls back to sequence 1 of the seat when the requested step has no row, and returns
        /// null only if the seat has no sequence 1 either.
        /// </summary>
        public EventSequence GetEventSequence(int seat, int sequence)
        {
            var eventSequence = EventSequenceList.FirstOrDefault(x => x.Seat == seat && x.Sequence == sequence);
            if (eventSequence != null)
            {
                return eventSequence;
            }
            return EventSequenceList.FirstOrDefault(x => x.Seat == seat && x.Sequence == 1);
        }

        #endregion

        #region EventQuest

        [Preload]
        public List<EventQuest> EventQuestList => _EventQuestList ?? (_EventQuestList = EventQuestDao.GetAll().ToList());
        
        public EventQuest GetEventQuest(int eventQuestId)
        {
            return EventQuestList.FirstOrDefault(x => x.EventQuestId == eventQuestId);
        }

        /// <summary>
        /// Advances the seat's sequence step and picks a random quest of that step's difficulty.
        /// </summary>
        public EventQuest GetNextEventQuest(UserEventSeat userEventSeat)
        {
            // The step is incremented and saved before any quest is chosen, so it stays advanced
            // even when no quest is found.
            userEventSeat.Sequence++;
            var eventSequence = EventSequenceList.FirstOrDefault(x => x.Seat == userEventSeat.Seat && x.Sequence == userEventSeat.Sequence);
            // Past the last defined step the sequence wraps to 1; e.g. with steps 1–3 and Sequence
            // 3, step 4 is missing and Sequence becomes 1.
            if (eventSequence == null)
            {
                userEventSeat.Sequence = 1;
                eventSequence = GetEventSequence(userEventSeat.Seat, userEventSeat.Sequence);
            }
            UserEventSeatDao.Save(userEventSeat);
            // Candidates must belong to the seat, be unlocked at the current diner level, match
            // the difficulty, and differ from the quest the seat already holds, so a seat with a
            // single matching quest gets null.
            return EventQuestList
                .Where(x => 
                    x.Seat == userEventSeat.Seat &&
                    x != userEventSeat.EventQuest &&
                    x.UnlockDinerLevel <= UserData.DinerLevel &&
                    x.Difficulty == eventSequence.Difficulty)
                .OrderBy(x => SecureRandom.value)
                .FirstOrDefault();
        }

        #endregion

        #region EventChallengeRecipe

        [Preload]
        public List<EventChallengeRecipe> EventChallengeRecipeList => _EventChallengeRecipeList ?? (_EventChallengeRecipeList = EventChallengeRecipeDao.GetAll().ToList());

        public EventChallengeRecipe GetEventChallengeRecipe(int eventQuestId, int slot)
        {
            return EventChallengeRecipeList.FirstOrDefault(x => x.EventQuestId == eventQuestId && x.Slot == slot);
        }

        [Preload]
        public List<UserEventChallengeRecipe> UserEventChallengeRecipeList
        {
            get
            {
                if (_UserEventChallengeRecipeList == null)
                {
                    _UserEventChallengeRecipeList = UserEventChallengeRecipeDao.GetAll().ToList();
                    foreach (var x in _UserEventChallengeRecipeList)
                    {
                        x.EventChallengeRecipe = GetEventChallengeRecipe(x.EventQuestId, x.Slot);
                        x.Recipe = GetRecipe(x.RecipeId);
                    }
                }
                return _UserEventChallengeRecipeList;
            }
        }

        /// <summary>
        /// Ensures a row exists for each of 4 seats × 3 slots, 12 in all, creating empty ones with
        /// no quest, recipe or tag.
        /// </summary>
        public void InitUserEventChallengeRecipe()
        {
            for (int seat = 1; seat <= 4; seat++)
            {
                for (int slot = 1; slot <= 3; slot++)
                {
                    var userEventChallengeRecipe = GetUserEventChallengeRecipe(seat, slot);
                    if (userEventChallengeRecipe == null)
                    {
                        userEventChallengeRecipe = new UserEventChallengeRecipe()
                        {
                            Seat = seat,
                            Slot = slot,
                            EventQuestId = 0,
                            RecipeId = 0,
                            TagId = 0
                        };
                        userEventChallengeRecipe.EventChallengeRecipe = null;
                        userEventChallengeRecipe.Recipe = null;
                        UserEventChallengeRecipeDao.Create(userEventChallengeRecipe);
                        // The field is already loaded because GetUserEventChallengeRecipe above
                        // went through the lazy property.
                        _UserEventChallengeRecipeList.Add(userEventChallengeRecipe);
                    }
                }
            }
        }

        public UserEventChallengeRecipe GetUserEventChallengeRecipe(int seat, int slot)
        {
            return UserEventChallengeRecipeList.FirstOrDefault(x => x.Seat == seat && x.Slot == slot);
        }

        public List<UserEventChallengeRecipe> GetUserEventChallengeRecipeList(int seat)
        {
            return UserEventChallengeRecipeList.Where(x => x.Seat == seat).ToList();
        }

        #endregion

        #region EventReward

        [Preload]
        public List<EventReward> EventRewardList => _EventRewardList ?? (_EventRewardList = EventRewardDao.GetAll().ToList());

        /// <summary>
        /// Returns the reward row for an event and level, or null; callers pass current level + 1
        /// to get the next reward.
        /// </summary>
        public EventReward GetEventReward(int eventId, int level)
        {
            return EventRewardList.FirstOrDefault(x => x.EventId == eventId && x.Level == level);
        }

        #endregion

        #region EventRecipePool

        [Preload]
        public List<EventRecipePool> EventRecipePoolList => _EventRecipePoolList ?? (_EventRecipePoolList = EventRecipePoolDao.GetAll().ToList());

        /// <summary>
        /// A null or empty toolType means no tool filter; otherwise the recipe's ToolType must
        /// match exactly. Returns null when no pool row qualifies.
        /// </summary>
        public EventRecipePool GetRandomEventRecipePool(int eventId, string toolType)
        {
            if (!string.IsNullOrEmpty(toolType)) {
                return EventRecipePoolList.Where(x => x.EventId == eventId && x.UnlockDinerLevel <= UserData.DinerLevel && GetRecipe(x.RecipeId).ToolType == toolType)
                    .OrderBy(x => SecureRandom.value)
                    .FirstOrDefault();
            } else {
                return EventRecipePoolList.Where(x => x.EventId == eventId && x.UnlockDinerLevel <= UserData.DinerLevel)
                    .OrderBy(x => SecureRandom.value)
                    .FirstOrDefault();
            }
        }

        #endregion

        #region EventTagPool

        [Preload]
        public List<EventTagPool> EventTagPoolList => _EventTagPoolList ?? (_EventTagPoolList = EventTagPoolDao.GetAll().ToList());

        /// <summary>
        /// Unlike the recipe pool, the tag type filter is always applied, so a null or empty
        /// tagType only matches tags with that value.
        /// </summary>
        public EventTagPool GetRandomEventTagPool(int eventId, string tagType)
        {
            return EventTagPoolList.Where(x => x.EventId == eventId && x.UnlockDinerLevel <= UserData.DinerLevel && GetTag(x.TagId).TagType == tagType)
                .OrderBy(x => SecureRandom.value)
                .FirstOrDefault();
        }

        #endregion

        /// <summary>
        /// Clears event points and the pack binding, then sets every seat back to an empty cooldown
        /// with Sequence 0.
        /// </summary>
        public void ResetEvent()
        {
            Debug.Log($"reset event point/event seat");
            UserData.UserEventPoint = 0;
            UserData.EventPackEventId = 0;
            UserDataDao.Save(UserData);

            foreach (var x in UserEventSeatList)
            {
                x.EventQuest = null;
                x.EventQuestId = 0;
                x.Sequence = 0;
                x.GuestId = 0;
                x.ActionType = "Cooldown";
                x.RemainTime = 0;
                UserEventSeatDao.Save(x);
                // Because RemainTime is now 0 and ActionType is Cooldown, this refill is not
                // blocked by the cooldown check; the seat restarts from sequence step 1.
                CheckUpdateEventSeat(x);
            }
        }

        #region event guest

        /// <summary>
        /// Seats 1 and 2 share one guest list and seats 3 and 4 the other; a pick excludes this
        /// seat's current guest and its partner seat's guest. FirstOrDefault on ints gives 0 when
        /// no guest is left, as does any other seat number.
        /// </summary>
        public int GetEventGuestId(UserEventSeat userEventSeat)
        {
            switch (userEventSeat.Seat)
            {
                case 1:
                    {
                        var otherEventSeat = GetUserEventSeat(2);
                        return _firstGuestList.Where(x => x != userEventSeat.GuestId && x != otherEventSeat.GuestId).OrderBy(x => SecureRandom.value).FirstOrDefault();
                    }
                case 2:
                    {
                        var otherEventSeat = GetUserEventSeat(1);
                        return _firstGuestList.Where(x => x != userEventSeat.GuestId && x != otherEventSeat.GuestId).OrderBy(x => SecureRandom.value).FirstOrDefault();
                    }
                case 3:
                    {
                        var otherEventSeat = GetUserEventSeat(4);
                        return _secondGuestList.Where(x => x != userEventSeat.GuestId && x != otherEventSeat.GuestId).OrderBy(x => SecureRandom.value).FirstOrDefault();
                    }
                case 4:
                    {
                        var otherEventSeat = GetUserEventSeat(3);
                        return _secondGuestList.Where(x => x != userEventSeat.GuestId && x != otherEventSeat.GuestId).OrderBy(x => SecureRandom.value).FirstOrDefault();
                    }
                default:
                    return 0;
            }
        }

        #endregion

        /// <summary>
        /// Refreshes every user seat, but only while an event is unlocked for this diner.
        /// </summary>
        public void CheckUpdateAllEventSeat()
        {
            if (!HasServerEvent())
            {
                return;
            }

            foreach (var userEventSeat in UserEventSeatList)
            {
                CheckUpdateEventSeat(userEventSeat);
            }
        }

        /// <summary>
        /// Gives a seat a new quest when it is unlocked and not cooling down; an Active seat that
        /// already has a quest keeps it.
        /// </summary>
        public void CheckUpdateEventSeat(UserEventSeat userEventSeat)
        {
            if (!HasServerEvent())
            {
                return;
            }

            if (userEventSeat.EventSeat.UnlockDinerLevel > UserData.DinerLevel)
            {
                return;
            }

            if (userEventSeat.ActionType == "Cooldown" && userEventSeat.RemainTime > 0)
            {
                return;
            }

            if(userEventSeat.ActionType == "Active" && userEventSeat.EventQuest != null)
            {
                // An existing quest is kept; only the challenge recipes are refreshed, with 0
                // passed instead of the quest id, and the seat is not saved here.
                UpdateEventChallengeRecipeList(userEventSeat.Seat, 0);
                // can use old eventQuest
                // keep quest
                return;
            }

            userEventSeat.EventQuest = GetNextEventQuest(userEventSeat);
            if (userEventSeat.EventQuest == null)
            {
                // On no quest the seat keeps its previous state, though its sequence step was
                // already advanced and saved by GetNextEventQuest.
                var eventSequence = GetEventSequence(userEventSeat.Seat, userEventSeat.Sequence);

                Debug.LogWarning($"one or less event quest for seat {userEventSeat.Seat} at diner level {UserData.DinerLevel} with difficulty {eventSequence.Difficulty}" );
                return;
            }
            userEventSeat.EventId = UserData.ServerEventId;
            userEventSeat.EventQuestId = userEventSeat.EventQuest.EventQuestId;
            // Runs after the quest is set but while GuestId still holds the previous guest, so
            // that guest is excluded and the seat gets a different one when possible.
            userEventSeat.GuestId = GetEventGuestId(userEventSeat);
            UpdateEventChallengeRecipeList(userEventSeat.Seat, userEventSeat.EventQuestId);
            userEventSeat.ActionType = "Active";
            // The seat is saved only after all its fields are set, marking it Active with the new
            // quest.
            UserEventSeatDao.Save(userEventSeat);
        }
    }
}
