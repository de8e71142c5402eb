/*
 * Runs the shop screen. It shows a grid of buy slots, a countdown until the slot list refreshes,
 * and the normal gacha with its energy counter and a gem refill popup. Init may run on every
 * opening: one-time setup is guarded by _inited, while the subscriptions to the refresh timer and
 * gacha energy are added each time. Each handler is also called once directly, so the texts are
 * correct at once. Energy changes swap between the gacha button and the refill button, and a
 * confirmed refill spends gems and resets energy through UserService.
 */
using System.Collections;
using System.Collections.Generic;
using Pixio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq.Expressions;
using System.Linq;

namespace QUARENEX.Views
{
    public class ShopPanelView : BasePanelView
    {
        public ScrollRect ScrollRect;

        public NpcAnimator NpcAnimator;

        public Text ShopBuyRemainTimeText;

        public Text NormalGachaEnergyText;
        public Text NormalGachaRemainTimeText;
        public Button NormalGachaButton;
        public Button NormalRefillEnergyButton;

        public LayoutGroup ElementGrid;
        public GameObject ElementPrefab;
        public GameObject RefillContainer;
        public Image RefillBlocker;
        public GameObject RefillContent;
        public Text RefillGachaCountText;

        public Button RefillEnergyButton;
        public Text RefillEnergyGemText;

        private QUARENEX.Business.UserData _userData;
        private QUARENEX.Business.UserShopGacha _normalShopGacha;
        private List<QUARENEX.Business.UserShopSlot> _userShopSlotList;

        /// <summary>
        /// One view per shop slot, in the order of UserService.UserShopSlotList; UpdateElementList
        /// relies on that index match.
        /// </summary>
        private List<ShopBuyElementView> _elementList = new List<ShopBuyElementView>();
        private bool _inited;
        
        /// <summary>
        /// Gem price and target gacha of the refill popup that is currently open; set by
        /// UpdateRefillContainer and read when the refill is confirmed.
        /// </summary>
        private int _refillEnergyGem;
        private QUARENEX.Business.UserShopGacha _refillShopGacha;

        public void Init() {

            // Play
            SoundManager.PlayMusic("BG_shop");

            UserService.ResetShowShopRefreshed();

            // The element views, the user data and the normal gacha (id 1) are captured only on
            // the first Init; later Inits reuse these same instances.
            if (!_inited) {
                _inited = true;

                _elementList = UserService.UserShopSlotList.Select(x => CreateElementView(x)).ToList();

                _userData = UserService.UserData;
                
                _normalShopGacha = UserService.GetUserShopGacha(1);
            }

            // The tutorial check runs before the NPC visibility and the delayed scroll check,
            // because both read whether the tutorial has started.
            if (!UserService.IsTutorialFinished("ShopKeeperDialog")) {
                UserService.CheckStartTutorial("ShopKeeperDialog");    
            }

            NpcAnimator.gameObject.SetActive(!UserService.IsTutorialStarted("ShopKeeperDialog"));

            _userShopSlotList = UserService.UserShopSlotList;

            UpdateElementList();

            // Refresh user data subscribe
            AddDisposable(
                PropertyWeakSubscription.Subscribe(_userData, () => _userData.ShopBuyRefreshRemainTime, 
                    OnShopBuyRefreshRemainTimeChanged)
            );

            // Called right after subscribing so the countdown text is filled at once instead of at
            // the first change.
            OnShopBuyRefreshRemainTimeChanged();

            // Shop gacha data subscribe
            AddDisposable(
                PropertyWeakSubscription.Subscribe(_normalShopGacha, () => _normalShopGacha.Energy, 
                    OnNormalGachaEnergyChanged)
            );
            OnNormalGachaEnergyChanged();

            AddDisposable(
                PropertyWeakSubscription.Subscribe(_normalShopGacha, () => _normalShopGacha.EnergyRefreshRemainTime, 
                    OnNormalGachaRemainTimeChanged)
            );
            OnNormalGachaRemainTimeChanged();

            RefillContainer.SetActive(false);

            RefreshLanguage();

            // Runs 0.1 s later through Invoke by method name, so renaming DisableScrollRect needs
            // this string changed too.
            Invoke("DisableScrollRect", 0.1f);
        }

        public void DisableScrollRect() {
            ScrollRect.enabled = !UserService.IsTutorialStarted("ShopKeeperDialog");       
        }

        public ShopBuyElementView CreateElementView(QUARENEX.Business.UserShopSlot userShopSlot) {
            GameObject element = GameObject.Instantiate(ElementPrefab, ElementGrid.transform);
            ShopBuyElementView elementView = element.GetComponent<ShopBuyElementView>();
            elementView.Init(userShopSlot);
            return elementView;
        }

        public void UpdateElementList() {
            // Indexes _elementList with the same i as the current slot list, so the element list
            // must be at least as long as the slot list.
            for (int i = 0; i < _userShopSlotList.Count; i++) {
                _elementList[i].Init(_userShopSlotList[i]);
            }
        }

        public void OnShopBuyRefreshRemainTimeChanged() {
            ShopBuyRemainTimeText.text = string.Format(UserService.GetUIText("RefreshInText"), 
                Converters.UnitTimerText(_userData.ShopBuyRefreshRemainTime, true, 2));

            // Elements are re-initialized only when the remaining time equals the full refresh
            // period. For example, with a period of 3600 the handler fires on every change but
            // rebuilds only when the value reads 3600.
            if (_userData.ShopBuyRefreshRemainTime == UserService.GetShopBuyRefreshTime()) {
                UpdateElementList();
            }
        }

