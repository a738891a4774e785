// Stand-in for Prime31's Google Play billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, the fire() helpers): nothing is ever paid, every purchase fails a frame or two later.
using System;
using UnityEngine;

public static class GoogleIAB
{
	public static bool areSubscriptionsSupported() => true;

	public static void purchaseProduct(string sku)
	{
		Console.WriteLine("[device] google play purchase " + sku + ": not paid");
		EngineLoop.Later(2, () => GoogleIABManager.purchaseFailedEvent?.Invoke("Unable to buy item (response: 1:User canceled)"));
	}
}

public static class GoogleIABManager
{
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
}

public class GooglePurchase
{
	public string productId;
	public override string ToString() => "<GooglePurchase> productId: " + productId;
}

namespace Prime31
{
	public static class ActionExtensions
	{
		public static void fire(this Action handler) => handler?.Invoke();
		public static void fire<T>(this Action<T> handler, T param) => handler?.Invoke(param);
	}
}
