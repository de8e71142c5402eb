/*
 * Keeps the player's ingredients, shop gacha energy, buy-shop slots, player skills and first-open
 * flags for this partial UserService. Master tables load lazily from their Dao on first access and
 * stay cached, and each Init method creates a user record for every master entry that lacks one.
 * Changes are written back through Dao.Save. Several random picks share one weighted walk: a draw
 * is scaled by the total weight, then the list is walked, subtracting each weight until the
 * remainder fits. Skill levels feed the shared BonusShopGachaStep, RefreshTimeBuff and gacha
 * MaxEnergy values through UpdateUserPlayerSkill, and shop purchase and refresh share _shopLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARENEX.Business;
using UnityEngine;
using QUARENEX.Models;
using Melsatra;
using UnityEngine.Purchasing;

namespace QUARENEX.Services
{
	public partial class UserService
	{
		#region Ingredient

		/// <summary>
		/// Reduces the held quantity without comparing it to the amount held, so callers must check
		/// that enough is available; an unknown id only logs a warning and nothing is saved.
		/// </summary>
		public void SpendIngredient(int ingredientId, int quantity)
		{
			var userIngredient = GetUserIngredient(ingredientId);
			if (userIngredient != null)
			{
				userIngredient.Quantity -= quantity;
				UserIngredientDao.Save(userIngredient);
			}
			else
			{
				Debug.LogWarning("ingredient not found, id: " + ingredientId);
			}
		}

		/// <summary>
		/// Unlike SpendIngredient there is no null branch, so the id must already have a record,
		/// normally created by InitUserIngredient.
		/// </summary>
		public void DiscoverIngredient(int ingredientId)
		{
			var userIngredient = GetUserIngredient(ingredientId);
			userIngredient.PatternDiscovered = true;
			UserIngredientDao.Save(userIngredient);
		}

		public int GetTotalIngredientQuantity()
		{
			return UserIngredientList.Sum( x => x.Quantity);
		}

		/// <summary>
		/// Creates a record only for master ingredients with no user record yet, seeded with
		/// InitQuantity and flagged new; existing records are untouched, so repeated calls only add
		/// entries that newly appear in IngredientList.
		/// </summary>
		public void InitUserIngredient()
		{
			foreach (var ingredient in IngredientList)
			{
				var userIngredient = GetUserIngredient(ingredient.IngredientId);
				if (userIngredient == null)
				{
					userIngredient = new UserIngredient
					{
						IngredientId = ingredient.IngredientId,
						Quantity = ingredient.InitQuantity,
						IsNew = true,
						PatternDiscovered = false,
					};
					UserIngredientDao.Create(userIngredient);
					UserIngredientList.Add(userIngredient);

					// Links the master row in memory so queries such as GetGachaIngredientList can
					// read x.Ingredient on freshly created records.
					userIngredient.Ingredient = ingredient;
				}
			}
		}

		/// <summary>
		/// Saves only when the flag actually changes, so viewing an already-read ingredient causes
		/// no write.
		/// </summary>
		public void ReadUserIngredient(UserIngredient userIngredient)
		{
			if (userIngredient.IsNew)
			{
				userIngredient.IsNew = false;
				UserIngredientDao.Save(userIngredient);
			}
		}
		#endregion

		#region ShopGacha
		
		/// <summary>
		/// ToDictionary throws if two rows share a ShopGachaId, so ids in the table must be unique.
		/// </summary>
		[Preload]
		public Dictionary<int, ShopGacha> ShopGachaDict
		{
			get
			{
				if (_ShopGachaDict == null)
				{
					_ShopGachaDict = ShopGachaDao.GetAll().ToDictionary(x => x.ShopGachaId);
				}
				return _ShopGachaDict;
			}
		}

		public ShopGacha GetShopGacha(int shopGachaId)
		{
			return ShopGachaDict.ContainsKey(shopGachaId) ? ShopGachaDict[shopGachaId] : null;
		}

		/// <summary>
		/// Only gacha 1 has a timer: the configured base scaled by one minus the customization
		/// bonus and rounded, e.g. base 600 with bonus 0.25 gives 450; any other id logs an error
		/// and returns 0.
		/// </summary>
		public int GetShopGachaEnergyRefreshTime(int shopGachaId)
		{
			if (shopGachaId == 1)
			{
				int baseNormalGachaRefillEnergyTime = (int) GetGeneralConfig("NormalGachaRefillEnergyTime");
				float reduceTimeBuff = GetCustomizationBonus("ReduceEnergyRecoverTime", 0);
				return (int) Math.Round(baseNormalGachaRefillEnergyTime*(1f-reduceTimeBuff));
			}
			else
			{
				Debug.LogError("Shop gacha id " + shopGachaId + " not found!");
				return 0;
			}
		}

		/// <summary>
		/// Gacha 1 reads its gem cost from general config; every other id silently returns 0.
		/// </summary>
		public int GetShopGachaRefillGem(int shopGachaId)
		{
			if (shopGachaId == 1)
			{
				return (int) GetGeneralConfig("NormalGachaRefillGem");
			}

			return 0;
		}
		#endregion

		#region UserShopGacha
		
		/// <summary>
		/// MaxEnergy set here is only the diner-level base; when skill 16 is processed,
		/// UpdateUserPlayerSkill overwrites it with the full total from GetShopGachaMaxEnergy.
		/// </summary>
		[Preload]
		public Dictionary<int, UserShopGacha> UserShopGachaDict
		{
			get
			{
				if (_UserShopGachaDict == null)
				{
					_UserShopGachaDict = UserShopGachaDao.GetAll().ToDictionary(x => x.ShopGachaId);

					foreach (var userShopGacha in _UserShopGachaDict.Values)
					{
						userShopGacha.ShopGacha = GetShopGacha(userShopGacha.ShopGachaId);

						switch (userShopGacha.ShopGachaId)
						{
							case 1:
								userShopGacha.MaxEnergy = UserData.CurrentDinerLevel.NormalGachaEnergy;
								break;
						}
					}
				}
				return _UserShopGachaDict;
			}
		}

		public UserShopGacha GetUserShopGacha(int shopGachaId)
		{
			return UserShopGachaDict.ContainsKey(shopGachaId) ? UserShopGachaDict[shopGachaId] : null;
		}

		/// <summary>
		/// New gacha records start with a full refresh timer and, for gacha 1, full energy at the
		/// base maximum. The closing UpdateAllUserShopSlot(false) fills only unlocked slots that
		/// still have no config, leaving existing shop offers alone.
		/// </summary>
		public void InitUserShopGacha()
		{
			foreach (var shopGacha in ShopGachaDict.Values)
			{
				var userShopGacha = GetUserShopGacha(shopGacha.ShopGachaId);
				if (userShopGacha == null)
				{
					userShopGacha = new UserShopGacha
					{
						ShopGachaId = shopGacha.ShopGachaId,
						EnergyRefreshRemainTime = GetShopGachaEnergyRefreshTime(shopGacha.ShopGachaId),
					};
					switch (userShopGacha.ShopGachaId)
					{
						case 1:
							userShopGacha.Energy = userShopGacha.MaxEnergy = UserData.CurrentDinerLevel.NormalGachaEnergy;
							break;
					}
					UserShopGachaDao.Create(userShopGacha);
					UserShopGachaDict.Add(userShopGacha.ShopGachaId, userShopGacha);

					userShopGacha.ShopGacha = shopGacha;
				}
			}
			UpdateAllUserShopSlot(false);
		}

		public void ResetShopGachaEnergy(UserShopGacha userShopGacha)
		{
			userShopGacha.Energy = userShopGacha.MaxEnergy;
			UserShopGachaDao.Save(userShopGacha);
		}

		/// <summary>
		/// Decrements only while energy is positive, so this call never takes energy below zero.
		/// </summary>
		public void UseShopGachaEnergy(UserShopGacha userShopGacha)
		{
			if (userShopGacha.Energy > 0)
			{
				userShopGacha.Energy--;
				UserShopGachaDao.Save(userShopGacha);
			}
		}
		#endregion

		#region ShopGachaConfig
		
		[Preload]
		public List<ShopGachaConfig> ShopGachaConfigList
		{
			get
			{
				if (_ShopGachaConfigList == null)
				{
					_ShopGachaConfigList = ShopGachaConfigDao.GetAll().ToList();
				}
				return _ShopGachaConfigList;
			}
		}

		public List<GachaItemInfo> GetGachaIngredientList(int shopGachaId, ref int shopGachaConfigId)
		{
			string targetIngredientType = "Meat";
			int minIngredientQuantity = 10000;
			var ingredientTypes = UserIngredientList.Where(x => x.Ingredient.UnlockDinerLevel <= UserData.DinerLevel).Select(x => x.Ingredient.IngredientType).Distinct().OrderBy(x => SecureRandom.value);
			foreach (var ingredientType in ingredientTypes)
			{
				int totalIngredientQuantity = UserIngredientList.Where(x => x.Ingredient.IngredientType == ingredientType).Sum(x => x.Quantity);
				if (totalIngredientQuantity < minIngredientQuantity)
				{
					minIngredientQuantity = totalIngredientQuantity;
					targetIngredientType = ingredientType;
				}
			}
			// Prefers configs for this gacha and level range that include the target type in
			// either slot; the fallback drops the type filter when none match.
			List<ShopGachaConfig> defaultList = ShopGachaConfigList.Where(x => x.ShopGachaId == shopGachaId && x.StartDinerLevel <= UserData.DinerLevel && UserData.DinerLevel <= x.EndDinerLevel &&
																			   (x.IngredientType1 == targetIngredientType || x.IngredientType2 == targetIngredientType))
																		     .ToList();
			if (defaultList.Count == 0)
			{
				defaultList = ShopGachaConfigList.Where(x => x.ShopGachaId == shopGachaId && x.StartDinerLevel <= UserData.DinerLevel && UserData.DinerLevel <= x.EndDinerLevel)
																			   .ToList();
			}
			// Weighted pick, e.g. weights 3, 5, 2 and a draw giving 6: 6 exceeds 3, the remainder
			// 3 fits within 5, so the second config wins. If nothing is picked, an empty list is
			// returned and the ref id is unchanged.
			List<GachaItemInfo> result = new List<GachaItemInfo>(2);
			float totalWeight = defaultList.Sum(x => x.Weight);
			float randomWeight = SecureRandom.value*totalWeight;
			foreach (var config in defaultList)
			{
				if (randomWeight <= config.Weight)
				{
					shopGachaConfigId = config.ShopGachaConfigId;
					Ingredient ingredient1 = GetIngredient(config.IngredientType1, config.IngredientRarity1);
					Ingredient ingredient2 = GetIngredient(config.IngredientType2, config.IngredientRarity2);

					// Orders the pair by pattern area, larger first: 2x3=6 against 3x3=9 puts
					// ingredient2 first, and equal areas keep config order.
					if (ingredient1.PatternHeight*ingredient1.PatternWidth < ingredient2.PatternHeight*ingredient2.PatternWidth)
					{
						result.Add(new GachaItemInfo { Ingredient = ingredient2, IngredientQuantity = config.IngredientQuantity2 });
						result.Add(new GachaItemInfo { Ingredient = ingredient1, IngredientQuantity = config.IngredientQuantity1 });
					}
					else
					{
						result.Add(new GachaItemInfo { Ingredient = ingredient1, IngredientQuantity = config.IngredientQuantity1 });
						result.Add(new GachaItemInfo { Ingredient = ingredient2, IngredientQuantity = config.IngredientQuantity2 });
					}

					break;
				}
				
				randomWeight -= config.Weight;
			}
			return result;
		}
		#endregion

		#region ShopGachaBonus
		
		[Preload]
		public List<ShopGachaBonus> ShopGachaBonusList
		{
			get
			{
				if (_ShopGachaBonusList == null)
				{
					_ShopGachaBonusList = ShopGachaBonusDao.GetAll().ToList();
				}
				return _ShopGachaBonusList;
			}
		}

		/// <summary>
		/// Uses the same weighted walk as the gacha configs over bonuses valid at the current diner
		/// level; the lazy query is evaluated once for Sum and again for the loop, and null comes
		/// back when no bonus is in range.
		/// </summary>
		public ShopGachaBonus GetShopGachaBonus(int shopGachaId)
		{
			IEnumerable<ShopGachaBonus> validList = ShopGachaBonusList.Where(x => x.ShopGachaId == shopGachaId && x.StartDinerLevel <= UserData.DinerLevel && x.EndDinerLevel >= UserData.DinerLevel);
			float totalWeight = validList.Sum(x => x.Weight);
			float randomWeight = SecureRandom.value*totalWeight;
			foreach (var bonus in validList)
			{
				if (randomWeight <= bonus.Weight)
				{
					return bonus;
				}
				
				randomWeight -= bonus.Weight;
			}
			return null;
		}
		#endregion

		#region ShopBuyConfig
		
		[Preload]
		public List<ShopBuyConfig> ShopBuyConfigList
		{
			get
			{
				if (_ShopBuyConfigList == null)
				{
					_ShopBuyConfigList = ShopBuyConfigDao.GetAll().ToList();
				}
				return _ShopBuyConfigList;
			}
		}

		/// <summary>
		/// Linear search; returns null when no config has the id.
		/// </summary>
		public ShopBuyConfig GetShopBuyConfig(int shopBuyConfigId)
		{
			return ShopBuyConfigList.FirstOrDefault(x => x.ShopBuyConfigId == shopBuyConfigId);
		}
		#endregion

		#region ShopSlot
		
		[Preload]
		public List<ShopSlot> ShopSlotList
		{
			get
			{
				if (_ShopSlotList == null)
				{
					_ShopSlotList = ShopSlotDao.GetAll().ToList();
				}
				return _ShopSlotList;
			}
		}

		public ShopSlot GetShopSlot(int slot)
		{
			return ShopSlotList.FirstOrDefault(x => x.Slot == slot);
		}
		#endregion

		#region UserShopSlot
		
		[Preload]
		public List<UserShopSlot> UserShopSlotList
		{
			get
			{
				if (_UserShopSlotList == null)
				{
					_UserShopSlotList = UserShopSlotDao.GetAll().ToList();
					foreach (var userShopSlot in _UserShopSlotList)
					{
						// A ShopBuyConfigId of 0 marks an empty slot and maps to a null config
						// instead of a lookup.
						userShopSlot.ShopBuyConfig = userShopSlot.ShopBuyConfigId > 0 ? GetShopBuyConfig(userShopSlot.ShopBuyConfigId) : null;
						userShopSlot.ShopSlot = GetShopSlot(userShopSlot.Slot);
					}
				}
				return _UserShopSlotList;
			}
		}

		public UserShopSlot GetUserShopSlot(int slot)
		{
			return UserShopSlotList.FirstOrDefault(x => x.Slot == slot);
		}

		/// <summary>
		/// A slot is unlocked at creation only if the diner level already reaches its
		/// UnlockDinerLevel; config id 0 leaves it empty until UpdateAllUserShopSlot assigns an
		/// offer.
		/// </summary>
		public void InitUserShopSlot()
		{
			foreach (var shopSlot in ShopSlotList)
			{
				var userShopSlot = GetUserShopSlot(shopSlot.Slot);
				if (userShopSlot == null)
				{
					userShopSlot = new UserShopSlot
					{
						Slot = shopSlot.Slot,
						ShopBuyConfigId = 0,
						IsUnlocked = shopSlot.UnlockDinerLevel <= UserData.DinerLevel,
						PriceModifier = 0f,
					};
					UserShopSlotDao.Create(userShopSlot);
					UserShopSlotList.Add(userShopSlot);

					userShopSlot.ShopSlot = shopSlot;
				}
			}
		}

		public void UnlockUserShopSlot(UserShopSlot userShopSlot)
		{
			userShopSlot.IsUnlocked = true;
			UserShopSlotDao.Save(userShopSlot);
		}

		/// <summary>
		/// Rerolls each unlocked slot from configs for that slot and diner level using the weighted
		/// walk. With forceUpdate false, slots that already hold a config are skipped. A new
		/// assignment resets PriceModifier and Purchased. When no candidate exists, the slot keeps
		/// its previous config. Locked slots are never touched.
		/// </summary>
		public void UpdateAllUserShopSlot(bool forceUpdate = true)
		{
			foreach (var userShopSlot in UserShopSlotList.Where(x => x.IsUnlocked))
			{
				if (!forceUpdate && userShopSlot.ShopBuyConfig != null) continue;
				var shopBuyConfigList = ShopBuyConfigList.Where(x => x.Slot == userShopSlot.Slot && x.StartDinerLevel <= UserData.DinerLevel && UserData.DinerLevel <= x.EndDinerLevel).ToList();
				float totalWeight = shopBuyConfigList.Sum(x => x.Weight);
				float randomWeight = SecureRandom.value*totalWeight;
				foreach (var shopBuyConfig in shopBuyConfigList)
				{
					if (randomWeight <= shopBuyConfig.Weight)
					{
						userShopSlot.ShopBuyConfigId = shopBuyConfig.ShopBuyConfigId;
						userShopSlot.PriceModifier = 0f;
						userShopSlot.Purchased = false;
						UserShopSlotDao.Save(userShopSlot);

						userShopSlot.ShopBuyConfig = shopBuyConfig;
						// The candidate list is rebuilt for every slot, so this removal affects
						// only a local copy; the break right after keeps the foreach from
						// advancing over the changed list.
						shopBuyConfigList.Remove(shopBuyConfig);
						break;
					}
				
					randomWeight -= shopBuyConfig.Weight;
				}
			}
		}

		/// <summary>
		/// Runs under _shopLock so a purchase cannot interleave with RefreshShop reassigning the
		/// slot. Only Coin, Gem and Cash unlock types are charged; any other type grants the
		/// ingredient for free. Purchased and affordability are not checked here, so the caller
		/// must gate the purchase.
		/// </summary>
		public void BuyIngredient(UserShopSlot userShopSlot)
		{
			lock (_shopLock)
			{
				switch (userShopSlot.ShopBuyConfig.UnlockType)
				{
					case "Coin":
					case "Gem":
					case "Cash":
						SpendCurrency(userShopSlot.ShopBuyConfig.UnlockType, userShopSlot.ShopBuyConfig.UnlockRequireAmount);
						break;
					default:
						break;
				}

				EarnIngredient(userShopSlot.ShopBuyConfig.IngredientId, userShopSlot.ShopBuyConfig.Quantity);
				userShopSlot.Purchased = true;
				UserShopSlotDao.Save(userShopSlot);
			}
		}

		/// <summary>
		/// Forces a reroll of every unlocked slot, raises the refreshed flag and restarts the
		/// countdown from GetShopBuyRefreshTime before saving UserData.
		/// </summary>
		public void RefreshShop()
		{
			lock (_shopLock)
			{
				UpdateAllUserShopSlot(true);
				UserData.ShowShopRefreshed = true;
				UserData.ShopBuyRefreshRemainTime = GetShopBuyRefreshTime();
				UserDataDao.Save(UserData);
			}
		}

		#endregion

		#region PlayerSkill
		
		[Preload]
		public Dictionary<int, PlayerSkill> PlayerSkillDict
		{
			get
			{
				if (_PlayerSkillDict == null)
				{
					_PlayerSkillDict = PlayerSkillDao.GetAll().ToDictionary(x => x.PlayerSkillId);
				}
				return _PlayerSkillDict;
			}
		}

		public PlayerSkill GetPlayerSkill(int playerSkillId)
		{
			return PlayerSkillDict.ContainsKey(playerSkillId) ? PlayerSkillDict[playerSkillId] : null;
		}
		#endregion

		#region PlayerSkillLevel
		
		[Preload]
		public List<PlayerSkillLevel> PlayerSkillLevelList
		{
			get
			{
				if (_PlayerSkillLevelList == null)
				{
					_PlayerSkillLevelList = PlayerSkillLevelDao.GetAll().ToList();
				}
				return _PlayerSkillLevelList;
			}
		}

		/// <summary>
		/// Returns null when the table has no row for that skill and level, which callers treat as
		/// no bonus.
		/// </summary>
		public PlayerSkillLevel GetPlayerSkillLevel(int playerSkillId, int level)
		{
			return PlayerSkillLevelList.FirstOrDefault(x => x.PlayerSkillId == playerSkillId && x.Level == level);
		}
		#endregion

		#region PlayerSkill
		
		/// <summary>
		/// Base step plus BonusShopGachaStep, which UpdateUserPlayerSkill sets from skill 1.
		/// </summary>
		public int GetShopGachaStep(UserShopGacha userShopGacha)
		{
			return userShopGacha.ShopGacha.Step + BonusShopGachaStep;
		}

		/// <summary>
		/// Sums the diner-level base, skill 16's amount for gacha 1, and the customization bonus,
		/// each cast to int. For example, 5 + 2 + 1 gives 8.
		/// </summary>
		public int GetShopGachaMaxEnergy(UserShopGacha userShopGacha)
		{
			UserPlayerSkill userPlayerSkill = null;
			int maxEnergy = UserData.CurrentDinerLevel.NormalGachaEnergy;
			switch (userShopGacha.ShopGachaId)
			{
				case 1:
					userPlayerSkill = GetUserPlayerSkill(16); //Bonus Energy
					maxEnergy += userPlayerSkill != null && userPlayerSkill.CurrentPlayerSkillLevel != null ? (int)userPlayerSkill.CurrentPlayerSkillLevel.Amount : 0;
					break;
			}
			maxEnergy += (int)GetCustomizationBonus("BonusEnergy", 0);
			return maxEnergy;
		}

		/// <summary>
		/// RefreshTimeBuff comes from skill 3, e.g. 3600 with a 0.1 buff gives 3240.
		/// </summary>
		public int GetShopBuyRefreshTime()
		{
			return (int) Math.Round(GetGeneralConfig("ShopBuyRefreshTime") * (1f - RefreshTimeBuff));
		}

		/// <summary>
		/// Returns a duration multiplier: a skill amount of 0.2 gives 0.8. An unknown tool or a
		/// skill with no current level gives 1, meaning no reduction.
		/// </summary>
		public float GetPlayerSkillGachaTimeMultiplier(string toolType)
		{
			UserPlayerSkill userPlayerSkill = null;
			switch (toolType)
			{
				case "Pan":
					userPlayerSkill = GetUserPlayerSkill(4); //Frying Pan Time Reduction
					break;
				case "Pot":
					userPlayerSkill = GetUserPlayerSkill(5); //Pot Cooker Time Reduction
					break;
				case "Oven":
					userPlayerSkill = GetUserPlayerSkill(6); //Oven Time Reduction
					break;
				case "Fryer":
					userPlayerSkill = GetUserPlayerSkill(7); //Fryer Time Reduction
					break;
				case "Fridge":
					userPlayerSkill = GetUserPlayerSkill(8); //Fridge Time Reduction
					break;
				case "Grill":
					userPlayerSkill = GetUserPlayerSkill(9); //Grill Time Reduction
					break;
				default:
					break;
			}
			if (userPlayerSkill == null || userPlayerSkill.CurrentPlayerSkillLevel == null)
			{
				return 1f;
			}
			return 1 - userPlayerSkill.CurrentPlayerSkillLevel.Amount;
		}

		/// <summary>
		/// Additive buff for skills 10 to 15; 0 when the tool is unknown or the skill has no
		/// current level.
		/// </summary>
		public float GetPlayerSkillToolFVBuff(string toolType)
		{
			UserPlayerSkill userPlayerSkill = null;
			switch (toolType)
			{
				case "Pan":
					userPlayerSkill = GetUserPlayerSkill(10); //Frying Pan FV Increase
					break;
				case "Pot":
					userPlayerSkill = GetUserPlayerSkill(11); //Pot Cooker FV Increase
					break;
				case "Oven":
					userPlayerSkill = GetUserPlayerSkill(12); //Oven FV Increase
					break;
				case "Fryer":
					userPlayerSkill = GetUserPlayerSkill(13); //Fryer FV Increase
					break;
				case "Fridge":
					userPlayerSkill = GetUserPlayerSkill(14); //Fridge FV Increase
					break;
				case "Grill":
					userPlayerSkill = GetUserPlayerSkill(15); //Grill FV Increase
					break;
				default:
					break;
			}
			if (userPlayerSkill == null || userPlayerSkill.CurrentPlayerSkillLevel == null)
			{
				return 0;
			}
			return userPlayerSkill.CurrentPlayerSkillLevel.Amount;
		}

		public float GetPlayerSkillEventFVBuff()
		{
			var userPlayerSkill = GetUserPlayerSkill(17); //Event buff
			if (userPlayerSkill == null || userPlayerSkill.CurrentPlayerSkillLevel == null)
			{
				return 0;
			}
			return userPlayerSkill.CurrentPlayerSkillLevel.Amount;
		}
		#endregion

		#region UserPlayerSkill
		
		/// <summary>
		/// Loading also runs UpdateUserPlayerSkill on each skill, which sets the shared buff fields
		/// and, for skill 16, loads UserShopGachaDict to recompute MaxEnergy.
		/// </summary>
		[Preload]
		public Dictionary<int, UserPlayerSkill> UserPlayerSkillDict
		{
			get
			{
				if (_UserPlayerSkillDict == null)
				{
					_UserPlayerSkillDict = UserPlayerSkillDao.GetAll().ToDictionary(x => x.PlayerSkillId);

					foreach (var userPlayerSkill in _UserPlayerSkillDict.Values)
					{
						userPlayerSkill.PlayerSkill = GetPlayerSkill(userPlayerSkill.PlayerSkillId);
						UpdateUserPlayerSkill(userPlayerSkill);
					}
				}
				return _UserPlayerSkillDict;
			}
		}

		public UserPlayerSkill GetUserPlayerSkill(int playerSkillId)
		{
			return UserPlayerSkillDict.ContainsKey(playerSkillId) ? UserPlayerSkillDict[playerSkillId] : null;
		}

		/// <summary>
		/// Maps each tool type to the same time-reduction skills 4 to 9 used by
		/// GetPlayerSkillGachaTimeMultiplier.
		/// </summary>
		public UserPlayerSkill GetUserPlayerSkill(string toolType)
		{
			switch (toolType)
			{
				case "Pan":
					return GetUserPlayerSkill(4);
				case "Pot":
					return GetUserPlayerSkill(5);
				case "Oven":
					return GetUserPlayerSkill(6);
				case "Grill":
					return GetUserPlayerSkill(9);
				case "Fryer":
					return GetUserPlayerSkill(7);
				case "Fridge":
					return GetUserPlayerSkill(8);
				default:
					return null;
			}
		}

		public float GetPlayerSkillAmount(int playerSkillId)
		{
			return UserPlayerSkillDict.ContainsKey(playerSkillId) && UserPlayerSkillDict[playerSkillId].CurrentPlayerSkillLevel != null ? UserPlayerSkillDict[playerSkillId].CurrentPlayerSkillLevel.Amount : 0;
		}

		/// <summary>
		/// New skills start at level 0. IsNew is set only for skills unlocking above diner level 1,
		/// so skills available from the start are not flagged. Levels are linked before Create so
		/// the record is complete when stored.
		/// </summary>
		public void InitUserPlayerSkill()
		{
			foreach (var playerSkill in PlayerSkillDict.Values)
			{
				if (!UserPlayerSkillDict.ContainsKey(playerSkill.PlayerSkillId))
				{
					var userPlayerSkill = new UserPlayerSkill
					{
						PlayerSkillId = playerSkill.PlayerSkillId,
						Level = 0,
						IsNew = playerSkill.UnlockDinerLevel > 1,
					};
					userPlayerSkill.PlayerSkill = playerSkill;
					UpdateUserPlayerSkill(userPlayerSkill);
					UserPlayerSkillDao.Create(userPlayerSkill);
					UserPlayerSkillDict.Add(playerSkill.PlayerSkillId, userPlayerSkill);
				}
			}
		}

		/// <summary>
		/// The new flag is cleared only once the skill is unlocked, matching the condition
		/// HasNewPlayerSkill counts.
		/// </summary>
		public void ReadUserPlayerSkill(UserPlayerSkill userPlayerSkill)
		{
			if (userPlayerSkill.IsNew && userPlayerSkill.PlayerSkill.UnlockDinerLevel <= UserData.DinerLevel)
			{
				userPlayerSkill.IsNew = false;
				UserPlayerSkillDao.Save(userPlayerSkill);
			}
		}

		public bool HasNewPlayerSkill()
		{
			return UserPlayerSkillDict.Values.Any(x => x.IsNew && x.PlayerSkill.UnlockDinerLevel <= UserData.DinerLevel);
		}

		/// <summary>
		/// The offset lets UpgradePlayerSkill compute levels before Level is incremented: Level 2
		/// with offset 1 sets Current to level 3 and Next to level 4. Skills 1, 3 and 16 then push
		/// their amount into the shared step, refresh-time and max-energy values.
		/// </summary>
		public void UpdateUserPlayerSkill(UserPlayerSkill userPlayerSkill, int offset = 0)
		{
			userPlayerSkill.CurrentPlayerSkillLevel = GetPlayerSkillLevel(userPlayerSkill.PlayerSkillId, userPlayerSkill.Level + offset);
			userPlayerSkill.NextPlayerSkillLevel = GetPlayerSkillLevel(userPlayerSkill.PlayerSkillId, userPlayerSkill.Level + offset + 1);

			switch (userPlayerSkill.PlayerSkillId)
			{
				case 1:
					BonusShopGachaStep = userPlayerSkill.CurrentPlayerSkillLevel != null ? (int)userPlayerSkill.CurrentPlayerSkillLevel.Amount : 0;
					break;
				case 3:
					RefreshTimeBuff = userPlayerSkill.CurrentPlayerSkillLevel != null ? userPlayerSkill.CurrentPlayerSkillLevel.Amount : 0;
					break;
				case 16: //Bonus Energy
					foreach (var userShopGacha in UserShopGachaDict.Values)
					{
						userShopGacha.MaxEnergy = GetShopGachaMaxEnergy(userShopGacha);
					}
					break;
			}
		}

		/// <summary>
		/// A null next level means the skill is at its highest level.
		/// </summary>
		public bool CanUpgradePlayerSkill(UserPlayerSkill userPlayerSkill)
		{
			if (userPlayerSkill.NextPlayerSkillLevel == null) return false;

			return CanSpendCurrency(userPlayerSkill.NextPlayerSkillLevel.UpgradeCurrencyType, userPlayerSkill.NextPlayerSkillLevel.UpgradeCurrencyAmount);
		}

		/// <summary>
		/// Call only after CanUpgradePlayerSkill returns true, because NextPlayerSkillLevel is
		/// dereferenced unchecked. The order matters: levels are computed with offset 1 against the
		/// old Level, then Level++ brings the stored level in line; incrementing first would skip a
		/// level.
		/// </summary>
		public void UpgradePlayerSkill(UserPlayerSkill userPlayerSkill)
		{
			SpendCurrency(userPlayerSkill.NextPlayerSkillLevel.UpgradeCurrencyType, userPlayerSkill.NextPlayerSkillLevel.UpgradeCurrencyAmount);
			UpdateUserPlayerSkill(userPlayerSkill, 1);
			userPlayerSkill.Level++;
			UserPlayerSkillDao.Save(userPlayerSkill);
		}
		#endregion

		#region UserFirstOpen
		
		[Preload]
		public Dictionary<string, UserFirstOpen> UserFirstOpenDict
		{
			get
			{
				if (_UserFirstOpenDict == null)
				{
					_UserFirstOpenDict = UserFirstOpenDao.GetAll().ToDictionary(x => x.StatsType);
				}
				return _UserFirstOpenDict;
			}
		}

		public UserFirstOpen GetUserFirstOpen(string statsType)
		{
			return UserFirstOpenDict.ContainsKey(statsType) ? UserFirstOpenDict[statsType] : null;
		}

		/// <summary>
		/// Reflects over StatsType's public static fields, so any constant whose value contains
		/// "firstopen" gets an unopened record; the instance argument is ignored for static fields.
		/// </summary>
		public void InitUserFirstOpen()
		{
			var fields = typeof(StatsType).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public );
			foreach (var field in fields)
			{
				string statsType = field.GetValue(this).ToString();
				if (!statsType.Contains("firstopen"))
				{
					continue;
				}
				var userFirstOpen = GetUserFirstOpen(statsType);
				if (userFirstOpen == null)
				{
					userFirstOpen = new UserFirstOpen { StatsType = statsType, Opened = false };
					UserFirstOpenDao.Create(userFirstOpen);
					UserFirstOpenDict.Add(statsType, userFirstOpen);
				}
			}
		}

		/// <summary>
		/// Tracks each stat only once: Opened is saved and committed before the stat is sent, so
		/// later calls return early. Unknown types do nothing.
		/// </summary>
		public void TrackFirstOpenStats(string statsType)
		{
			if (!ProjectApplicationDetails.CurrentDetails.EnableFirstOpenStats)
			{
				return;
			}

			var userFirstOpen = GetUserFirstOpen(statsType);
			if (userFirstOpen != null && !userFirstOpen.Opened)
			{
				userFirstOpen.Opened = true;
				UserFirstOpenDao.Save(userFirstOpen);
				CommitUnitOfWork();
				TrackStats(statsType, String.Empty, String.Empty, String.Empty);
			}
		}
		#endregion
	}
}
