/*
 * Shows one purchasable pass product. Init looks the product up by SKU, fills in the icon, the
 * localized name and the price, and the buy button passes that SKU to IAPService.Purchase.
 */
using UnityEngine;
using UnityEngine.UI;

using QUARENEX.Business;
using QUARENEX.Models;
using QUARENEX.Services;
using Melsatra;

namespace QUARENEX.Views
{
    public class PassIAPElementView : BaseElementView
    {

        public Image StoreProductIcon;
        public Text StoreProductNameText;
        public Text StoreProductPriceText;

        protected StoreProduct _storeProduct;

        public void Init(string sku)
        {
            UpdateScrollRect();

            // Set here and read by OnBuyButtonClick, so Init must run before the button can work.
            _storeProduct = UserService.GetStoreProductBySku(sku);

            StoreProductIcon.sprite = ViewManager.UIAtlas.GetSprite(_storeProduct.Icon);
            StoreProductNameText.text = UserService.GetOtherText("StoreProductName", _storeProduct.StoreProductId);
            
            var localizedString = UserService.IAPService.GetProductLocalizedString(_storeProduct.Sku);

            // When the store gives no localized price, the configured PurchaseCost is formatted
            // into the USDText template instead.
            StoreProductPriceText.text = localizedString == string.Empty ? string.Format(UserService.GetUIText("USDText"), _storeProduct.PurchaseCost) : localizedString;
        }

        public void OnBuyButtonClick()
        {
            SC.Resolve<IAPService>().Purchase(_storeProduct.Sku);
        }

    }
}
