using System;
using System.Collections.Generic;
using Melsatra;
using QUARENEX.Services;
using QUARENEX.Views;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace QUARENEX.Managers
{
	/// <summary>
	/// Holds the panels and the UI atlas, keeps the list of panels on display, and offers the view
	/// helpers shared by the panels.
	/// </summary>
	public class ViewManager : MonoBehaviour
	{
		const string FacebookLink = "http://www.studio.example/game/quarenex/facebook.html";
		const string SupportMailAddress = "support@studio.example";

		public SpriteAtlas UIAtlas;
		public AnimatedBackgroundView AnimatedBackgroundView;

		public HUDView HUDView;
		public GameOverlayView GameOverlayView;
		public LoadingTextView LoadingTextView;
		public AlertPanelView AlertPanelView;
		public SettingPanelView SettingPanelView;
		public ShopSlotPanelView ShopSlotPanelView;
		public ShopGachaPanelView ShopGachaPanelView;
		public EarnPanelView EarnPanelView;
		public IngredientFullPanelView IngredientFullPanelView;
		public WhatsNewPanelView WhatsNewPanelView;
		public TriggerEventPanelView TriggerEventPanelView;
		public StoreProductPanelView StoreProductPanelView;
		public ServerMailPanelView ServerMailPanelView;
		public RecipeIndexPanelView RecipeIndexPanelView;
		public ProfilePanelView ProfilePanelView;
		public NoAdsPanelView NoAdsPanelView;
		public IngredientPanelView IngredientPanelView;
		public FoodQuizPanelView FoodQuizPanelView;
		public FacebookConnectPanelView FacebookConnectPanelView;
		public EventRewardPanelView EventRewardPanelView;
		public EventPanelView EventPanelView;
		public DinerLevelUpPanelView DinerLevelUpPanelView;
		public CloudActionPanelView CloudActionPanelView;
		public ChefChallengeTransitionOverlayView ChefChallengeTransitionOverlayView;

		List<BasePanelView> _displayPanelList = new List<BasePanelView>();

		UserService _UserService;
		UserService UserService
		{
			get
			{
				if (_UserService == null)
				{
					SC.TryResolve<UserService>(out _UserService);
				}
				return _UserService;
			}
		}

		public void AddToDisplayPanelList(BasePanelView panel)
		{
			if (!_displayPanelList.Contains(panel))
			{
				_displayPanelList.Add(panel);
			}
		}

		public void RemoveFromDisplayPanelList(BasePanelView panel)
		{
			_displayPanelList.Remove(panel);
		}

		/// <summary>
		/// Relabels every panel on display, e.g. after the language changes.
		/// </summary>
		public void RefreshLanguage()
		{
			foreach (var panel in _displayPanelList)
			{
				panel.RefreshLanguage();
			}
		}

		public void ShowAnimatedBackground(string colorCode, int depth = 0)
		{
			AnimatedBackgroundView.ShowAnimatedBackground(colorCode, depth);
		}

		public void HideAnimatedBackground()
		{
			AnimatedBackgroundView.HideAnimatedBackground();
		}

		/// <summary>
		/// Runs the callback only when the player can pay. Otherwise an alert tells the player the
		/// currency is short, and nothing is spent. The callback does its own spending.
		/// </summary>
		public void CheckCanSpendCurrency(string currencyType, int amount, Action callback)
		{
			if (UserService.CanSpendCurrency(currencyType, amount))
			{
				callback();
			}
			else
			{
				AlertPanelView.Show(true);
				AlertPanelView.Init(UserService.GetUIText("NotEnough" + currencyType + "Text"));
			}
		}

		/// <summary>
		/// Writes the rarity's name, e.g. the UI text "RarityText3" for rarity 3.
		/// </summary>
		public void UpdateRarityText(Text rarityText, int rarity)
		{
			rarityText.text = UserService.GetUIText("RarityText" + rarity);
		}

		/// <summary>
		/// Shows the first level stars filled and the rest empty.
		/// </summary>
		public void UpdateStarList(int level, List<Image> starList, bool updateLevelStarListImages)
		{
			for (var i = 0; i < starList.Count; i++)
			{
				starList[i].sprite = UIAtlas.GetSprite(i < level ? "icon_star" : "icon_star_empty");
			}
		}

		/// <summary>
		/// Gives a price text the outline of its buy button: purple for gems, blue otherwise.
		/// </summary>
		public void UpdateBuyCurrencyText(Text amountText, string currencyType)
		{
			foreach (var shadow in amountText.GetComponents<Shadow>())
			{
				shadow.effectColor = currencyType == "Gem" ? OutlineColor.PurpleOutline : OutlineColor.BlueOutline;
			}
		}

		public void OpenFacebookLink()
		{
			Application.OpenURL(FacebookLink);
		}

		/// <summary>
		/// Opens a support mail whose subject carries the game version.
		/// </summary>
		public void SendSupportMail()
		{
			var subject = "QUARENEX Support " + ApplicationDetails.CurrentDetails.ApplicationVersion;
			Application.OpenURL("mailto:" + SupportMailAddress + "?subject=" + Uri.EscapeDataString(subject));
		}
	}
}
