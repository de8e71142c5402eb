/*
 * Displays one shop slot: whether it is visible, locked, offering an ingredient or already sold,
 * and what price it asks. Init stores the UserShopSlot and calls UpdateUI, which must run again
 * whenever the slot changes; OnBuyButtonClick does this itself after a purchase. A locked slot is
 * shown only when the slot before it is unlocked, so the player sees the next locked slot but none
 * after it. Buying first checks that there is room for more ingredients, then opens
 * ShopSlotPanelView with a callback that buys through UserService and shows the earned ingredient.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QUARENEX.Business;
using QUARENEX.Services;

namespace QUARENEX.Views
{
    public class ShopBuyElementView : BaseElementView
    {
        public Button BuyButton;
        public GameObject IngredientContainer;
        public Image IngredientIcon;
        public Text QuantityText;
        public Text OwnedQuantityText;
        public Image CurrencyIcon;
        public Text CurrencyAmountText;
        public Text VideoText;
        public Text FreeText;
        public GameObject SoldContainer;
        public Image SoldIngredientIcon;
        public GameObject LockedContainer;
        public Text UnlockDinerLevelText;

        /// <summary>
        /// Set by Init; when it is null, UpdateUI hides the whole element.
        /// </summary>
        public UserShopSlot UserShopSlot { get; set; }

        public void Init(UserShopSlot userShopSlot)
        {
            UserShopSlot = userShopSlot;

            UpdateUI();
        }

        public void UpdateUI()
        {
            if (UserShopSlot != null)
            {
                if (UserShopSlot.IsUnlocked)
                    gameObject.SetActive(true);
                else
                {
                    // A locked slot n appears only if slot n-1 exists and is unlocked; with slots
                    // 1 to 3 unlocked, locked slot 4 shows and locked slot 5 stays hidden.
                    var previousUserShopSlot = UserService.GetUserShopSlot(UserShopSlot.Slot - 1);
                    gameObject.SetActive(previousUserShopSlot != null && previousUserShopSlot.IsUnlocked);
                }
            }
            else
                gameObject.SetActive(false);

            if (UserShopSlot != null)
            {
                LockedContainer.SetActive(!UserShopSlot.IsUnlocked);
                // The offer and the sold view never show together, both stay hidden when the slot
                // has no ShopBuyConfig, and the buy button is enabled only while the offer is
                // shown.
                IngredientContainer.SetActive(UserShopSlot.ShopBuyConfig != null && !UserShopSlot.Purchased);
                SoldContainer.SetActive(UserShopSlot.ShopBuyConfig != null && UserShopSlot.Purchased);
                BuyButton.enabled = UserShopSlot.ShopBuyConfig != null && !UserShopSlot.Purchased;

                if (UserShopSlot.IsUnlocked)
                {
                    if (UserShopSlot.ShopBuyConfig != null)
                    {
                        var userIngredient = UserService.GetUserIngredient(UserShopSlot.ShopBuyConfig.IngredientId);
                        // The same sprite goes to the offer and to the sold overlay, so a sold
                        // slot still shows which ingredient it held.
                        IngredientIcon.sprite = SoldIngredientIcon.sprite = ViewManager.UIAtlas.GetSprite(userIngredient.Ingredient.Icon);
                        QuantityText.text = "x" + UserShopSlot.ShopBuyConfig.Quantity.ToString();
                        OwnedQuantityText.text = userIngredient.Quantity.ToString();

                        // Coin, Gem and Cash show a price with an icon named from the lowercase
                        // type, so Gem gives icon_gem, and an amount of 0 or less shows the free
                        // label instead. Video shows only the video label, and any other type
                        // leaves these labels as they were.
                        switch (UserShopSlot.ShopBuyConfig.UnlockType)
                        {
                            case "Coin":
                            case "Gem":
                            case "Cash":
                                VideoText.gameObject.SetActive(false);
                                if (UserShopSlot.ShopBuyConfig.UnlockRequireAmount > 0)
                                {
                                    FreeText.gameObject.SetActive(false);
                                    CurrencyAmountText.gameObject.SetActive(true);
                                    CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + UserShopSlot.ShopBuyConfig.UnlockType.ToLower());
                                    CurrencyAmountText.text = Converters.ShortenNumberText(UserShopSlot.ShopBuyConfig.UnlockRequireAmount);
                                }
                                else
                                {
                                    FreeText.gameObject.SetActive(true);
                                    CurrencyAmountText.gameObject.SetActive(false);
                                }
                                break;
                            case "Video":
                                CurrencyAmountText.gameObject.SetActive(false);
                                FreeText.gameObject.SetActive(false);
                                VideoText.gameObject.SetActive(true);
                                break;
                        }
                    }
                }
                else
                    UnlockDinerLevelText.text = string.Format(UserService.GetUIText("LevelText2"), UserShopSlot.ShopSlot.UnlockDinerLevel);
            }
        }

        public void OnBuyButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            // Clicks on an empty or already sold slot only play the sound.
            if (UserShopSlot.ShopBuyConfig == null)
                return;

            if (UserShopSlot.Purchased)
                return;

            // A full ingredient inventory leads to IngredientFullPanelView and skips the purchase.
            if (!UserService.CanEarnIngredient())
            {
                ViewManager.IngredientFullPanelView.Show(true);
                ViewManager.IngredientFullPanelView.Init();
            }
            else
            {
                // The purchase runs only when ShopSlotPanelView invokes this callback, and
                // ShopBuyConfig is checked again at that point; UpdateUI afterwards switches this
                // element to its sold state if BuyIngredient marked the slot as purchased.
                ViewManager.ShopSlotPanelView.Init(UserShopSlot, () =>
                {
                    if (UserShopSlot.ShopBuyConfig != null)
                    {
                        UserService.BuyIngredient(UserShopSlot);

                        var ingredient = UserService.GetIngredient(UserShopSlot.ShopBuyConfig.IngredientId);
                        ViewManager.EarnPanelView.Show(true);
                        ViewManager.EarnPanelView.Init(ingredient, UserShopSlot.ShopBuyConfig.Quantity);

                        UpdateUI();
                    }
                });
                ViewManager.ShopSlotPanelView.Show(true);
            }
        }
    }
}
