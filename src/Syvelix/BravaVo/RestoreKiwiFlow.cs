/*
 * Restores a subscription through KiwiManager using an SKU that the constructor sets to a fixed
 * string. When the owner calls OnSubscribeSuccess or OnSubscribeError, it shows either a success
 * popup or a one-button error alert.
 */
namespace Syvelix.BravaVo
{
	public class RestoreKiwiFlow : RestoreFlow
	{
		private string _sku;

		private SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

		public RestoreKiwiFlow(string sku, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
		{
			_sku = "com.syvelix.bravavo.fortumo.1";
			_flowTemplate = flowTemplate;
		}

		public override void Start()
		{
			// Start only issues the request; nothing here registers a callback for its result.
			KiwiManager.Instance.RestoreSubscription(_sku);
		}

		private void RestoreSuccess()
		{
			successEvent.Fire();
		}

		private void RestoreFail(string error)
		{
			failEvent.Fire(error);
		}

		public override void OnSubscribeSuccess()
		{
			WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
		}

		public override void OnSubscribeError()
		{
			WindowsManager.Instance.ShowAlertPopupOneButton("AlertPopupOneButtonSubscriptionErrorTitle", "AlertPopupOneButtonSubscriptionErrorMsg", "OK", null);
		}
	}
}
