/*
 * Lists a fixed set of four event-pack SKUs, creating one PassIAPElementView per SKU from a prefab
 * under ElementGrid. The rows are built on the first Init only. The restore button asks IAPService
 * to restore purchases and shows a success or failure alert.
 */
using UnityEngine;
using UnityEngine.UI;
using QUARENEX.Business;
using System.Collections.Generic;
using QUARENEX.Services;
using UnityEngine.Purchasing;
using Melsatra;

namespace QUARENEX.Views
{
    public class PassIAPPanelView : BasePanelView
    {
        public LayoutGroup ElementGrid;
        public GameObject ElementPrefab;

        /// <summary>
        /// Guards Init so that reopening the panel does not add a second set of rows.
        /// </summary>
        protected bool _inited = false;

        /// <summary>
        /// The row order on screen follows the order of this list.
        /// </summary>
        protected List<string> _skuList = new List<string>()
        {
            "quarenex_event_pack_555",
            "quarenex_event_pack_556",
            "quarenex_event_pack_557",
            "quarenex_event_pack_558"
        };

        public void Init()
        {
            // Later Init calls leave the rows as built the first time; nothing is refreshed.
            if (_inited == false)
            {
                _inited = true;
                foreach (var sku in _skuList)
                {
                    CreateElementView(sku);
                }
            }
        }

        public PassIAPElementView CreateElementView(string sku)
        {
            // Each row is parented to the grid, so the layout group positions it.
            var go = Instantiate<GameObject>(ElementPrefab, ElementGrid.transform);
            var elementView = go.GetComponent<PassIAPElementView>();

            // The element fetches its own product data and price text from the SKU.
            elementView.Init(sku);

            return elementView;
        }

        public void OnRestoreButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // The callback receives the restore result; both outcomes show the alert panel with a
            // UI text chosen by that result and no extra action.
            SC.Resolve<IAPService>().Restore(success =>
                {
                    if (success)
                    {
                        ViewManager.AlertPanelView.Show(true);
                        ViewManager.AlertPanelView.Init(UserService.GetUIText("RestoreSuccessText"), null);
                    }
                    else
                    {
                        ViewManager.AlertPanelView.Show(true);
                        ViewManager.AlertPanelView.Init(UserService.GetUIText("RestoreFailText"), null);
                    }
                });
        }

    }
}
