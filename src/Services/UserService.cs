/*
 * Keeps two lazily loaded caches for this partial class: the achievement definitions and the
 * player's achievement progress. Each progress entry is linked to the definition of the next tier
 * it can reach. Entries that match no definition are dropped from the cache. The remaining fields
 * hold the lookup caches, service references, lock objects and cheat flags used by the other parts
 * of the class.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using SQLite4Unity3d;
using QUARENEX.Business;
using QUARENEX.Models;
using QUARENEX.Managers;
using System.Reflection;
using QUARENEX.Services;

using DG.Tweening;

namespace QUARENEX.Services
{
    public partial class UserService
    {
        /// <summary>
        /// Lock object set aside for achievement data, separate from the other lock objects
        /// declared below.
        /// </summary>
        private object _achievementLock = new object();
        /// <summary>
        /// Backing field for AchievementList; stays null until the first read.
        /// </summary>
        List<Achievement> _AchievementList;
		[Preload]
        public List<Achievement> AchievementList
        {
            get 
            {
                // The DAO is queried only on the first read. Later reads return the same list
                // instance, so changes made to that list persist for the life of this service.
                if (_AchievementList == null)
                    _AchievementList = AchievementDao.GetAll().ToList();
                
                return _AchievementList;
            }
        }

        /// <summary>
        /// Looks for an exact match on type and level first. If there is none, it falls back to the
        /// row one level lower. For example, asking for level 5 when only levels 1–4 exist returns
        /// the level 4 row. If neither level exists, it returns null.
        /// </summary>
        public Achievement GetAchievement(string achievementType, int level)
        {
            Achievement achievement = AchievementList.FirstOrDefault(x => x.AchievementType == achievementType && x.Level == level);
            if (achievement != null)
                return achievement;

            // The fallback goes back only one level: a request for level 6 with only levels 1–4
            // defined returns null.
            return AchievementList.FirstOrDefault(x => x.AchievementType == achievementType && x.Level == (level - 1));
        }

        /// <summary>
        /// Backing field for UserAchievementList; null until the first read, then filled and
        /// filtered once.
        /// </summary>
        List<UserAchievement> _UserAchievementList;
        [Preload]
        public List<UserAchievement> UserAchievementList
        {
            get
            {
                if (_UserAchievementList == null)
                {
                    // Each stored row is linked to a definition and then filtered before the list
                    // is returned, so callers see only entries that have a linked Achievement.
                    _UserAchievementList = UserAchievementDao.GetAll().ToList();
                    // Unmatched rows are collected first and removed after the loop, because
                    // removing them from _UserAchievementList during the foreach would invalidate
                    // the enumerator.
                    var removeList = new List<UserAchievement>();
                    foreach (var item in _UserAchievementList)
                    {
                        // This asks for the next tier (Level + 1), and GetAchievement's fallback
                        // also accepts the current level. Example: a level 3 entry gets the level
                        // 4 definition, or the level 3 one if no level 4 exists. It is removed
                        // only when neither exists.
                        item.Achievement = GetAchievement(item.AchievementType, item.Level + 1);
                        if (item.Achievement == null)
                            removeList.Add(item);
                    }

                    // Logged on every first load, including when the count is zero.
                    Debug.LogWarning("!!!!!!! achievement remove count: " + removeList.Count);
                    if (removeList.Count > 0)
                    {
                        foreach (var item in removeList)
                        {
                            _UserAchievementList.Remove(item);
                        }
                    }
                }

                return _UserAchievementList;
            }
        }

        /// <summary>
        /// Exact match on type and level only, with no fallback to a lower level. It returns null
        /// when the filtered cache has no such entry.
        /// </summary>
        public UserAchievement GetUserAchievement(string achievementType, int level)
        {
            return UserAchievementList.FirstOrDefault(x => x.AchievementType == achievementType && x.Level == level);
        }

        List<Booster> _BoosterList;

        List<Buff> _BuffList;
        private object _buffLock = new object();

        List<UserBuff> _UserBuffList;

        Dictionary<int, Npc> _NpcDict;
        /// <summary>
        /// Starts empty rather than null, unlike most of the caches here.
        /// </summary>
        List<int> _ignoreRecipeList = new List<int>();

        int _previousNpcId;

        List<ChefChallengeRecipe> _ChefChallengeRecipeList;
        /// <summary>
        /// Public constant fixed at nine, visible outside the class.
        /// </summary>
        public const int CHEF_CHALLENGE_RECIPE_COUNT = 9;
        List<UserChefChallengeRecipe> _UserChefChallengeRecipeList;

        TenjinService _TenjinService;
        Melsatra.AdsService.IAdsService _AdsService;
        IAPService _IAPService;
        SocialService _SocialService;
        QUARENEXFacebookService _FacebookService;
        ServerMailService _ServerMailService;
        SoundManager _SoundManager;

        Melsatra.Data.IUnitOfWork _UnitOfWork;
        SQLiteConnection _Connection;

        /// <summary>
        /// Separate lock objects exist for database, data and save work, so each can be held
        /// without blocking the others.
        /// </summary>
        private object _dbLock = new object();
        private object _dataLock = new object();
        private object _saveLock = new object();

        /// <summary>
        /// Reflection metadata for properties, kept next to the properties marked with the Preload
        /// attribute above.
        /// </summary>
        List<PropertyInfo> _PreloadPropertyList;

        UserData _UserData;
        
        Dictionary<int, Customization> _CustomizationDict;
        Dictionary<int, UserCustomization> _UserCustomizationDict;
        List<UserCustomizationSpot> _UserCustomizationSpotList;

        UserCustomizationSpot _PetCustomizationSpot;

        /// <summary>
        /// Two fixed sets of six ids each, one starting at 101 and one at 201.
        /// </summary>
        List<int> _firstGuestList = new List<int>() { 101, 102, 103, 104, 105, 106};
        List<int> _secondGuestList = new List<int>() { 201, 202, 203, 204, 205, 206};

        /// <summary>
        /// Both answer lists start empty rather than null.
        /// </summary>
        List<UserRecipe> _correctAnswerList = new List<UserRecipe>();
        List<UserRecipe> _wrongAnswerList = new List<UserRecipe>();

        ServerEventService _ServerEventService;
        bool _hasServerEventInfo;

        List<UserEventRecord> _UserEventRecordList;

        List<EventSeat> _EventSeatList;
        List<UserEventSeat> _UserEventSeatList;

        List<EventSequence> _EventSequenceList;

        List<EventQuest> _EventQuestList;

        List<EventChallengeRecipe> _EventChallengeRecipeList;
        List<UserEventChallengeRecipe> _UserEventChallengeRecipeList;

        List<EventReward> _EventRewardList;

        List<EventRecipePool> _EventRecipePoolList;
        List<EventTagPool> _EventTagPoolList;

        List<FoodQuizConfig> _FoodQuizConfigList;

        List<RecipeText> _RecipeTextList;
        RecipeText _recipeText;

        List<TriggerEventText> _TriggerEventTextList;
        TriggerEventText _triggerEventText;

        Dictionary<string, TutorialText> _TutorialTextDict;
        Dictionary<string, UIText> _UITextDict;
        List<OtherText> _OtherTextList;
        OtherText _otherText;

        /// <summary>
        /// The language code starts as "EN" until something else assigns it.
        /// </summary>
        string _CurrentLanguage = "EN";

        List<ScheduleNotificationText> _ScheduleNotificationTextList;
        ScheduleNotificationText _scheduleNotificationText;

        Dictionary<int, DinerLevel> _DinerLevelDict;
        Dictionary<int, InventoryLevel> _InventoryLevelDict;
        Dictionary<string, GeneralConfig> _GeneralConfigDict;

        List<RushGemConfig> _RushGemConfigList;

        /// <summary>
        /// The cheat flags default to false. The cheat trigger event id starts at 1.
        /// </summary>
        bool _CheatBuyIAP;
        bool _CheatSkipVideo;
        bool _CheatForceShiny;
        bool _CheatShowHint;
        int _CheatTriggerEventId = 1;

        List<TriggerEvent> _triggerEventList;
        bool _CheatEventSeatCooldown;

        Dictionary<int, Tag> _TagDict;
        Dictionary<int, UserTag> _UserTagDict;
        Dictionary<int, TagGroupConfig> _TagGroupConfigDict;

        List<RecipeRating> _RecipeRatingList;

        List<IngredientGroupConfig> _IngredientGroupConfigList;
        Dictionary<int, Recipe> _RecipeDict;

        Dictionary<int, UserRecipe> _UserRecipeDict;

        List<ToolConfig> _ToolConfigList;
        Dictionary<int, Tool> _ToolDict;
        Dictionary<int, UserTool> _UserToolDict;
        List<UserToolSpot> _UserToolSpotList;

        List<CookSpot> _CookSpotList;
        List<UserCookSpot> _UserCookSpotList;

        int _RecipePoolMaxGachaCount;

        List<MagicPowderEffect> _MagicPowderEffectList;
        List<Reward> _RewardList;
        List<Ingredient> _IngredientList;
        List<UserIngredient> _UserIngredientList;
        Dictionary<int, ShopGacha> _ShopGachaDict;
        Dictionary<int, UserShopGacha> _UserShopGachaDict;
        List<ShopGachaConfig> _ShopGachaConfigList;
        List<ShopGachaBonus> _ShopGachaBonusList;
        /// <summary>
        /// Public fields, so other classes can read and write them directly.
        /// </summary>
        public int BonusShopGachaStep;
        public float RefreshTimeBuff;
        List<ShopBuyConfig> _ShopBuyConfigList;
        List<ShopSlot> _ShopSlotList;
        List<UserShopSlot> _UserShopSlotList;
        Dictionary<int, PlayerSkill> _PlayerSkillDict;
        List<PlayerSkillLevel> _PlayerSkillLevelList;

        Dictionary<int, UserPlayerSkill> _UserPlayerSkillDict;

        Dictionary<string, UserFirstOpen> _UserFirstOpenDict;

        private UserStats _UserStats;
        List<StoreProduct> _StoreProductList;
        List<UserStoreProduct> _UserStoreProductList;

        Dictionary<int, StarterPackConfig> _StarterPackConfigDict;
        UserStarterPack _UserStarterPack;
        List<EventPackConfig> _EventPackConfigList;
        List<UserRefund> _UserRefundList;


        Dictionary<int, TriggerEvent> _TriggerEventDict;
        List<TriggerEventOption> _TriggerEventOptionList;
        List<TriggerEventScene> _TriggerEventSceneList;
        List<TriggerEventCharacter> _TriggerEventCharacterList;
        Dictionary<int, UserTriggerEvent> _UserTriggerEventDict;

        List<UserTutorial> _userTutorialList;

        Dictionary<string, UserTutorial> _UserTutorialDict;

        /// <summary>
        /// Further lock objects, one for each area of game logic, letting cooking, gacha, shop,
        /// stats, starter pack, tutorial and progress work be guarded separately.
        /// </summary>
        object _cookLock = new object();
        object _gachaLock = new object();
        object _shopLock = new object();
        object _statsLock = new object();
        object _starterPackLock = new object();
        object _tutorialLock = new object();
        object gameProgressLock = new object();

        int _NpcAppearDinerLevel;

        /// <summary>
        /// Session duration and game time start at zero.
        /// </summary>
        float _currentSessionDuration;
        float _currentGameTime;
    }
}
