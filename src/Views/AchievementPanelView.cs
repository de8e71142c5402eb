/*
 * Builds the achievement rows once, then reorders them each time the panel opens. Rows that can be
 * collected come first, in ascending Order, followed by the rest in Order. The social row, when
 * shown, goes above them all. Close drops each row's subscriptions, and a later Init resubscribes
 * them instead of rebuilding.
 */
using System.Collections.Generic;
using System.Linq;
using QUARENEX.Business;
using QUARENEX.Services;
using UnityEngine;
using UnityEngine.UI;

namespace QUARENEX.Views
{
	public class AchievementPanelView : BasePanelView
	{
		private SocialService _SocialService;
		/// <summary>
		/// The service is cached after it resolves to non-null; while the field is null, every
		/// access calls TryResolve again.
		/// </summary>
		protected SocialService SocialService
		{
			get
			{
				if (_SocialService == null)
				{
					Melsatra.SC.TryResolve<SocialService>(out _SocialService);
				}
				return _SocialService;
			}
		}

		public GameObject SocialAchievementContainer;
		public Text SocialAchievementText;

		public LayoutGroup ElementGrid;
		public GameObject ElementPrefab;
		private List<AchievementElementView> _elementList = new List<AchievementElementView>();


		/// <summary>
		/// Guards row creation, so only the first Init instantiates rows and later opens reuse
		/// them.
		/// </summary>
		private bool _inited = false;
		public void Init()
		{
			ViewManager.ShowAnimatedBackground("Purple");
			if (!_inited)
			{
				_inited = true;
				_elementList = UserService.UserAchievementList.OrderBy(x => x.Achievement.Order).Select(x => CreateElementView(x)).ToList();

				if (SocialService.Inited)
				{
					SocialAchievementContainer.SetActive(true);
					SocialAchievementText.text = UserService.GetUIText("GooglePlayAchievementText");
				}
				else
				{
					SocialAchievementContainer.SetActive(false);
				}
			}
			else
			{
				foreach (var x in _elementList)
				{
					x.Resubscribe();
				}
			}

			// Rows go back to Order first, so a row collected since the last open leaves the top.
			foreach (var x in _elementList.OrderBy(x => x.UserAchievement.Achievement.Order))
			{
				x.GetComponent<RectTransform>().SetAsLastSibling();
			}

			// Walking in descending Order and moving each collectable row to the front leaves them
			// ascending. For example, with collectable Orders 2, 5 and 9, row 9 moves first, then
			// 5, then 2, which gives the order 2, 5, 9.
			foreach (var x in _elementList.OrderByDescending(x => x.UserAchievement.Achievement.Order))
			{
				if (x.CollectButton.gameObject.activeSelf)
				{
					x.GetComponent<RectTransform>().SetAsFirstSibling();
				}
			}

			// This is moved last so it sits above the collectable rows just placed.
			if (SocialAchievementContainer.activeSelf)
			{
				SocialAchievementContainer.GetComponent<RectTransform>().SetAsFirstSibling();
			}

			RectTransform rect = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
			// Resetting the y of the layout group's anchored position returns the list to the top
			// on each open.
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 0f);
			
			RefreshLanguage();
		}
		public AchievementElementView CreateElementView(UserAchievement userAchievement)
		{
			var item = Instantiate(ElementPrefab, ElementGrid.transform);
			var achievementElementView = item.GetComponent<AchievementElementView>();
			achievementElementView.Init(userAchievement);
			return achievementElementView;
		}

		public override void Close()
		{
			// Clearing here is what lets Resubscribe on the next Init avoid duplicate handlers.
			foreach (var x in _elementList)
			{
				x.ClearDisposables();
			}

			ViewManager.HUDView.ToggleMenu("Kitchen", true);
			base.Close();
		}

		public void OnSocialAchievementButtonClick()
		{
			Debug.Log("open social achievement");
			SocialService.ShowAchievements();
		}

		public override void RefreshLanguage()
		{
			foreach (var x in _elementList)
			{
				x.RefreshLanguage();
			}
			base.RefreshLanguage();
		}
	}
}
