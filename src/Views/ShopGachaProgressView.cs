/*
 * Shows or hides the whole progress marker; Init always starts it in the not-earned state, and
 * UpdateProgress toggles only the inner Progress object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUARENEX.Views
{
    public class ShopGachaProgressView : BaseElementView
    {
        public GameObject Progress;

        public void Init(bool show) {
            gameObject.SetActive(show);
            UpdateProgress(false);
        }

        public void UpdateProgress(bool earned) {
            Progress.SetActive(earned);
        }

    } // ShopGachaProgressView
} // Views
