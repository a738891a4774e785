/*
 * Starts a Google Play subscription purchase for one product and records the outcome in analytics
 * and SubscriptionManager. If the device cannot take subscriptions, a message popup offers to open
 * the store page instead. Purchase results arrive through static GoogleIABManager callbacks, and
 * each result clears both callbacks before it is handled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class SubscriptionGoogleFlow : SubscriptionFlow
    {
        const string GooglePlayURL = "https://play.google.com/store/apps/details?id=com.syvelix.ideiaskidsmx";
        string _sku;

        public SubscriptionGoogleFlow(string sku)
        {
            _sku = sku;
        }

        public override void Start()
        {
            Dictionary<string, string> dictionaryPlaying = new Dictionary<string, string>();
            // The "tela" value is the current SubscriptionUtils.Origin. The success and failure
            // handlers read it again before calling ResetOrigin.
            dictionaryPlaying.Add("tela", SubscriptionUtils.Origin);
            AnalyticsManager.Instance.LogEvent("NativePopup", dictionaryPlaying, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);

            if (GoogleIAB.areSubscriptionsSupported())
            {
                Debug.Log("Subscribing with SKU: "+_sku);

                // This flag is raised only on the purchase path, before the store purchase begins.
                SceneManager.Instance.DontReturnToWorld = true;

                // Both handlers are assigned with =, which replaces any earlier GoogleIABManager
                // handler, and they are set before purchaseProduct.
                GoogleIABManager.purchaseSucceededEvent = PurchaseSuccess;
                GoogleIABManager.purchaseFailedEvent = PurchaseFail;

                GoogleIAB.purchaseProduct(_sku);
            }
            else
            {
                Debug.Log("Subscription not supported");

                AnalyticsManager.Instance.LogEvent("Google Play account not set", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);

                // The store page opens only from the popup's callback.
                WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString("GooglePlayNotSupportedTitleKey"), LocationProvider.Instance.GetString("GooglePlayNotSupportedMessageKey"), () => {
                    Application.OpenURL(GooglePlayURL);
                });
            }
        }

        void PurchaseSuccess (GooglePurchase purchase)
        {
            RemovePurchaseActions();

            Debug.Log("googlePurchaseSucceededEvent: "+purchase);

            AnalyticsManager.Instance.LogEvent("Google Flow - Success", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);

            // Origin is added to the event before ResetOrigin runs. Reversing these two steps
            // would log the reset value.
            Dictionary<string, string> dictionaryPlaying = new Dictionary<string, string>();
            dictionaryPlaying.Add("produto", purchase.productId);
            dictionaryPlaying.Add("tela", SubscriptionUtils.Origin);
            AnalyticsManager.Instance.LogEvent("Subscription - Sucesso Asinatura", dictionaryPlaying, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);
            SubscriptionUtils.ResetOrigin();

            // Subscription state is set here. This flow does not raise successEvent or failEvent.
            SubscriptionManager.Instance.SetSubscribed(true, true);
        }

        void PurchaseFail (string error)
        {
            RemovePurchaseActions();
            Dictionary<string, string> dictionaryPlaying = new Dictionary<string, string>();
            // The raw error string from the store is logged as the error type, and no popup is
            // shown on failure.
            dictionaryPlaying.Add("tipo_erro", error);
            dictionaryPlaying.Add("tela", SubscriptionUtils.Origin);
            AnalyticsManager.Instance.LogEvent("Subscription - Falha asinatura", dictionaryPlaying, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);
            SubscriptionUtils.ResetOrigin();
        }

        void RemovePurchaseActions ()
        {
            GoogleIABManager.purchaseSucceededEvent = null;
            GoogleIABManager.purchaseFailedEvent = null;
        }
    }
}