        public void OnNormalGachaEnergyChanged() {
            // For example, 3 of 5 energy shows "3/5".
            NormalGachaEnergyText.text = _normalShopGacha.Energy.ToString() + "/" + _normalShopGacha.MaxEnergy.ToString();

            // With energy left, the gacha button shows, the counter is green and the timer appears
            // only below max energy. At zero, the refill button replaces the gacha button, the
            // timer stays visible and the counter turns red.
            if (_normalShopGacha.Energy > 0) {
                NormalGachaButton.gameObject.SetActive(true);
                NormalRefillEnergyButton.gameObject.SetActive(false);

                NormalGachaEnergyText.color = new Color32(116, 237, 95, 255);

                NormalGachaRemainTimeText.gameObject.SetActive(_normalShopGacha.Energy < _normalShopGacha.MaxEnergy);

                // An open refill popup for this gacha (id 1) closes itself once energy is above
                // zero again.
                if (RefillContainer.activeSelf && _refillShopGacha != null 
                    && _refillShopGacha.ShopGachaId == 1) {
                    RefillContainer.SetActive(false);
                }
            } else {
                NormalGachaButton.gameObject.SetActive(false);
                NormalRefillEnergyButton.gameObject.SetActive(true);

                NormalGachaRemainTimeText.gameObject.SetActive(true);

                NormalGachaEnergyText.color = Color.red;
            }
           
        }

        public void OnNormalGachaRemainTimeChanged() {
             NormalGachaRemainTimeText.text = string.Format(UserService.GetUIText("EnergyRemainTimeText"), 
                Converters.UnitTimerText(_normalShopGacha.EnergyRefreshRemainTime, true, 2));
        }

        public override void Close() {
            foreach (ShopBuyElementView elementView in _elementList) {
                elementView.ClearDisposables();
            }

            SoundManager.PlayMusic("BG_kitchen");

            base.Close();
        }

        public void OnNormalGachaButtonClick() {
            SoundManager.PlayButtonGeneral();

            // When ingredients cannot be earned, the full-inventory panel opens instead of the
            // gacha, and the rest of this handler, including the tutorial step, does not run.
            if(!UserService.CanEarnIngredient())
            {
                ViewManager.IngredientFullPanelView.Show(true);
                ViewManager.IngredientFullPanelView.Init();
                return;
            }

            if (UserService.IsTutorialStarted("NormalGachaArrow")) {
                UserService.CheckFinishTutorial("NormalGachaArrow");
            }

            if (UserService.IsTutorialFinished("FinishDialog")) {
                UserService.TrackFirstOpenStats("firstopen_shopgacha");
            }

            ViewManager.ShopGachaPanelView.Show(true);
            ViewManager.ShopGachaPanelView.Init(_normalShopGacha);
        }

        public void OnNormalOpenRefillButtonClick() {
            SoundManager.PlayButtonGeneral();

            UpdateRefillContainer(_normalShopGacha);

            StartCoroutine(ShowRefillAnimation());
        }

        private IEnumerator ShowRefillAnimation() {
            float duration = 0.2f;

            // The content stays hidden for the first 0.5 s while the blocker fades from clear to
            // 60% black over 0.15 s.
            RefillContainer.SetActive(true);

            RefillBlocker.color = new Color(0, 0, 0, 0);
            RefillContent.SetActive(false);

            RefillContainer.SetActive(true);

            RefillContent.transform.localScale = Vector3.one * 0.95f;

            RefillBlocker.DOColor(new Color(0, 0, 0, 0.6f), 0.15f);

            // The realtime waits, and SetUpdate(true) on the content tweens, keep the content
            // animating even when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(0.5f);

            RefillContent.gameObject.SetActive(true);

            // The content grows from 95% to 98% with an overshooting OutBack ease over 0.2 s, then
            // settles to 100% over 0.1 s.
            RefillContent.transform.DOScale(Vector3.one * 0.98f, duration).SetEase(Ease.OutBack, 5f).
                SetUpdate(true);

            yield return new WaitForSecondsRealtime(duration);

            RefillContent.transform.DOScale(Vector3.one, duration / 2).SetEase(Ease.OutQuad).
                SetUpdate(true);
        }

        private void UpdateRefillContainer(QUARENEX.Business.UserShopGacha userShopGacha) {
            _refillShopGacha = userShopGacha;

            // Only id 1 sets the count text and price here; any other id keeps whatever
            // _refillEnergyGem already holds.
            if (userShopGacha.ShopGachaId == 1) {
                RefillGachaCountText.text = NormalGachaEnergyText.text;
                _refillEnergyGem = UserService.GetShopGachaRefillGem(1);
            }

            RefillEnergyGemText.text = _refillEnergyGem.ToString();
        }

        public void OnRefillEnergyButtonClick() {
            SoundManager.PlayButtonCollect();

            // Spending, the energy reset and closing the popup happen only inside this callback,
            // so they take place only if CheckCanSpendCurrency invokes it.
            ViewManager.CheckCanSpendCurrency("Gem", _refillEnergyGem, () => {

                UserService.SpendCurrency("Gem", _refillEnergyGem);

                // Refill
                UserService.ResetShopGachaEnergy(_refillShopGacha);

                RefillContainer.SetActive(false);
            });
        }

        public void OnCloseRefillContainerButtonClick() {
            SoundManager.PlayButtonGeneral();

            RefillContainer.SetActive(false);
        }

        public override void RefreshLanguage() {
            foreach(ShopBuyElementView elementView in _elementList) {
                elementView.RefreshLanguage();
            }

            base.RefreshLanguage();
        }

    } // ShopPanelView
} // Views
