/*
 * Drives the game's panels through Host, tapping handler methods by name and reading the texts
 * they display, then checks both the views and what UserService records. The helpers find a view
 * by type name or by a "#index" name, open a panel by tapping Show and then Init, and cut each
 * displayed text down to "Field: text". Several tests assume a save that starts at 500 coins and
 * 20 gems, and they use Restart to prove that changes were saved. Environment variables set before
 * Restart switch on server mail and cheats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using QUARENEX.Managers;
using QUARENEX.Views;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace QUARENEX.Tests
{
	public class ViewJobTests : GameTest
	{
		/// <summary>
		/// Looks the view up by the given name, or by the type's name when none is given. The cast
		/// throws InvalidCastException if the found object is not a T.
		/// </summary>
		T View<T>(string name = null) where T : Component
		{
			return (T)Host.FindView(name ?? typeof(T).Name);
		}

		// The texts a view displays, as "Field: text".
		List<string> Shown(string view)
		{
			// LastIndexOf starts searching backward at the ": " position, so only the path before
			// the field name is cut off. "A/B/MusicText: Music: On" becomes "MusicText: Music: On"
			// even when the text after ": " contains a '/'. A string with no '/' gives -1 + 1 = 0
			// and is kept whole.
			return Host.Show(view).Select(x => x.Substring(x.LastIndexOf('/', x.IndexOf(": ")) + 1)).ToList();
		}

		void Open(string panel)
		{
			// Show is tapped with the argument "true" and then Init. Every test opens a panel in
			// this order before reading its texts.
			Host.Tap(panel, "Show", "true");
			Host.Tap(panel, "Init");
		}

		void OpenSettings()
		{
			Open("OptionPanelView");
			// The setting panel is reached through the option panel's button, so that panel is
			// opened first.
			Host.Tap("OptionPanelView", "OnSettingButtonClick");
		}

		int Quantity(int ingredientId)
		{
			// Tests read this before an action and compare afterwards, so the starting stock never
			// matters.
			return UserService.GetUserIngredient(ingredientId).Quantity;
		}

		[Fact]
		public void MusicAndSoundToggleTheirTextsAndMusicStaysOffAfterRestart()
		{
			// Both volumes start at 1.
			Assert.Equal((1f, 1f), (View<SoundManager>().MusicVolume, View<SoundManager>().SoundVolume));
			OpenSettings();
			Assert.Contains("MusicText: Music: On", Shown("SettingPanelView"));

			// Each button toggles its setting. Sound is tapped twice in this test, so it is back
			// on before the restart, and only music's 0 volume is left to survive it.
			Host.Tap("SettingPanelView", "OnMusicButtonClick");
			Host.Tap("SettingPanelView", "OnSoundButtonClick");
			var setting = View<SettingPanelView>();
			Assert.Contains("MusicText: Music: Off", Shown("SettingPanelView"));
			Assert.Contains("SoundText: Sound: Off", Shown("SettingPanelView"));
			// The on and off states are shown by swapping which button is active, checked through
			// activeSelf.
			Assert.True(setting.MusicOffButton.gameObject.activeSelf);
			Assert.False(setting.MusicOnButton.gameObject.activeSelf);
			Assert.Equal(0f, View<SoundManager>().MusicVolume);

			Host.Tap("SettingPanelView", "OnSoundButtonClick");
			Restart();
			Assert.Equal((0f, 1f), (View<SoundManager>().MusicVolume, View<SoundManager>().SoundVolume));
			OpenSettings();

			Assert.Contains("MusicText: Music: Off", Shown("SettingPanelView"));
			Assert.Contains("SoundText: Sound: On", Shown("SettingPanelView"));
		}

		[Fact]
		public void LanguageButtonRelabelsTheSettingPanelOnDisplay()
		{
			OpenSettings();
			// The language button opens the choice and FR selects French. The texts are read again
			// afterwards, and CurrentLanguage keeps the code "FR".
			Host.Tap("SettingPanelView", "OnLanguageButtonClick");
			Host.Tap("SettingPanelView", "OnFRButtonClick");

			var shown = Shown("SettingPanelView");
			Assert.Contains("MusicText: Musique: Activé", shown);
			Assert.Contains("SoundText: Son: Activé", shown);
			Assert.Contains("FacebookConnectText: Se connecter", shown);
			Assert.Equal("FR", UserService.CurrentLanguage);
		}

		[Fact]
		public void SettingLinksRestoreAlertAndFacebookConnectLabel()
		{
			OpenSettings();
			// The link buttons are checked through the "OpenURL: ..." lines they write to Console.
			// The finally restores the original writer even if a tap throws, so later output goes
			// back to the real console.
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			try
			{
				Host.Tap("SettingPanelView", "OnFollowUsButtonClick");
				Host.Tap("SettingPanelView", "OnMailButtonClick");
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("OpenURL: http://www.studio.example/game/quarenex/facebook.html", output.ToString());
			Assert.Contains("OpenURL: mailto:support@studio.example", output.ToString());

			Host.Tap("SettingPanelView", "OnRestoreButtonClick");
			// Assert.Equal on the whole list means the alert shows exactly this one text.
			Assert.Equal(new[] { "AlertText: Purchases restored." }, Shown("AlertPanelView"));

			Assert.Contains("FacebookConnectText: Connect", Shown("SettingPanelView"));
			// The setting panel's connect tap opens the connect panel, and that panel's own
			// connect button turns the label to Connected. A second tap on the setting button
			// turns it back to Connect and leaves IsLoggedIn false.
			FB.AnswerLoggedIn = true;
			Host.Tap("SettingPanelView", "OnFacebookConnectButtonClick");
			Assert.True(View<FacebookConnectPanelView>().IsShowing());
			Host.Tap("FacebookConnectPanelView", "OnConnectButtonClick");
			Assert.Contains("FacebookConnectText: Connected", Shown("SettingPanelView"));

			Host.Tap("SettingPanelView", "OnFacebookConnectButtonClick");
			Assert.Contains("FacebookConnectText: Connect", Shown("SettingPanelView"));
			Assert.False(FB.IsLoggedIn);
		}

		[Fact]
		public void OptionButtonsOpenTheirPanels()
		{
			Open("OptionPanelView");
			Host.Tap("OptionPanelView", "OnSettingButtonClick");
			Host.Tap("OptionPanelView", "OnProfileButtonClick");
			// The setting and profile panels can be showing at the same time. Opening the store
			// closes the option panel and selects the "Store" tab.
			Assert.True(View<SettingPanelView>().IsShowing());
			Assert.True(View<ProfilePanelView>().IsShowing());

			Host.Tap("OptionPanelView", "OnStoreProductButtonClick");
			Assert.False(View<OptionPanelView>().IsShowing());
			Assert.True(View<StoreProductPanelView>().IsShowing());
			Assert.Equal("Store", View<StoreProductPanelView>().CurrentTab);
		}

		[Fact]
		public void MailNoticeFollowsRefundsAndServerMail()
		{
			Open("OptionPanelView");
			// MailNotice follows pending refunds: adding a refund of 3 Tool shows it, and applying
			// it hides it. Single() throws unless exactly one refund entry exists.
			Assert.False(View<OptionPanelView>().MailNotice.activeSelf);

			UserService.AddToUserRefund("Tool", 3);
			Assert.True(View<OptionPanelView>().MailNotice.activeSelf);
			UserService.ApplyUserRefund(UserService.GetUserRefundList().Single());
			Assert.False(View<OptionPanelView>().MailNotice.activeSelf);

			// The variable is set before Restart, since the notice is only checked after the save
			// reloads.
			Environment.SetEnvironmentVariable("QUARENEX_SERVER_MAIL", "1");
			Restart();
			Open("OptionPanelView");
			Assert.True(View<OptionPanelView>().MailNotice.activeSelf);
		}

		[Fact]
		public void ResetNeedsTwoTapsAndStartsAFreshSave()
		{
			UserService.SpendCoin(300);
			Open("OptionPanelView");

			// The first tap only arms the reset and shows the warning; coins stay at 500 - 300 =
			// 200. The second tap restores the starting 500 coins and closes the panel.
			Host.Tap("OptionPanelView", "OnResetButtonClick");
			Assert.Contains("ResetText: Tap again to Reset!", Shown("OptionPanelView"));
			Assert.Equal(200, UserService.UserData.UserCoin);

			Host.Tap("OptionPanelView", "OnResetButtonClick");
			Assert.Equal(500, UserService.UserData.UserCoin);
			Assert.False(View<OptionPanelView>().IsShowing());
		}

		[Fact]
		public void CheatButtonsShowOnlyWithCheatsOnAndChangeThePlayersData()
		{
			Open("OptionPanelView");
			Assert.False(View<OptionPanelView>().CheatGrid.activeSelf);

			// Cheats are checked only after a Restart, so the variable is set first. The finally
			// clears it so later tests run without the cheat grid.
			Environment.SetEnvironmentVariable("QUARENEX_ENABLE_CHEAT", "1");
			try
			{
				Restart();
				Open("OptionPanelView");
				Assert.True(View<OptionPanelView>().CheatGrid.activeSelf);

				Host.Tap("OptionPanelView", "OnEarnCoinButtonClick");
				// 500 + 50000 = 50500 after one tap, and the tap also sets UsedCheat in the stats.
				Assert.Equal(50500, UserService.UserData.UserCoin);
				Assert.True(UserService.UserStats.UsedCheat);

				Host.Tap("OptionPanelView", "OnCheatIAPButtonClick");
				Assert.Contains("CheatIAPText: Cheat buy IAP: on", Shown("OptionPanelView"));
				Assert.True(UserService.CheatBuyIAP);

				// The zero coins and gems are checked after Restart, so the reset must have been
				// saved.
				Host.Tap("OptionPanelView", "OnResetCurrencyButtonClick");
				Restart();
				Assert.Equal(0, UserService.UserData.UserCoin);
				Assert.Equal(0, UserService.UserData.UserGem);
			}
			finally
			{
				Environment.SetEnvironmentVariable("QUARENEX_ENABLE_CHEAT", null);
			}
		}

		[Fact]
		public void AchievementRowsPutCollectableFirstAndCollectingPaysOnce()
		{
			// One ShinyDish makes that achievement collectable, and its row is listed first. Each
			// row shows three texts, so Take(9) covers the first three rows.
			UserService.UpdateAchievementAmount("ShinyDish", 1);
			Open("AchievementPanelView");

			Assert.Equal(new[]
			{
				"RewardAmountText: 300", "AchievementDescriptionText: Cook 1 shiny dishes", "ProgressText: 1/1",
				"RewardAmountText: 200", "AchievementDescriptionText: Cook 10 dishes", "ProgressText: 0/10",
				"RewardAmountText: 200", "AchievementDescriptionText: Discover 3 pan dishes", "ProgressText: 0/3",
			}, Shown("AchievementPanelView").Take(9));

			// Collecting pays 300 coins (500 + 300 = 800) and shows them in EarnPanelView. Row #0
			// then shows the next target, 0/5, with its collect button hidden. A second tap
			// changes neither coins nor gems.
			Host.Tap("AchievementElementView#0", "OnCollectButtonClick");
			Assert.Equal(new[] { "NameText: Coins", "AmountText: 300" }, Shown("EarnPanelView"));
			Assert.Equal(800, UserService.UserData.UserCoin);
			Assert.Contains("ProgressText: 0/5", Shown("AchievementPanelView").Take(3));
			Assert.False(View<AchievementElementView>().CollectButton.gameObject.activeSelf);

			Host.Tap("AchievementElementView#0", "OnCollectButtonClick");
			Assert.Equal(800, UserService.UserData.UserCoin);
			Assert.Equal(20, UserService.UserData.UserGem);
		}

		[Fact]
		public void AlertShowsItsTextAndRunsTheCallbackAfterClosing()
		{
			var alert = View<AlertPanelView>();
			// This stays null until the callback runs. Asserting false proves the callback ran and
			// saw the alert already hidden, so closing happens before the callback.
			bool? showingInCallback = null;
			alert.Show();
			alert.Init("Sure?", () => showingInCallback = alert.IsShowing());
			Assert.Equal(new[] { "AlertText: Sure?" }, Shown("AlertPanelView"));

			Host.Tap("AlertPanelView", "OnConfirmButtonClick");
			Assert.False(showingInCallback);
			Assert.False(alert.IsShowing());

			alert.Show();
			// Init without a callback must still close on confirm.
			alert.Init("Done");
			Host.Tap("AlertPanelView", "OnConfirmButtonClick");
			Assert.False(alert.IsShowing());
		}

		[Fact]
		public void PanelsShowTheirAnimatedBackgroundColours()
		{
			var background = View<AnimatedBackgroundView>();
			Open("OptionPanelView");
			Assert.True(background.gameObject.activeSelf);
			// The Color32 values are cast to Color to match the type of the image colours. Each
			// panel has its own colours and sorting order (2 here, 0 for achievements), and
			// closing either panel hides the shared background.
			Assert.Equal((Color)new Color32(144, 243, 249, 255), background.Background.color);
			Assert.Equal((Color)new Color32(175, 255, 239, 255), background.Foreground.color);
			Assert.Equal(2, background.Canvas.sortingOrder);

			Host.Tap("OptionPanelView", "OnCloseButtonClick");
			Assert.False(background.gameObject.activeSelf);

			Open("AchievementPanelView");
			Assert.Equal((Color)new Color32(193, 193, 243, 255), background.Background.color);
			Assert.Equal((Color)new Color32(213, 202, 255, 255), background.Foreground.color);
			Assert.Equal(0, background.Canvas.sortingOrder);
			Host.Tap("AchievementPanelView", "OnCloseButtonClick");
			Assert.False(background.gameObject.activeSelf);
		}

		[Fact]
		public void ShopShowsSlotOffersTimersAndRefillsEnergyWithGems()
		{
			Open("ShopPanelView");
			// Slot views #0 to #3 hold shop slots 1 to 4. The fifth grid child is inactive, so
			// four slots are shown.
			var slots = Enumerable.Range(0, 4).Select(i => View<ShopBuyElementView>("ShopBuyElementView#" + i)).ToList();
			Assert.Equal(new[] { 1, 2, 3, 4 }, slots.Select(x => x.UserShopSlot.Slot));
			Assert.False(View<ShopPanelView>().ElementGrid.transform.GetChild(4).gameObject.activeSelf);

			// Slot 1 is free, slot 2 needs a video, slot 3 costs 100, and slot 4 is locked until
			// diner level 2.
			Assert.True(slots[0].FreeText.gameObject.activeSelf);
			Assert.False(slots[0].CurrencyAmountText.gameObject.activeSelf);
			Assert.False(slots[0].VideoText.gameObject.activeSelf);
			Assert.True(slots[1].VideoText.gameObject.activeSelf);
			Assert.False(slots[1].FreeText.gameObject.activeSelf);
			Assert.Equal("100", slots[2].CurrencyAmountText.text);
			Assert.True(slots[2].CurrencyAmountText.gameObject.activeSelf);
			Assert.True(slots[3].LockedContainer.activeSelf);
			Assert.Equal("Unlocks at Lv. 2", slots[3].UnlockDinerLevelText.text);

			Host.Wait(600);
			var shown = Shown("ShopPanelView");
			var left = UserService.UserData.ShopBuyRefreshRemainTime;
			Assert.InRange(left, 2990, 3000);
			// The text is minutes plus zero-padded seconds; for example 2995 seconds reads
			// "Refresh in 49m 55s". No remaining-time text shows while energy is full at 5/5.
			Assert.Contains("ShopBuyRemainTimeText: Refresh in " + left / 60 + "m " + (left % 60).ToString("00") + "s", shown);
			Assert.Contains("NormalGachaEnergyText: 5/5", shown);
			Assert.DoesNotContain(shown, x => x.StartsWith("NormalGachaRemainTimeText"));

			var gacha = UserService.GetUserShopGacha(1);
			// Using all five energy starts the refill timer. After a 60-second wait it shows 9m
			// 00s to the next point, and the refill button appears.
			for (var i = 0; i < 5; i++)
			{
				UserService.UseShopGachaEnergy(gacha);
			}
			Host.Wait(60);
			shown = Shown("ShopPanelView");
			Assert.Contains("NormalGachaEnergyText: 0/5", shown);
			Assert.Contains("NormalGachaRemainTimeText: +1 in 9m 00s", shown);
			Assert.True(View<ShopPanelView>().NormalRefillEnergyButton.gameObject.activeSelf);

			Host.Tap("ShopPanelView", "OnNormalOpenRefillButtonClick");
			Host.Wait(1);
			shown = Shown("ShopPanelView");
			Assert.Contains("RefillGachaCountText: 0/5", shown);
			Assert.Contains("RefillEnergyGemText: 10", shown);

			// Confirming the refill takes 20 - 10 = 10 gems, sets energy to 5/5 and hides the
			// refill container.
			Host.Tap("ShopPanelView", "OnRefillEnergyButtonClick");
			Assert.Equal(10, UserService.UserData.UserGem);
			Assert.Contains("NormalGachaEnergyText: 5/5", Shown("ShopPanelView"));
			Assert.False(View<ShopPanelView>().RefillContainer.activeSelf);
		}

		[Fact]
		public void CoinSlotChargesOnlyWhenThePlayerCanPay()
		{
			Open("ShopPanelView");
			// Spending 450 leaves 50 coins, short of the slot's 100. The buy button is disabled
			// and the tap shows "Not enough coins." with nothing charged or granted.
			var slot = UserService.GetUserShopSlot(3);
			var ingredientId = slot.ShopBuyConfig.IngredientId;
			var quantity = Quantity(ingredientId);
			UserService.SpendCoin(450);

			Host.Tap("ShopBuyElementView#2", "OnBuyButtonClick");
			var panel = View<ShopSlotPanelView>();
			Assert.True(panel.IsShowing());
			Assert.False(panel.BuyButton.enabled);
			Assert.Contains("BuyCurrencyAmountText: 100", Shown("ShopSlotPanelView"));
			Assert.Contains("TitleText: Buy " + UserService.GetOtherText("IngredientName", ingredientId) + "?", Shown("ShopSlotPanelView"));

			Host.Tap("ShopSlotPanelView", "OnBuyButtonClick");
			Assert.Equal(new[] { "AlertText: Not enough coins." }, Shown("AlertPanelView"));
			Assert.Equal(50, UserService.UserData.UserCoin);
			Assert.Equal(quantity, Quantity(ingredientId));
			Assert.False(slot.Purchased);

			// With 150 coins the button is enabled. Buying charges 100 (back to 50), adds one
			// ingredient, marks the slot purchased and shows its sold container.
			UserService.EarnCoin(100);
			Host.Tap("ShopBuyElementView#2", "OnBuyButtonClick");
			Assert.True(panel.BuyButton.enabled);
			Host.Tap("ShopSlotPanelView", "OnBuyButtonClick");
			Assert.Equal(50, UserService.UserData.UserCoin);
			Assert.Equal(quantity + 1, Quantity(ingredientId));
			Assert.True(slot.Purchased);
			Assert.False(panel.IsShowing());
			Assert.Contains("AmountText: x1", Shown("EarnPanelView"));
			Assert.True(View<ShopBuyElementView>("ShopBuyElementView#2").SoldContainer.activeSelf);
		}

		[Fact]
		public void GemSlotStaysTappableWhenShortAndChargesGems()
		{
			// Levelling up unlocks slot 4. The loop refreshes the shop until slot 4 holds config
			// 7, and only exits once a refresh lands on it.
			UserService.DinerLevelUp();
			var slot = UserService.GetUserShopSlot(4);
			while (slot.ShopBuyConfigId != 7)
			{
				UserService.RefreshShop();
			}
			var quantity = Quantity(7);
			// 20 - 17 leaves 3 gems, short of the price. Unlike the coin slot, the buy button
			// stays enabled and the tap shows "Not enough gems.". After earning 2, the purchase
			// takes all 5 gems and grants 3 of ingredient 7.
			UserService.SpendGem(17);
			Open("ShopPanelView");

			Host.Tap("ShopBuyElementView#3", "OnBuyButtonClick");
			var panel = View<ShopSlotPanelView>();
			Assert.True(panel.BuyButton.enabled);
			Host.Tap("ShopSlotPanelView", "OnBuyButtonClick");
			Assert.Equal(new[] { "AlertText: Not enough gems." }, Shown("AlertPanelView"));
			Assert.Equal(3, UserService.UserData.UserGem);
			Assert.Equal(quantity, Quantity(7));

			UserService.EarnGem(2);
			Host.Tap("ShopSlotPanelView", "OnBuyButtonClick");
			Assert.Equal(0, UserService.UserData.UserGem);
			Assert.Equal(quantity + 3, Quantity(7));
			Assert.True(slot.Purchased);
		}

		[Fact]
		public void FreeAndVideoSlotsGrantWithoutChargingAndOnlyOnce()
		{
			Open("ShopPanelView");
			var free = UserService.GetUserShopSlot(1).ShopBuyConfig;
			var video = UserService.GetUserShopSlot(2).ShopBuyConfig;
			var panel = View<ShopSlotPanelView>();

			var quantity = Quantity(free.IngredientId);
			// The free slot shows FreeButton in place of BuyButton but is confirmed through
			// OnBuyButtonClick, and it grants 2. Tapping the sold slot again neither reopens the
			// panel nor grants more.
			Host.Tap("ShopBuyElementView#0", "OnBuyButtonClick");
			Assert.True(panel.FreeButton.gameObject.activeSelf);
			Assert.False(panel.BuyButton.gameObject.activeSelf);
			Host.Tap("ShopSlotPanelView", "OnBuyButtonClick");
			Assert.Equal(quantity + 2, Quantity(free.IngredientId));

			Host.Tap("ShopBuyElementView#0", "OnBuyButtonClick");
			Assert.False(panel.IsShowing());
			Assert.Equal(quantity + 2, Quantity(free.IngredientId));

			quantity = Quantity(video.IngredientId);
			// The video slot grants 3 through OnVideoButtonClick and adds one to the WatchVideo
			// achievement. Coins and gems stay at their starting 500 and 20.
			Host.Tap("ShopBuyElementView#1", "OnBuyButtonClick");
			Assert.True(panel.VideoButton.gameObject.activeSelf);
			Assert.False(panel.FreeButton.gameObject.activeSelf);
			Host.Tap("ShopSlotPanelView", "OnVideoButtonClick");
			Assert.Equal(quantity + 3, Quantity(video.IngredientId));
			Assert.Equal(1, UserService.UserAchievementList.Single(x => x.AchievementType == "WatchVideo").Amount);
			Assert.False(panel.IsShowing());

			Assert.Equal(500, UserService.UserData.UserCoin);
			Assert.Equal(20, UserService.UserData.UserGem);
		}

		[Fact]
		public void PassPanelListsFourPacksAndGrantsNothingWhileUnpaid()
		{
			Open("PassIAPPanelView");
			// Four elements, each showing a name and then a price, in this order.
			Assert.Equal(new[]
			{
				"StoreProductNameText: Event Pass", "StoreProductPriceText: $2.99",
				"StoreProductNameText: Event Pack S", "StoreProductPriceText: $4.99",
				"StoreProductNameText: Event Pack M", "StoreProductPriceText: $9.99",
				"StoreProductNameText: Event Pack L", "StoreProductPriceText: $19.99",
			}, Shown("PassIAPPanelView"));

			// Without a paid answer, buying element #1 (store product 22) leaves currencies and
			// PurchaseCount unchanged.
			Host.Tap("PassIAPElementView#1", "OnBuyButtonClick");
			Assert.Equal(500, UserService.UserData.UserCoin);
			Assert.Equal(20, UserService.UserData.UserGem);
			Assert.Equal(0, UserService.GetUserStoreProduct(22).PurchaseCount);

			Host.Tap("PassIAPPanelView", "OnRestoreButtonClick");
			Assert.Equal(new[] { "AlertText: Purchases restored." }, Shown("AlertPanelView"));
		}

		[Fact]
		public void PaidPassPackIsGranted()
		{
			// With AnswerPaid set, the same purchase adds 3000 coins (500 → 3500), 50 gems (20 →
			// 70) and 8 magic powder, and counts one purchase of product 22.
			StandInStore.AnswerPaid = true;
			Open("PassIAPPanelView");
			Host.Tap("PassIAPElementView#1", "OnBuyButtonClick");

			Assert.Equal(3500, UserService.UserData.UserCoin);
			Assert.Equal(70, UserService.UserData.UserGem);
			Assert.Equal(8, UserService.UserData.UserMagicPowder);
			Assert.Equal(1, UserService.GetUserStoreProduct(22).PurchaseCount);
		}
	}
}
