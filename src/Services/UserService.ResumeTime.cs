/*
 * Advances every stored countdown by the time spent away when the game resumes, across user data,
 * cook spots, gacha energy, buffs, the pet spot, recipe hint timers, event seats and the starter
 * pack. Each countdown gets the same seconds value, taken from the gap between sign-out and now. A
 * countdown that runs out is either clamped to zero or turned into its result: a completed cook,
 * energy points, a shown hint, a refreshed shop, an NPC or a starter pack timeout. Each changed
 * record is saved through its own DAO as it is handled. UserData is saved once, right after its
 * own timers are done.
 */
using QUARENEX.Business;
using QUARENEX.Models;
using Melsatra;
using System;
using System.Linq;
using UnityEngine;

namespace QUARENEX.Services
{
    public partial class UserService
    {
		/// <summary>
		/// signOut and now bound the offline gap. fromPause is only used in its negated form, as
		/// the argument to TimeoutUserStarterPack.
		/// </summary>
		public void ResumeUpdateGameTime(DateTime signOut, DateTime now, bool fromPause)
        {
			_currentSessionDuration = 0;

			//in case of negative time difference
			float signOutDuration = (float)((now - signOut).TotalSeconds);
			if (signOutDuration < 0)
				signOutDuration = 0;

			//NPC remain time
			int remainTime = 0;
			// Below the NPC diner level the NPC countdown is not touched at all, so it stays
			// frozen until the level is reached.
			if (UserData.DinerLevel >= _NpcAppearDinerLevel)
			{
				remainTime = (int)(UserData.NpcAppearRemainTime - signOutDuration);
				if (remainTime > 0)
				{
					UserData.NpcAppearRemainTime = remainTime;
				}
				else
				{
					if (UserData.CurrentNpcId == 0)
					{
						UserData.CurrentNpc = GetRandomNpc();
						UserData.CurrentNpcId = UserData.CurrentNpc == null ? 0 : UserData.CurrentNpc.NpcId;
					}
					// When no NPC could be picked, the countdown is set to 10 so another attempt
					// follows. When an NPC is present, 0 marks it as already due.
					if (UserData.CurrentNpc == null)
						UserData.NpcAppearRemainTime = 10;
					else
						UserData.NpcAppearRemainTime = 0;
				}
			}

			//Refresh Shop
			remainTime = (int)(UserData.ShopBuyRefreshRemainTime - signOutDuration);
			if (remainTime > 0)
			{
				UserData.ShopBuyRefreshRemainTime = remainTime;
			}
			else
			{
				RefreshShop();
				var shopBuyRefreshTime = GetShopBuyRefreshTime();
				// Only one refresh happens however long the absence was, and the leftover keeps
				// the period in phase. For example, with a refresh time of 3600, 100 remaining and
				// 500 offline, remainTime is -400, and the new remaining time is 3600 - 400 % 3600
				// = 3200.
				UserData.ShopBuyRefreshRemainTime = shopBuyRefreshTime - (-remainTime) % shopBuyRefreshTime;
			}

			//Video Event
			if (UserData.VideoEventRecoverTime > 0)
			{
				// Only a running timer (greater than zero) ticks, and it is clamped at zero
				// instead of going negative. Video retry and event pack below follow the same
				// pattern.
				remainTime = (int)(UserData.VideoEventRecoverTime - signOutDuration);
				if (remainTime > 0)
				{
					UserData.VideoEventRecoverTime = remainTime;
				}
				else
				{
					UserData.VideoEventRecoverTime = 0;
				}
			}

			//Video Retry
			if (UserData.VideoRetryRecoverTime > 0)
			{
				remainTime = (int)(UserData.VideoRetryRecoverTime - signOutDuration);
				if (remainTime > 0)
				{
					UserData.VideoRetryRecoverTime = remainTime;
				}
				else
				{
					UserData.VideoRetryRecoverTime = 0;
				}
			}
			
			//Popup Event
			if (UserData.EventPackRemainTime > 0)
			{
				remainTime = (int)(UserData.EventPackRemainTime - signOutDuration);
				if (remainTime > 0)
				{
					UserData.EventPackRemainTime = remainTime;
				}
				else
				{
					UserData.EventPackRemainTime = 0;
				}
			}

			//Save UserData
			UserDataDao.Save(UserData);

			//CookSpot
			foreach (var x in UserCookSpotList.Where(x => x.ActionType == "Cook"))
			{
				// Only spots whose ActionType is "Cook" tick. A spot that reaches zero switches to
				// "Complete", and every matching spot is saved whether or not it finished.
				remainTime = (int)(x.RemainTime - signOutDuration);
				if (remainTime > 0)
				{
					x.RemainTime = remainTime;
				}
				else
				{
					x.RemainTime = 0;
					x.ActionType = "Complete";
				}
				UserCookSpotDao.Save(x);
			}

			//Energy
			foreach(var userShopGacha in UserShopGachaDict.Values.Where(x => x.Energy < x.MaxEnergy))
            {
				// Energy recovery runs only for entries below MaxEnergy, so a full entry's timer
				// stays untouched.
				remainTime = (int)(userShopGacha.EnergyRefreshRemainTime - signOutDuration);
				if (remainTime > 0)
				{
					userShopGacha.EnergyRefreshRemainTime = remainTime;
				}
				else
				{
					int energyRecoverTime = GetShopGachaEnergyRefreshTime(userShopGacha.ShopGachaId);
					// The point whose timer ran out, plus one per full recovery period after it,
					// is added. For example, with a recovery time of 300, 50 remaining and 1000
					// offline, remainTime is -950, 950 / 300 = 3, +1 gives 4 points. From 0 energy
					// with a max of 5 this gives 4 points and a timer of 300 - 950 % 300 = 250.
					// Reaching the max instead resets the timer to a full 300.
					int accumulatedEnergyPoint = Math.Abs(remainTime) / energyRecoverTime;

					accumulatedEnergyPoint++;
					if (userShopGacha.Energy + accumulatedEnergyPoint >= userShopGacha.MaxEnergy)
					{
						userShopGacha.Energy = userShopGacha.MaxEnergy;
						userShopGacha.EnergyRefreshRemainTime = energyRecoverTime;
					}
					else
					{
						userShopGacha.Energy += accumulatedEnergyPoint;
                        userShopGacha.EnergyRefreshRemainTime = energyRecoverTime - (-remainTime) % energyRecoverTime;

                    }					
				}

				UserShopGachaDao.Save(userShopGacha);
            }

			//Buff
			foreach (var x in UserBuffList.Where(x => x.RemainTime > 0))
            {
				// Only buffs with time left tick. Each one is saved after its update, whether or
				// not it expired.
				remainTime = (int)(x.RemainTime - signOutDuration);
				if (remainTime > 0)
				{
					x.RemainTime = remainTime;					
				}
				else
				{
					x.RemainTime = 0;
				}
				UserBuffDao.Save(x);
			}


			//PetCustomizationSpot
			remainTime = (int)(PetCustomizationSpot.RemainPetWaitTime - signOutDuration);
			if (remainTime > 0)
			{
				PetCustomizationSpot.RemainPetWaitTime = remainTime;
			}
			else
			{
				PetCustomizationSpot.RemainPetWaitTime = 0;
			}
			UserCustomizationSpotDao.Save(PetCustomizationSpot);

			//UserChefChallengeRecipeList
			foreach (var x in UserChefChallengeRecipeList)
			{
				// An expired hint timer is saved at zero, and then the recipe's hint is shown
				// unless it is already visible. That check stops later resumes from showing the
				// same hint again.
				remainTime = (int)(x.ShowHintRemainTime - signOutDuration);
				if (remainTime > 0)
                {
					x.ShowHintRemainTime = remainTime;
					UserChefChallengeRecipeDao.Save(x);
				}					
				else
                {
					x.ShowHintRemainTime = 0;
					UserChefChallengeRecipeDao.Save(x);

					UserRecipe userRecipe = GetUserRecipe(x.RecipeId);
					if (userRecipe != null && !userRecipe.ShowHint)
						ShowHintUserRecipe(GetUserRecipe(x.RecipeId));
				}
			}

			//UserEventChallengeRecipeList
			foreach (var x in UserEventChallengeRecipeList)
			{
				// Same hint handling as the chef challenge loop, applied to event challenge
				// recipes.
				remainTime = (int)(x.ShowHintRemainTime - signOutDuration);
				if (remainTime > 0)
				{
					x.ShowHintRemainTime = remainTime;
					UserEventChallengeRecipeDao.Save(x);
				}
				else
				{
					x.ShowHintRemainTime = 0;
					UserEventChallengeRecipeDao.Save(x);

					UserRecipe userRecipe = GetUserRecipe(x.RecipeId);
					if (userRecipe != null && !userRecipe.ShowHint)
						ShowHintUserRecipe(GetUserRecipe(x.RecipeId));
				}
			}

			//UserEventSeatList
			foreach(var x in UserEventSeatList)
            {
				// A seat still running is saved here. An expired seat is not saved here: it is set
				// to zero and passed to CheckUpdateEventSeat.
				remainTime = (int)(x.RemainTime - signOutDuration);
				if (remainTime > 0)
				{
					x.RemainTime = remainTime;
					UserEventSeatDao.Save(x);

				}
				else
				{
					x.RemainTime = 0;
					CheckUpdateEventSeat(x);
				}
			}

			//UserStarterPack
			if (UserStarterPack.ActionRemainTime > 0 && UserStarterPack.ActionType == "Active")
            {
				// Only an active pack with time left is handled. It is saved after either branch,
				// so a timeout is stored as well.
				remainTime = (int)(UserStarterPack.ActionRemainTime - signOutDuration);
				if (remainTime > 0)
					UserStarterPack.ActionRemainTime = remainTime;
				else
					TimeoutUserStarterPack(!fromPause);
				UserStarterPackDao.Save(UserStarterPack);
			}
		}
	}
}
