/*
 * Drives one achievement row bound to a UserAchievement. Init sets the icon and how many stars are
 * shown, then Resubscribe ties changes to Amount and Level to handlers that refresh the
 * description, reward, progress bar and which container is visible. A level change redraws
 * everything, while an amount change only redraws progress and containers. Clicking collect checks
 * eligibility again, opens the earn panel with the reward and then collects.
 */
using DG.Tweening;
using QUARENEX.Business;
using Michsky.UI.ModernUIPack;
using Melsatra;
using PSM;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace QUARENEX.Views
{
	public class AchievementElementView : BaseElementView
	{
		public UserAchievement UserAchievement { get; set; }

		public Image AchievementIcon;
		public List<Image> LevelStarList;
		public Image RewardIcon;
		public Text RewardAmountText;
		public Text AchievementDescriptionText;
		public Image Progress;
		public Text ProgressText;

		public GameObject RewardContainer;
		public Button CollectButton;
		public GameObject LevelMaxContainer;

		public void Init(UserAchievement userAchievement)
		{
			UpdateScrollRect();
			UserAchievement = userAchievement;
			AchievementIcon.sprite = ViewManager.UIAtlas.GetSprite(UserAchievement.Achievement.Icon);
			AchievementIcon.SetNativeSize();

			//Show Star List
			var achievementCount = UserService.AchievementList.Count(x => x.AchievementType == UserAchievement.AchievementType);
			// The number of achievements that share this type sets how many stars are visible,
			// capped at five by the loop, so LevelStarList needs at least five entries. For
			// example, three tiers of one type show stars 0 to 2.
			for (var i = 0; i < 5; i++)
			{
				LevelStarList[i].gameObject.SetActive(i < achievementCount);
			}

			Resubscribe();
		}

		public void Resubscribe()
		{
			// The panel's Close clears these subscriptions before Init calls Resubscribe again on
			// reopen, so each change triggers exactly one handler.
			AddDisposable(UserAchievement.Subscribe(() => UserAchievement.Amount, () => OnAmountChanged()));
			AddDisposable(UserAchievement.Subscribe(() => UserAchievement.Level, () => OnLevelChanged()));

			// Running the level handler once here fills the row before any change is observed.
			OnLevelChanged();
		}

		public void OnAmountChanged()
		{
			UpdateProgress();
			UpdateContainer();
		}

		public void OnLevelChanged()
		{
			AchievementDescriptionText.text = UserService.GetOtherText("AchievementDescription", UserAchievement.Achievement.AchievementId);
			RewardIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + UserAchievement.Achievement.RewardCurrencyType.ToLower());
			RewardAmountText.text = UserAchievement.Achievement.RewardCurrencyAmount.ToString();
			ViewManager.UpdateStarList(UserAchievement.Level, LevelStarList, updateLevelStarListImages: true);

			UpdateProgress();
			UpdateContainer();
		}

		void UpdateProgress()
		{
			//Update progress
			if (UserAchievement.Amount >= UserAchievement.Achievement.Amount)
			{
				ProgressText.text = Converters.ShortenNumberText(UserAchievement.Achievement.Amount) + "/" + Converters.ShortenNumberText(UserAchievement.Achievement.Amount);
				Progress.fillAmount = 1f;
			}
			else
			{
				ProgressText.text = Converters.ShortenNumberText(UserAchievement.Amount) + "/" + Converters.ShortenNumberText(UserAchievement.Achievement.Amount);
				Progress.fillAmount = (float)UserAchievement.Amount / UserAchievement.Achievement.Amount;
			}
		}

		void UpdateContainer()
		{
			//Update container elements

			CollectButton.gameObject.SetActive(UserService.CanCollectUserAchievementReward(UserAchievement));

			// The reward row shows while the level is below the achievement's Level, the max
			// marker shows only at equality, and above it neither shows.
			RewardContainer.SetActive((UserAchievement.Level < UserAchievement.Achievement.Level));
			LevelMaxContainer.SetActive((UserAchievement.Level == UserAchievement.Achievement.Level));
		}

		public void OnCollectButtonClick()
		{
			SoundManager.PlayButtonCollect();
			// Eligibility is checked again at click time. The earn panel is shown and initialised
			// with the reward before the collect call runs.
			if (UserService.CanCollectUserAchievementReward(UserAchievement))
			{
				ViewManager.EarnPanelView.Show();
				ViewManager.EarnPanelView.Init(UserAchievement.Achievement.RewardCurrencyType, UserAchievement.Achievement.RewardCurrencyAmount);
				UserService.CollectUserAchievementReward(UserAchievement);
			}
		}
	}
}
