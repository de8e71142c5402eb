/*
 * Confirmation popup for buying one shop slot's ingredient. Init fills the ingredient details from
 * the slot's ShopBuyConfig. It then picks the action from the unlock type and price: a Video
 * button for "Video", a Free button for a price of 0, or a Buy button otherwise. The Buy and Video
 * paths end by calling the caller's callback and closing the panel. The ads service is resolved
 * lazily on first use.
 */
using Pixio;
using System;
using System.Linq.Expressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUARENEX.Views
{
    public class ShopSlotPanelView : BasePanelView
    {
        private Pixio.AdsService.IAdsService _adsService;

        public Text TitleText;

        public GameObject IngredientContainer;

        public Image IngredientIcon;
        public Text IngredientRarityText;
        public Text IngredientQuantityText;
        public Text OwnedIngredientQuantityText;

        public Button BuyButton;
        public Image BuyButtonBackground;
        public Image BuyCurrencyIcon;
        public Text BuyCurrencyAmountText;

        public Button VideoButton;
        public Button FreeButton;

        private Action _callback;

        private string _unlockType;
        private int _unlockRequireAmount;

        private bool _adsWatched;

        /// <summary>
        /// Resolved from the service container on first access and then cached; if resolution
        /// leaves it null, the next access tries again.
        /// </summary>
        protected Pixio.AdsService.IAdsService AdsService {
            get {
                if (_adsService == null) {
                    Pixio.SC.TryResolve<Pixio.AdsService.IAdsService>(out _adsService);
                }
                return _adsService;
            }
        }

        public QUARENEX.Business.UserShopSlot UserShopSlot {
            get;set;
        }

        public void Init(QUARENEX.Business.UserShopSlot userShopSlot, Action callback) {
            UserShopSlot = userShopSlot;
            _callback = callback;

            _adsWatched = false;

            IngredientContainer.SetActive(UserShopSlot.ShopBuyConfig != null);

            QUARENEX.Business.UserIngredient userIngredient = UserService.GetUserIngredient(UserShopSlot.ShopBuyConfig.IngredientId);

            TitleText.text = string.Format(UserService.GetUIText("BuyShopSlotPanelText1"), UserService.GetOtherText("IngredientName", userIngredient.IngredientId));

            ViewManager.UpdateRarityText(IngredientRarityText, userIngredient.Ingredient.Rarity);
            IngredientIcon.sprite = ViewManager.UIAtlas.GetSprite(userIngredient.Ingredient.Icon);

            IngredientQuantityText.text = "x" + UserShopSlot.ShopBuyConfig.Quantity.ToString();
            
            OwnedIngredientQuantityText.text = userIngredient.Quantity.ToString();

            // Prepare cost
            _unlockType = UserShopSlot.ShopBuyConfig.UnlockType;
            _unlockRequireAmount = UserShopSlot.ShopBuyConfig.UnlockRequireAmount;

            // For an unlock type of "Coin" the sprite name is "icon_coin".
            BuyCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + _unlockType.ToLower());
            BuyCurrencyAmountText.text = Converters.ShortenNumberText(_unlockRequireAmount);

            ViewManager.UpdateBuyCurrencyText(BuyCurrencyAmountText, _unlockType);

            // Non-video slots show Free for a price of 0 and Buy for a positive price; a negative
            // price shows neither.
            if (_unlockType != "Video") {
                VideoButton.gameObject.SetActive(false);

                FreeButton.gameObject.SetActive(_unlockRequireAmount == 0);

                BuyButton.gameObject.SetActive(_unlockRequireAmount > 0);

                // Affordability greys out the button only for non-gem currencies. Gem prices keep
                // the purple button enabled, and the click goes through CheckCanSpendCurrency.
                if (_unlockType != "Gem") {
                    bool canSpend = UserService.CanSpendCurrency(_unlockType, _unlockRequireAmount);

                    // With the Button component disabled, clicks on the grey button do nothing.
                    BuyButton.enabled = canSpend;
                    BuyButtonBackground.sprite = ViewManager.UIAtlas.GetSprite(canSpend ? "button_blue_2" : "button_grey_2");
                } else {
                    BuyButton.enabled = true;
                    BuyButtonBackground.sprite = ViewManager.UIAtlas.GetSprite("button_purple_2");
                }
            } else {
                VideoButton.gameObject.SetActive(true);

                FreeButton.gameObject.SetActive(false);
                BuyButton.gameObject.SetActive(false);
            }
           
            RefreshLanguage();
        }

        public override void OnCloseButtonClick() {
            if (_unlockType == "Video") {
                // Closing a video offer is tracked as "no", the counterpart of the "yes" sent when
                // the ad starts.
                UserService.TrackStats("shopbuy_video", "no", string.Empty, string.Empty);
            }

            base.OnCloseButtonClick();
        }

        public void OnBuyButtonClick() {
            SoundManager.PlayButtonGeneral();

            ViewManager.CheckCanSpendCurrency(_unlockType, _unlockRequireAmount, () => {
                // _callback is invoked without a null check, so Init must have been given one.
                _callback();

                Close();
            });
        }

        public void OnVideoButtonClick() {
            SoundManager.PlayButtonGeneral();
            Debug.Log(AdsService);

            // The cheat flag grants the reward at once: no ad plays, nothing is tracked and the
            // _adsWatched guard is bypassed.
            if (UserService.CheatSkipVideo) {
                HandleAdsWatched();

                return;
            }

            // If no ad is available, show no ad available UI
            if (AdsService == null || !AdsService.HasAds(ProjectApplicationDetails.CurrentDetails.DefaultAdZoneKey)) {
                ViewManager.NoAdsPanelView.Show(true);
                ViewManager.NoAdsPanelView.Init();

                return;
            } 
            
            // _adsWatched is set before the ad plays, so repeated taps start no second ad; Init
            // clears it for the next opening.
            if (!_adsWatched) {
                UserService.TrackStats("shopbuy_video", "yes", string.Empty, string.Empty);
                _adsWatched = true;

                SoundManager.Pause();

                // The played flag is not read: sound resumes and the reward is granted whenever
                // the ad callback fires.
                AdsService.PlayAd(ProjectApplicationDetails.CurrentDetails.DefaultAdZoneKey, (played) => {
                    SoundManager.Resume();

                    HandleAdsWatched();
                });
            }
        }

        private void HandleAdsWatched() {
            // Every rewarded path adds 1 to the "WatchVideo" achievement, including the cheat
            // skip.
            UserService.UpdateAchievementAmount("WatchVideo", 1);

            _callback();

            Close();
        }

    } // ShopSlotPanelView
} // Views
