/*
 * Each time the object is enabled, shows either the purchase window or the thanks window,
 * depending on IapBuyed, and reports that popup to analytics. Once IapSubmited is set, the object
 * is destroyed.
 */
using UnityEngine;
using ZenteNo.Core;

namespace ZenteNo.UI.Popups
{
    [DisallowMultipleComponent]
    public class InAppPurchaseWindowShow : MonoBehaviour
    {
        public GameObject InAppPurchaseWindow;
        public GameObject ThanksWindow;

        void OnEnable()
        {
            var data = ApplicationData.Instance;
            if (data.IapSubmited)
            {
                Destroy(gameObject);
            }

            InAppPurchaseWindow.SetActive(!data.IapBuyed);
            ThanksWindow.SetActive(data.IapBuyed);

            if (data.IapBuyed)
            {
                AnalyticsManager.Instance.IapThanksPopupShow();
            }
            else
            {
                AnalyticsManager.Instance.IapBuyPopupShow();
            }
        }
    }
}
