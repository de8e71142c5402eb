/*
 * A face-down gacha card that the player flips to reveal what was put on it. The owning
 * ShopGachaPanelView, cached by Init, calls ResetLayout first and may then assign an ingredient, a
 * currency bonus or bonus coins. A click flips the card. After the flip, the tile reports each
 * assigned reward back to the panel and consumes one attempt. Shown stops the same card from being
 * flipped twice.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUARENEX.Views
{
    public class ShopGachaTileView : BaseElementView
    {
        /// <summary>
        /// Set only in Init; OnItemButtonClick dereferences it, so Init must run before the first
        /// click.
        /// </summary>
        private ShopGachaPanelView _parent;

        public QUARENEX.Business.Ingredient Ingredient {get;set;}
        public int IngredientQuantity {get;set;}

        public QUARENEX.Services.GachaItemInfo BonusItem;
        public int BonusCoin;

        public bool Shown {get;set;}

        public Image Background;
        public Image ItemIcon;
        public Image Block;

        public void Init() {
            _parent = ViewManager.ShopGachaPanelView;
        }

        public void ResetLayout(int shopGachaId) {
            Ingredient = null;
            IngredientQuantity = 0;

            BonusItem = null;
            BonusCoin = 0;

            Shown = false;

            ItemIcon.gameObject.SetActive(false);

            Block.transform.localScale = new Vector3(1, 1, 1);
            // The card starts face down: the cover Block is at full width and the Background is
            // squashed to zero width, so the flip can grow it back.
            Background.transform.localScale = new Vector3(0, 1, 1);

            // Ids 1 and 2 pick the coin and gem card backs; any other id keeps the previous Block
            // sprite.
            switch(shopGachaId) {
            case 1:
                Block.sprite = ViewManager.UIAtlas.GetSprite("shop_gacha_card_coin");
                break;
            case 2:
                Block.sprite = ViewManager.UIAtlas.GetSprite("shop_gacha_card_gem");    
                break;        
            }
        }

        public void UpdateIngredientInfo(QUARENEX.Business.Ingredient ingredient, int quantity) {
            Ingredient = ingredient;
            IngredientQuantity = quantity;

            ItemIcon.gameObject.SetActive(true);

            ItemIcon.sprite = ViewManager.UIAtlas.GetSprite(Ingredient.Icon);
            // Ingredient icons are drawn at 60x60, while currency and coin icons use 50x50.
            ItemIcon.GetComponent<RectTransform>().SetSize(new Vector2(60, 60));
        }

        public void UpdateShopGachaBonus(QUARENEX.Services.GachaItemInfo bonusItem) {

            BonusItem = bonusItem;

            ItemIcon.gameObject.SetActive(true);

            ItemIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + BonusItem.CurrencyType.ToLower());
            ItemIcon.GetComponent<RectTransform>().SetSize(new Vector2(50, 50));
        }

        public void UpdateBonusCoin(int amount) {
            BonusCoin = amount;

            ItemIcon.gameObject.SetActive(true);

            ItemIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_coin");
            ItemIcon.GetComponent<RectTransform>().SetSize(new Vector2(50, 50));
        }

        public void OnItemButtonClick() {
            if (!UserService.IsTutorialFinished("PatternHintDialog")) {
                return;
            }
            
            if (!Shown && _parent.HasAttemptCountAndItem()) {
                // A tile with no ingredient, no bonus item and no positive coin amount is an empty
                // card. It plays the incorrect sound, but it still flips and still consumes an
                // attempt.
                if (Ingredient == null && BonusItem == null && BonusCoin <= 0) {
                    SoundManager.Play("SFX_card_incorrect");
                } else {
                    SoundManager.Play("SFX_card_select");
                }

                PlayShowAnimation(() => {
                    if (Ingredient != null) {
                        _parent.CheckUnlockIngredient(Ingredient, IngredientQuantity);
                    } 

                    if (BonusItem != null) {
                        _parent.CheckUnlockShopGachaBonus(BonusItem);
                    } 

                    if (BonusCoin > 0) {
                        _parent.CheckUpdateBonusCoin(BonusCoin);
                    }

                    // Runs once per flip, after the reward checks, whether or not the card held
                    // anything.
                    _parent.UpdateAttemptCount(false);
                });
            }
        }

        public void PlayShowAnimation(Action callback = null) {
            ViewManager.GameOverlayView.ShowBlocker();

            // Shown is set before the tweens start, so another click during the flip sees it and
            // does nothing.
            Shown = true;

            if (Ingredient != null || BonusItem != null || BonusCoin > 0) {
                Background.sprite = ViewManager.UIAtlas.GetSprite("shop_gacha_card_ingredient");
            } else {
                Background.sprite = ViewManager.UIAtlas.GetSprite("shop_gacha_card_empty");
            }

            // The flip is two chained 0.1 s halves: the cover shrinks to zero width, then the
            // background grows to full width. The callback runs after about 0.2 s.
            Block.transform.DOScaleX(0, 0.1f).OnComplete(() => {
                    Background.transform.DOScaleX(1, 0.1f).OnComplete(() => {

                            if (callback != null) callback();

                            ViewManager.GameOverlayView.HideOverlay();
                        });
                });
        }

        public void PlayHideAnimation() {
            // Hiding still marks the tile as Shown, so a hidden card cannot be flipped again until
            // ResetLayout clears the flag.
            Shown = true;

            Background.transform.DOScaleX(0, 0.1f).OnComplete(() => {
                    Block.transform.DOScaleX(1, 0.1f);
                });
        }
        
    } // ShopGachaTileView
} // Views
