/*
 * Runs a one-click carrier subscription for one SKU. Start registers three single-slot callbacks
 * in CarrierIABManager and calls CarrierIAB.SubscribeInOneClick. Whichever of success, pending or
 * failure arrives clears all three before firing successEvent, pendingEvent or failEvent (with an
 * empty string), so further callbacks do not reach this flow.
 */
using System;

namespace Syvelix.BravaVo
{
	public class SubscriptionCarrierFlow3G : SubscriptionFlow
	{
		public Action pendingEvent;

		private string _sku;

		public SubscriptionCarrierFlow3G(string sku)
		{
			_sku = sku;
		}

		public override void Start()
		{
			CarrierIABManager.subscribeInOneClickSuccessEvent = subscribeInOneClickSuccessEvent;
			CarrierIABManager.subscribeInOneClickPendingEvent = subscribeInOneClickPendingEvent;
			CarrierIABManager.subscribeInOneClickFailEvent = subscribeInOneClickFailEvent;
			CarrierIAB.SubscribeInOneClick(_sku);
		}

		private void subscribeInOneClickSuccessEvent()
		{
			RemoveSubscribeInOneClickActions();
			successEvent.Fire();
		}

		private void subscribeInOneClickPendingEvent()
		{
			RemoveSubscribeInOneClickActions();
			pendingEvent.Fire();
		}

		private void subscribeInOneClickFailEvent()
		{
			RemoveSubscribeInOneClickActions();
			failEvent.Fire(string.Empty);
		}

		private void RemoveSubscribeInOneClickActions()
		{
			CarrierIABManager.subscribeInOneClickSuccessEvent = null;
			CarrierIABManager.subscribeInOneClickPendingEvent = null;
			CarrierIABManager.subscribeInOneClickFailEvent = null;
		}
	}
}
