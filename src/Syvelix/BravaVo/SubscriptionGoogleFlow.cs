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
            dictionaryPlaying.Add("tela", SubscriptionUtils.Origin);
            AnalyticsManager.Instance.LogEvent("NativePopup", dictionaryPlaying, 1, 8, true);

            if (GoogleIAB.areSubscriptionsSupported())
            {
                Debug.Log("Subscribing with SKU: "+_sku);

                SceneManager.Instance.DontReturnToWorld = true;

                GoogleIABManager.purchaseSucceededEvent = PurchaseSuccess;
                GoogleIABManager.purchaseFailedEvent = PurchaseFail;

                GoogleIAB.purchaseProduct(_sku);
            }
            else
            {
                Debug.Log("Subscription not supported");

                AnalyticsManager.Instance.LogEvent("Google Play account not set", 1, 8);

                WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString("GooglePlayNotSupportedTitleKey"), LocationProvider.Instance.GetString("GooglePlayNotSupportedMessageKey"), () => {
                    Application.OpenURL(GooglePlayURL);
                });
            }
        }

        void PurchaseSuccess (GooglePurchase purchase)
        {
            RemovePurchaseActions();

            Debug.Log("googlePurchaseSucceededEvent: "+purchase);

            AnalyticsManager.Instance.LogEvent("Google Flow - Success", 1, 8);

            Dictionary<string, string> dictionaryPlaying = new Dictionary<string, string>();
            dictionaryPlaying.Add("produto", purchase.productId);
            dictionaryPlaying.Add("tela", SubscriptionUtils.Origin);
            AnalyticsManager.Instance.LogEvent("Subscription - Sucesso Asinatura", dictionaryPlaying, 1, 8, true);
            SubscriptionUtils.ResetOrigin();

            SubscriptionManager.Instance.SetSubscribed(true, true);
        }

        void PurchaseFail (string error)
        {
            RemovePurchaseActions();
            Dictionary<string, string> dictionaryPlaying = new Dictionary<string, string>();
            dictionaryPlaying.Add("tipo_erro", error);
            dictionaryPlaying.Add("tela", SubscriptionUtils.Origin);
            AnalyticsManager.Instance.LogEvent("Subscription - Falha asinatura", dictionaryPlaying, 1, 8, true);
            SubscriptionUtils.ResetOrigin();
        }

        void RemovePurchaseActions ()
        {
            GoogleIABManager.purchaseSucceededEvent = null;
            GoogleIABManager.purchaseFailedEvent = null;
        }
    }
}
