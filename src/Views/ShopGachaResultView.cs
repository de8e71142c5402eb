/*
 * Fills one gacha reward card from a GachaItemInfo, and prefers the ingredient reward when both an
 * ingredient and a currency type are set. An ingredient shows its rarity text, its icon and "x"
 * plus its quantity. A currency shows a localized name, a shortened amount and an "icon_" sprite
 * named from the lowercased type. A null info, or one with neither reward, hides the card.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUARENEX.Views
{
    public class ShopGachaResultView : BaseElementView
    {
        public Text RewardTypeText;
        
        public Image IngredientIcon;
        public Image CurrencyIcon;

        public Text RewardAmountText;
                
        public GameObject BonusFrame;

        public void Init(Services.GachaItemInfo gachaItemInfo, bool withBonus = false) {
            if (gachaItemInfo != null && gachaItemInfo.Ingredient != null) {
                gameObject.SetActive(true);

                ViewManager.UpdateRarityText(RewardTypeText, gachaItemInfo.Ingredient.Rarity);

                IngredientIcon.sprite = ViewManager.UIAtlas.GetSprite(gachaItemInfo.Ingredient.Icon);
                IngredientIcon.gameObject.SetActive(true);

                RewardAmountText.text = "x" + gachaItemInfo.IngredientQuantity.ToString();

                CurrencyIcon.gameObject.SetActive(false);

                // withBonus sets the bonus frame in both reward branches; the hidden branch leaves
                // the frame as it was.
                BonusFrame.SetActive(withBonus);

            } else if (gachaItemInfo != null && !string.IsNullOrEmpty(gachaItemInfo.CurrencyType)) {
                gameObject.SetActive(true);

                // For a CurrencyType of "Gem" the text key becomes "GemText" and the icon below
                // becomes "icon_gem".
                RewardTypeText.text = UserService.GetUIText(gachaItemInfo.CurrencyType + "Text");

                RewardAmountText.text = QUARENEX.Converters.ShortenNumberText(gachaItemInfo.CurrencyAmount);

                CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + gachaItemInfo.CurrencyType.ToLower());

                IngredientIcon.gameObject.SetActive(false);

                CurrencyIcon.gameObject.SetActive(true);

                BonusFrame.SetActive(withBonus);

            } else {
                gameObject.SetActive(false);
            }

            RefreshLanguage();

        }

    } // ShopGachaResultView
} // Views
