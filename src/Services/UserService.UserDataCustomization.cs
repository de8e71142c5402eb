/*
 * Keeps the player's profile record, currencies, diner level progression and owned decorations in
 * lazily loaded caches, and writes most changes straight back through the matching DAO. Properties
 * marked Preload are found by reflection, and PreloadAsync runs their getters one by one so the
 * caches fill during loading instead of on first use. UserData is built once, either from the
 * stored row or as a new row seeded from general config. The currency, NPC and timer methods all
 * change and save that same instance. Customization rows are joined to their definitions and
 * equipped into one spot per customization type, and they drive bonuses, pet timers and
 * achievement counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using QUARENEX.Models;
using QUARENEX.Business;
using Melsatra;
using Melsatra.EventService;

namespace QUARENEX.Services {
  public partial class UserService {

    /// <summary>
    /// Collects, once, every public or non-public instance property of the runtime type that
    /// carries PreloadAttribute, sorted by name, so preload order is alphabetical; among the
    /// properties here CustomizationDict loads before UserCustomizationDict, which would pull it in
    /// through GetCustomization anyway.
    /// </summary>
    protected List<PropertyInfo> PreloadPropertyList {
      get {
        if (_PreloadPropertyList == null) {
          _PreloadPropertyList = GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
            .OrderBy(x => x.Name).Where(x => x.GetCustomAttributes(true).Any(attribute => attribute is Models.PreloadAttribute)).ToList();
        }
        return _PreloadPropertyList;
      }
    }

    /// <summary>
    /// Runs each preload getter in turn and yields progress as a float before each step, then 1 at
    /// the end. With four properties it yields 0, 0.25, 0.5, 0.75 and 1; with none it yields only
    /// 1. The getter result is discarded because each getter fills its own backing field.
    /// </summary>
    public IEnumerator PreloadAsync() {
      var i = 0;
      var total = PreloadPropertyList.Count;
      while (i < total) {
        var property = PreloadPropertyList[i];
        // true asks for the getter even when it is non-public, matching the NonPublic flag used
        // when the list was built.
        var method = property.GetGetMethod(true);
        method.Invoke(this, null);
        yield return (float)i / total;
        i += 1;
      }
      yield return 1f;
    }

    /// <summary>
    /// Loaded once and cached; every other member here works on this one instance, so a change made
    /// through it is stored only when a DAO save follows.
    /// </summary>
    [Models.Preload]
    public Business.UserData UserData {
      get {
        if (_UserData == null) {
          // Only the first stored row is used; when the table is empty a fresh profile is seeded
          // from general config values and created in storage.
          _UserData = UserDataDao.GetAll().ToList().FirstOrDefault();
          if (_UserData == null) {
            // Inited starts false so CheckFirstLaunch treats this profile as a first launch;
            // DinerLevel and InventoryLevel start at 1.
            _UserData = new Business.UserData {
              Name = string.Empty,
              Gender = string.Empty,
              UserCoin = (int)GetGeneralConfig("InitialCoin"),
              UserGem = (int)GetGeneralConfig("InitialGem"),
              UserCash = (int)GetGeneralConfig("InitialCash"),
              DinerLevel = 1,
              ShopBuyRefreshRemainTime = (int)GetGeneralConfig("ShopBuyRefreshTime"),
              UserMagicPowder = (int)GetGeneralConfig("InitialMagicPowder"),
              InventoryLevel = 1,
              NextShinyRemainCount = GetNextShinyRemainCount(),
              NpcAppearRemainTime = (int)GetGeneralConfig("NpcAppearRefreshTime"),
              CurrentNpcId = 0,
              ChefChallengeBubbleShown = true,
              VideoEventRecoverTime = (int)GetGeneralConfig("VideoEventRecoverTime"),
              VideoRetryRecoverTime = 0,
              EventPackEventId = 0,
              EventPackRemainTime = 0,
              UserEventPoint = 0,
              CurrentEventRewardLevel = 0,
              Inited = false,
              GameTime = 0,
              ShowDinerLevelUp = false
            };
            UserDataDao.Create(_UserData);
          }
          // The current and next level objects are resolved from the stored level numbers on every
          // load, whether the row was just read or just created.
          _UserData.CurrentDinerLevel = GetDinerLevel(_UserData.DinerLevel);
          _UserData.NextDinerLevel = GetDinerLevel(_UserData.DinerLevel + 1);
          // UserData here returns the already assigned _UserData, so this does not start a second
          // load.
          _UserData.CurrentInventoryLevel = GetInventoryLevel(UserData.InventoryLevel);
          _UserData.NextInventoryLevel = GetInventoryLevel(UserData.InventoryLevel + 1);

          // When the stored NPC id is 4 and HasAvailableEvent finds nothing for it, the NPC is
          // cleared, its appear timer restarts from config and the row is saved before CurrentNpc
          // is resolved, so GetNpc then receives 0.
          if (_UserData.CurrentNpcId == 4 && !HasAvailableEvent(_UserData.CurrentNpcId)) {
            _UserData.CurrentNpcId = 0;
            _UserData.NpcAppearRemainTime = (int)GetGeneralConfig("NpcAppearRefreshTime");
            UserDataDao.Save(_UserData);
          }
          _UserData.CurrentNpc = GetNpc(_UserData.CurrentNpcId);
        }
        return _UserData;
      }
    }

    /// <summary>
    /// Returns true only while the profile is not yet Inited: it stamps launch and sign-out times
    /// with local time, records the application version, sets music and sound volume to 1 in
    /// PlayerPrefs and saves both. Later calls return false and change nothing.
    /// </summary>
    public bool CheckFirstLaunch() {
      if (!UserData.Inited) {
        UserData.LaunchTime = DateTime.Now;
        UserData.SignOutTime = DateTime.Now;
        UserData.LaunchVersion = ApplicationDetails.CurrentDetails.ApplicationVersion;
        UserData.Inited = true;
        UserDataDao.Save(UserData);
        PlayerPrefs.SetFloat("music_volume", 1f);
        PlayerPrefs.SetFloat("sound_volume", 1f);
        PlayerPrefs.Save();
        return true;

      }
      return false;
    }

    /// <summary>
    /// Sign-out time becomes the given server time plus the seconds of the current session, e.g.
    /// 10:00:00 plus 90 gives 10:01:30. The log line runs first, so it shows the sign-out time
    /// about to be replaced.
    /// </summary>
    public void UpdateSignOutTime(DateTime previousServerDateTime) { 
      Debug.Log($"previousServerDateTime = {previousServerDateTime}, added seconds = {_currentSessionDuration}, sign out time = {UserData.SignOutTime}");
      UserData.SignOutTime = previousServerDateTime.AddSeconds(_currentSessionDuration);
      UserData.GameTime = GameTime.CurrentGameTime;
      UserDataDao.Save(UserData);
    }

    public void UpdatePlayer(string playerName, string gender) {
      UserData.Name = playerName;
      UserData.Gender = gender;
      UserDataDao.Save(UserData);
    }

    /// <summary>
    /// Dispatches on the currency name; any other name, including event points, returns false.
    /// </summary>
    public bool CanSpendCurrency(string currencyType, int amount) {
      switch (currencyType) {
        case "Coin":
          return UserData.UserCoin >= amount;
        case "Gem":
          return UserData.UserGem >= amount;
        case "Cash":
          return UserData.UserCash >= amount;
        case "MagicPowder":
          return UserData.UserMagicPowder >= amount;
      }
      return false;

    }

    /// <summary>
    /// Any other currency name falls through and nothing is spent; the balance check lives in
    /// CanSpendCurrency, not here.
    /// </summary>
    public void SpendCurrency(string currencyType, int amount) {
      switch (currencyType) {
        case "Coin":
          SpendCoin(amount);
          break;
        case "Gem":
          SpendGem(amount);
          break;
        case "Cash":
          SpendCash(amount);
          break;
        case "MagicPowder":
          SpendMagicPowder(amount);
          break;
      }
    }

    /// <summary>
    /// Same dispatch as SpendCurrency; any other name earns nothing.
    /// </summary>
    public void EarnCurrency(string currencyType, int amount) {
      switch (currencyType) {
        case "Coin":
          EarnCoin(amount);
          break;
        case "Gem":
          EarnGem(amount);
          break;
        case "Cash":
          EarnCash(amount);
          break;
        case "MagicPowder":
          EarnMagicPowder(amount);
          break;
      }
    }

    public bool CanSpendCoin(int amount) {
      return UserData.UserCoin >= amount;
    }

    /// <summary>
    /// Negative amounts are logged and ignored so a spend can never add coins; the balance itself
    /// is compared in CanSpendCoin, not here.
    /// </summary>
    public void SpendCoin(int amount) {
      // The lock keeps the read, change and save together against the other Earn and Spend methods
      // here that take _dataLock.
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"spend coin negative amount: {amount}");
          return;
        }
        UserData.UserCoin -= amount; 
        UserDataDao.Save(UserData);
      }
    }

    /// <summary>
    /// Mirrors SpendCoin; a zero amount passes the guard and still saves the row.
    /// </summary>
    public void EarnCoin(int amount) {
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"earn coin negative amount: {amount}");
          return;
        }
        UserData.UserCoin += amount; 
        UserDataDao.Save(UserData);
      }
    }

    public bool CanSpendGem(int amount) {
      return UserData.UserGem >= amount;
    }

    /// <summary>
    /// Same pattern as SpendCoin, applied to gems.
    /// </summary>
    public void SpendGem(int amount) {
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"spend gem negative amount: {amount}");
          return;
        }
        UserData.UserGem -= amount; 
        UserDataDao.Save(UserData);
      }
    }

    public void EarnGem(int amount) {
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"earn gem negative amount: {amount}");
          return;
        }
        UserData.UserGem += amount; 
        UserDataDao.Save(UserData);
      }
    }

    public bool CanSpendCash(int amount) {
      return UserData.UserCash >= amount;
    }

    /// <summary>
    /// Same pattern as SpendCoin, applied to cash.
    /// </summary>
    public void SpendCash(int amount) {
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"spend cash negative amount: {amount}");
          return;
        }
        UserData.UserCash -= amount; 
        UserDataDao.Save(UserData);
      }
    }

    public void EarnCash(int amount) {
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"earn cash negative amount: {amount}");
          return;
        }
        UserData.UserCash += amount; 
        UserDataDao.Save(UserData);
      }
    }

    public bool CanSpendMagicPowder(int amount) {
      return UserData.UserMagicPowder >= amount;
    }

    /// <summary>
    /// Besides the balance, a powder spend feeds the SpendMagicPowder achievement with the amount
    /// and adds it to UserStats.UseMagicPowderCount, saving both records, all under the same lock.
    /// </summary>
    public void SpendMagicPowder(int amount) {
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"spend magic powder negative amount: {amount}");
          return;
        }
        UpdateAchievementAmount("SpendMagicPowder", amount);
        UserData.UserMagicPowder -= amount; 
        UserDataDao.Save(UserData);
        UserStats.UseMagicPowderCount += amount; 
        UserStatsDao.Save(UserStats);
      }
    }

    public void EarnMagicPowder(int amount) {
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"earn magic powder negative amount: {amount}");
          return;
        }
        UserData.UserMagicPowder += amount; 
        UserDataDao.Save(UserData);
      }
    }

    public bool CanSpendEventPoint(int amount) {
      return UserData.UserEventPoint >= amount;
    }

    /// <summary>
    /// Event points follow the coin pattern but cannot be reached through SpendCurrency or
    /// EarnCurrency.
    /// </summary>
    public void SpendEventPoint(int amount) {
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"spend event point negative amount: {amount}");
          return;
        }
        UserData.UserEventPoint -= amount; 
        UserDataDao.Save(UserData);
      }
    }

    public void EarnEventPoint(int amount) {
      lock (_dataLock) {
        if (amount < 0) {
          Debug.LogWarning($"earn event point negative amount: {amount}");
          return;
        }
        UserData.UserEventPoint += amount;
        UserDataDao.Save(UserData);
      }
    }

    /// <summary>
    /// Clears the current NPC and restarts its appear countdown from the NpcAppearRefreshTime
    /// config.
    /// </summary>
    public void ResetNpc() {
      UserData.NpcAppearRemainTime = (int)GetGeneralConfig("NpcAppearRefreshTime");
      UserData.CurrentNpc = null;
      UserData.CurrentNpcId = 0;  
      UserDataDao.Save(UserData);
    }

    public void ResetVideoEventRecoverTime() {
      UserData.VideoEventRecoverTime = (int)GetGeneralConfig("VideoEventRecoverTime");
      UserDataDao.Save(UserData);
    }

    /// <summary>
    /// Restarts the retry countdown from config; a new profile starts this value at 0 instead.
    /// </summary>
    public void ResetVideoRetryRecoverTime() {
      UserData.VideoRetryRecoverTime = (int)GetGeneralConfig("VideoRetryRecoverTime");
      UserDataDao.Save(UserData);
    }

    public void UpdateChefChallengeBubbleShown() {
      UserData.ChefChallengeBubbleShown = true;
      UserDataDao.Save(UserData);
    }

    /// <summary>
    /// Sets the NPC immediately and zeroes its appear countdown, unlike ResetNpc, which clears it
    /// and restarts the countdown.
    /// </summary>
    public void ForceUpdateCurrentNpc(int npcId) {
      UserData.CurrentNpc = GetNpc(npcId);
      UserData.CurrentNpcId = npcId;  
      UserData.NpcAppearRemainTime = 0; 
      UserDataDao.Save(UserData);
    }

    /// <summary>
    /// Only changes the in-memory flag; it reaches storage only when some later call saves
    /// UserData.
    /// </summary>
    public void UpdateNeedFacebookSave(bool flag) {
      UserData.NeedFacebookSave = flag;
    }

    /// <summary>
    /// Starts the save under _saveLock and clears the flag right away; the callback only logs the
    /// result, so the flag is cleared whether or not the save succeeds.
    /// </summary>
    public void DoFacebookSave() {
      lock (_saveLock) {
        FacebookService.SaveData(success => {
          Debug.Log($"facebook save success:{success}");
        });
        UpdateNeedFacebookSave(false);
      }
    }

    /// <summary>
    /// Advances one diner level and applies what it unlocks; a null NextDinerLevel means there is
    /// no level above, so the call returns without changes.
    /// </summary>
    public void DinerLevelUp() {
      if (UserData.NextDinerLevel == null) {
        return;
      }
      UserData.CurrentDinerLevel = UserData.NextDinerLevel;
      UserData.NextDinerLevel = GetDinerLevel(UserData.CurrentDinerLevel.Level + 1);

      // DinerLevel is updated before the unlock filters below, which compare against it; e.g.
      // going from 2 to 3 unlocks every locked tool with UnlockDinerLevel 3 or lower whose
      // UnlockType is empty.
      UserData.DinerLevel = UserData.CurrentDinerLevel.Level;
      var unlockableList = UserToolDict.Values.Where(x => !x.IsUnlocked && x.Tool.UnlockDinerLevel <= UserData.DinerLevel);
      foreach (var unlockableTool in unlockableList) {
        // Tools and customizations that have an UnlockType stay locked for the player to buy; only
        // those without one unlock for free.
        if (string.IsNullOrEmpty(unlockableTool.Tool.UnlockType)) {
          UnlockUserTool(unlockableTool, false);
        }
      }
      var customizationUnlockableList = UserCustomizationDict.Values.Where(x => !x.IsUnlocked && x.Customization.UnlockDinerLevel <= UserData.DinerLevel);
      foreach (var unlockableCustomization in customizationUnlockableList) {
        if (string.IsNullOrEmpty(unlockableCustomization.Customization.UnlockType)) {
          // With an empty UnlockType no currency is spent even though freeUnlock is false, and the
          // item is also equipped into its spot.
          UnlockUserCustomization(unlockableCustomization);
        }
      }
      // Every reached shop slot unlocks whatever its type, and all slots are refreshed after each
      // single unlock.
      var slotUnlockableList = UserShopSlotList.Where(x => !x.IsUnlocked && x.ShopSlot.UnlockDinerLevel <= UserData.DinerLevel);
      foreach (var slotUnlockable in slotUnlockableList) {
        UnlockUserShopSlot(slotUnlockable);
        this.UpdateAllUserShopSlot(false);
      }
      // Max energy is recomputed for every shop gacha after the unlocks above.
      foreach (var userGacha in _UserShopGachaDict.Values) {
        userGacha.MaxEnergy = GetShopGachaMaxEnergy(userGacha);
      }

      CheckResetRecipePoolGachaCount(string.Empty, 0);
      // These flags go to storage together with the new level in one save.
      UserData.ShowDinerLevelUp = true;
      UserData.ChefChallengeBubbleShown = false;
      UserDataDao.Save(UserData);
      // Chef challenge recipes are prepared for the level after the new one.
      UpdateChefChallengeRecipeList(UserData.DinerLevel + 1, true);
      // Event seats use equality, so only seats whose unlock level is exactly the new level are
      // checked.
      var unlockEventSeatList = UserEventSeatList.Where(x => x.EventSeat.UnlockDinerLevel == UserData.DinerLevel);
      foreach (var unlockEventSeat in unlockEventSeatList) {
        CheckUpdateEventSeat(unlockEventSeat);
      }
    }

    public void ResetShowShopRefreshed() {
      UserData.ShowShopRefreshed = false;
      UserDataDao.Save(UserData);
    }

    /// <summary>
    /// Draws a count between the NextShinyRecipeMin and NextShinyRecipeMax config values.
    /// </summary>
    public int GetNextShinyRemainCount() {
      return SecureRandom.Range((int)GetGeneralConfig("NextShinyRecipeMin"), (int)GetGeneralConfig("NextShinyRecipeMax"));
    }

    #region Customization

    /// <summary>
    /// Definitions keyed by CustomizationId; ToDictionary throws on duplicate ids.
    /// </summary>
    [Models.Preload]
    public Dictionary<int, Customization> CustomizationDict {
      get {
        if (_CustomizationDict == null) { 
          _CustomizationDict = CustomizationDao.GetAll().ToDictionary(x => x.CustomizationId);
        }
        return _CustomizationDict;
      }
    }

    /// <summary>
    /// Returns null for an unknown id, which leaves a linked UserCustomization or spot without a
    /// definition.
    /// </summary>
    public Customization GetCustomization(int customizationId) {
      if (CustomizationDict.ContainsKey(customizationId)) {
        return CustomizationDict[customizationId];
      }
      return null;
    }

    /// <summary>
    /// Player-owned rows keyed by CustomizationId, each linked to its definition when first loaded.
    /// </summary>
    [Models.Preload]
    public Dictionary<int, UserCustomization> UserCustomizationDict {
      get {
        if (_UserCustomizationDict == null) {
          _UserCustomizationDict = UserCustomizationDao.GetAll().ToDictionary(x => x.CustomizationId);
          foreach (var userCustomization in _UserCustomizationDict.Values) {
            userCustomization.Customization = GetCustomization(userCustomization.CustomizationId);
          }
        }
        return _UserCustomizationDict;
      }
    }

    public UserCustomization GetUserCustomization(int customizationId) {
      if (UserCustomizationDict.ContainsKey(customizationId)) {
        return UserCustomizationDict[customizationId];
      }
      return null;
    }

    /// <summary>
    /// Creates a stored row for each definition the player has none of yet, and leaves existing
    /// rows untouched. Default items start unlocked, and other items are marked new only when they
    /// unlock above level 1.
    /// </summary>
    public void InitUserCustomization() {
      foreach (var customization in CustomizationDict.Values) {
        var userCustomization = GetUserCustomization(customization.CustomizationId);
        if (userCustomization == null) {
          userCustomization = new UserCustomization { 
            CustomizationId = customization.CustomizationId, 
            IsUnlocked = customization.Default,
            IsNew = !customization.Default && customization.UnlockDinerLevel > 1
          };
          UserCustomizationDao.Create(userCustomization);
          UserCustomizationDict.Add(userCustomization.CustomizationId, userCustomization);
          userCustomization.Customization = customization;
          // A currency-priced item costing 0 is not flagged new; e.g. a Coin item at level 3 with
          // amount 0 ends with IsNew false, and the row is saved a second time with that change.
          if (userCustomization.Customization.UnlockType == "Coin" || 
              userCustomization.Customization.UnlockType == "Gem" ||
              userCustomization.Customization.UnlockType == "Cash") {
            if (userCustomization.Customization.UnlockCurrencyAmount == 0) {
              userCustomization.IsNew = false; 
              UserCustomizationDao.Save(userCustomization);
            }
          }
        }
      }
    }

    /// <summary>
    /// The three Player types are outfit slots; any other type is counted as a decoration.
    /// </summary>
    public bool IsPlayerCustomization(string customizationType) { 
      return customizationType == "PlayerHead" || customizationType == "PlayerBody" || customizationType == "PlayerHat";
    }

    /// <summary>
    /// With no theme it counts every unlocked decoration; with a theme it also requires
    /// UpdateAchievement, so the two counts can differ for the same items.
    /// </summary>
    public int GetOwnedDecorationCount(string theme = "") {
      if (theme == string.Empty) {
        return UserCustomizationDict.Values.Count(x => !IsPlayerCustomization(x.Customization.CustomizationType) && x.IsUnlocked);
      } else {
        return UserCustomizationDict.Values.Count(x => !IsPlayerCustomization(x.Customization.CustomizationType) && x.Customization.Theme == theme && x.Customization.UpdateAchievement && x.IsUnlocked);
      }
    }

    public int GetOwnedPlayerCustomizationCount() {
      return UserCustomizationDict.Values.Count(x => IsPlayerCustomization(x.Customization.CustomizationType) && x.Customization.UpdateAchievement && x.IsUnlocked);
    }

    /// <summary>
    /// Charges the unlock price for Coin, Gem or Cash items unless freeUnlock is set. It then
    /// unlocks and equips the item, applies energy bonuses to shop gacha 1 and refreshes the
    /// matching achievement count.
    /// </summary>
    public void UnlockUserCustomization(UserCustomization userCustomization, bool freeUnlock = false) {
      if (!freeUnlock) {
        switch (userCustomization.Customization.UnlockType) {
          case "Coin":
          case "Gem":
          case "Cash":
            SpendCurrency(userCustomization.Customization.UnlockType, userCustomization.Customization.UnlockCurrencyAmount);
            break;
        }
      }
      userCustomization.IsNew = false;
      userCustomization.IsUnlocked = true;
      UserCustomizationDao.Save(userCustomization);
      AssignUserCustomization(userCustomization);
      // Bonus changes are applied at once to shop gacha 1, so the new maximum or refresh time
      // takes effect without a reload.
      switch (userCustomization.Customization.BonusType) {
        case "BonusEnergy":
          var userGacha = GetUserShopGacha(1);
          userGacha.MaxEnergy = GetShopGachaMaxEnergy(userGacha);
          break;
        case "ReduceEnergyRecoverTime":
          userGacha = GetUserShopGacha(1);
          userGacha.EnergyRefreshRemainTime = GetShopGachaEnergyRefreshTime(userGacha.ShopGachaId);
          break;
      }
      // Achievements receive the current owned count rather than an increment; decoration themes
      // other than the seven listed update nothing.
      switch (userCustomization.Customization.CustomizationType) {
        case "PlayerHead":
        case "PlayerBody":
        case "PlayerHat":
          this.UpdateAchievementAmount("PlayerCustomization", GetOwnedPlayerCustomizationCount());
          break;
        default:
          switch (userCustomization.Customization.Theme) {
            case "Holiday":
              this.UpdateAchievementAmount("DecorationHoliday", GetOwnedDecorationCount(userCustomization.Customization.Theme));
              break;
            case "France":
              this.UpdateAchievementAmount("DecorationFrance", GetOwnedDecorationCount(userCustomization.Customization.Theme));
              break;
            case "Italy":
              this.UpdateAchievementAmount("DecorationItaly", GetOwnedDecorationCount(userCustomization.Customization.Theme));
              break;
            case "America":
              this.UpdateAchievementAmount("DecorationAmerica", GetOwnedDecorationCount(userCustomization.Customization.Theme));
              break;
            case "Chinese":
              this.UpdateAchievementAmount("DecorationChinese", GetOwnedDecorationCount(userCustomization.Customization.Theme));
              break;
            case "Japan":
              this.UpdateAchievementAmount("DecorationJapan", GetOwnedDecorationCount(userCustomization.Customization.Theme));
              break;
            case "UK":
              this.UpdateAchievementAmount("DecorationUK", GetOwnedDecorationCount(userCustomization.Customization.Theme));
              break;
          }
          break;
      }
    }

    /// <summary>
    /// Items above the current diner level keep their new mark but are not reported until that
    /// level is reached.
    /// </summary>
    public bool HasNewCustomization(string customizationType = "") {
      if (customizationType == string.Empty) {
        return UserCustomizationDict.Values.Any(x => x.IsNew && x.Customization.UnlockDinerLevel <= UserData.DinerLevel);
      } else {
        return UserCustomizationDict.Values.Where(x => x.Customization.CustomizationType == customizationType)
          .Any(x => x.IsNew && x.Customization.UnlockDinerLevel <= UserData.DinerLevel);  
      }
    }

    /// <summary>
    /// Clears the new mark only for items the player can already reach; others keep it.
    /// </summary>
    public void ReadUserCustomization(UserCustomization userCustomization) {
      if (userCustomization.IsNew && userCustomization.Customization.UnlockDinerLevel <= UserData.DinerLevel) {
        userCustomization.IsNew = false; 
        UserCustomizationDao.Save(userCustomization);
      }
    }

    #endregion

    #region Spot assignment

    [Models.Preload]
    public List<UserCustomizationSpot> UserCustomizationSpotList {
      get {
        if (_UserCustomizationSpotList == null) {
          _UserCustomizationSpotList = UserCustomizationSpotDao.GetAll().ToList();
        }
        return _UserCustomizationSpotList;
      }
    }

    /// <summary>
    /// Takes the first spot of the given type, or null when none exists.
    /// </summary>
    public UserCustomizationSpot GetUserCustomizationSpot(string customizationType) {
      return UserCustomizationSpotList.FirstOrDefault(x => x.CustomizationType == customizationType);
    }

    /// <summary>
    /// For each customization type, picks its default definition, or the first one if none is
    /// default, and creates a missing spot. The fallback cannot throw because the type was taken
    /// from those same values. A spot with no default gets id 0, so it starts empty.
    /// </summary>
    public void InitUserCustomizationSpot() {
      foreach(var customizationType in CustomizationDict.Values.Select(x => x.CustomizationType).Distinct()) {
        var customization = CustomizationDict.Values.FirstOrDefault(x => x.CustomizationType == customizationType && x.Default);
        if (customization == null) {
          customization = CustomizationDict.Values.First(x => x.CustomizationType == customizationType);
        }
        var userCustomizationSpot = GetUserCustomizationSpot(customizationType);
        if (userCustomizationSpot == null) {
          userCustomizationSpot = new UserCustomizationSpot {
            CustomizationId = customization.Default ? customization.CustomizationId : 0,
            CustomizationType = customizationType,
            RemainPetWaitTime = 0
          };
          UserCustomizationSpotDao.Create(userCustomizationSpot);
          UserCustomizationSpotList.Add(userCustomizationSpot);
        }
        // Existing spots are also relinked to their definitions from the stored id on every call.
        userCustomizationSpot.Customization = GetCustomization(userCustomizationSpot.CustomizationId);
      }
    }

    /// <summary>
    /// Equips the item by storing it in the spot of its type and saving the spot; equipping a pet
    /// restarts its wait timer from that pet's PetWaitTime.
    /// </summary>
    public void AssignUserCustomization(UserCustomization userCustomization) { 
      var userCustomizationSpot = GetUserCustomizationSpot(userCustomization.Customization.CustomizationType);
      if (userCustomization != null) {
        userCustomizationSpot.Customization = userCustomization.Customization;
        userCustomizationSpot.CustomizationId = userCustomization.CustomizationId;
        switch (userCustomizationSpot.CustomizationType) {
          case "KitchenPet":
            ResetPetWaitTime();
            break;
        }
      } else {
        userCustomizationSpot.Customization = null;
        userCustomizationSpot.CustomizationId = 0;
      }
      UserCustomizationSpotDao.Save(userCustomizationSpot);
    }

    /// <summary>
    /// True when any KitchenPet item is unlocked, whether or not it is equipped.
    /// </summary>
    public bool HasUnlockedPet() {
      return UserCustomizationDict.Values.Any(x => x.Customization.CustomizationType == "KitchenPet" && x.IsUnlocked);
    }

    /// <summary>
    /// Cached after the first non-null lookup; while no KitchenPet spot exists it searches again on
    /// each read.
    /// </summary>
    public UserCustomizationSpot PetCustomizationSpot {
      get {
        if (_PetCustomizationSpot == null) {
          _PetCustomizationSpot = GetUserCustomizationSpot("KitchenPet");
        }
        return _PetCustomizationSpot;
      }
    }

    /// <summary>
    /// Needs a pet spot with a linked customization; the timer restarts at that pet's PetWaitTime.
    /// </summary>
    public void ResetPetWaitTime() {
      PetCustomizationSpot.RemainPetWaitTime = PetCustomizationSpot.Customization.PetWaitTime;
      UserCustomizationSpotDao.Save(PetCustomizationSpot);
    }
    #endregion

    #region Bonuses
    /// <summary>
    /// Both checks succeed as soon as any unlocked item carries the bonus, whether or not it is
    /// equipped.
    /// </summary>
    public bool HasDoubleVideoEventReward() {
      return UserCustomizationDict.Values.Any(x => x.Customization.BonusType == "DoubleVideoEventReward" && x.IsUnlocked);
    }
    public bool HasDoubleShopGachaBonus() {
      return UserCustomizationDict.Values.Any(x => x.Customization.BonusType == "DoubleShopGachaBonus" && x.IsUnlocked);
    }

    /// <summary>
    /// Sums BonusAmount over unlocked items of the bonus type. The four listed types ignore
    /// bonusReferenceId, and any other type counts only items whose BonusReferenceId matches, which
    /// defaults to 0. E.g. two unlocked ServeCoin items of 0.1 and 0.2 give 0.3, and no match gives
    /// 0.
    /// </summary>
    public float GetCustomizationBonus(string bonusType, int bonusReferenceId = 0) {
      switch (bonusType) {
        case "FVBuff":  
        case "ServeCoin":  
        case "BonusEnergy":  
        case "ReduceEnergyRecoverTime":  
          return UserCustomizationDict.Values.Where(x => x.IsUnlocked && x.Customization.BonusType == bonusType).Sum(x => x.Customization.BonusAmount);
        default:
          return UserCustomizationDict.Values.Where(x => x.IsUnlocked 
                                                         && x.Customization.BonusType == bonusType 
                                                         && x.Customization.BonusReferenceId == bonusReferenceId).Sum(x => x.Customization.BonusAmount);
      }
    }
    #endregion

    /// <summary>
    /// Resolved once on first use and cached.
    /// </summary>
    public ServerEventService ServerEventService {
      get {
        if (_ServerEventService == null) {
          _ServerEventService = SC.Resolve<ServerEventService>();
        }
        return _ServerEventService;
      }
    }

    /// <summary>
    /// Asks for the active events and forwards only the first one; a null or empty list changes
    /// nothing.
    /// </summary>
    public void UpdateServerEvent() {
      ServerEventService.GetActiveEventInfo(eventList => {
        if (eventList != null && eventList.Count > 0) {
          OnServerEventUpdated(eventList[0]); 
        }
      }, true);
    }
  }
}
