/*
 * Shows one pattern card. With an ingredient it shows the ingredient's icon over the ingredient
 * card background. With a null ingredient it hides the icon and uses the empty card background.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUARENEX.Views
{
    public class ShopGachaPatternView : BaseElementView
    {
        public Image Background;

        public Image IngredientIcon;

        public QUARENEX.Business.Ingredient Ingredient {get;set;}

        public void Init(QUARENEX.Business.Ingredient ingredient) {
            Ingredient = ingredient;
            // The icon is hidden for a null ingredient, and the null branch below never reads
            // Ingredient.Icon.
            IngredientIcon.gameObject.SetActive(Ingredient != null);

            if (Ingredient != null) {
                IngredientIcon.sprite = ViewManager.UIAtlas.GetSprite(Ingredient.Icon);
                Background.sprite = ViewManager.UIAtlas.GetSprite("shop_gacha_card_ingredient");
            } else {
                Background.sprite = ViewManager.UIAtlas.GetSprite("shop_gacha_card_empty");
            }
        }

    } // ShopGachaPatternView
} // Views
