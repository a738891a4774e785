/*
 * What the device says about itself: the network from Application.internetReachability, the rest
 * asked of the app's Android activity.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
	public static class PlatformUtils
	{
		public static bool IsConnected()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static bool IsConnectedViaWifi()
		{
			return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		public static bool IsConnectedVia3G()
		{
			return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
		}

		public static bool HasSimcard()
		{
			return AskActivity<bool>("hasSimcard");
		}

		// The phone number the SIM card reports; empty when it reports none.
		public static string GetMsisdn()
		{
			return AskActivity<string>("getMsisdn");
		}

		public static int GetVersionCode()
		{
			return AskActivity<int>("getVersionCode");
		}

		// True when a carrier subscription was left unfinished (the carrier plugin keeps that
		// on the phone), so the app offers to try it again when it opens.
		public static bool ShowPopupOnNextOpen()
		{
			return AskActivity<bool>("showPopupOnNextOpen");
		}

		private static T AskActivity<T>(string method)
		{
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				return player.GetStatic<AndroidJavaObject>("currentActivity").Call<T>(method);
			}
		}
	}
}
