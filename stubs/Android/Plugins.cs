// Stand-in for the app's Java plugins (subscription check, carrier billing, scenario, feedback): nothing is ever paid, so every billing answer is a failure or empty.
using System;
using UnityEngine;

namespace Android.com.syvelix.bravavo
{
	class KiwiPlugin
	{
		const string M = "KiwiManager";
		public static KiwiPlugin instance() => new KiwiPlugin();
		public void registerSubscription(string sku) => Phone.Send(M, "RegisterOnInvalidSubscription", "no purchase of " + sku);
		public void restoreSubscription(string sku) => Phone.Send(M, "RestoreOnInvalidSubscription", "no purchase of " + sku);
		public void allowNotification(int state) { }
		public string getGoogleAccountEmail() => "";
		public void checkSubscriptions() => Phone.Send(M, "OnCheckSubscriptionsSucceeded");
		// The server has no active subscription for this device: it reports it as cancelled.
		public void synSubscription() => Phone.Send("CarrierIABManager", "SyncCancelSucceeded");
		// The country comes from a lookup over the network: without one it fails with the connection error code.
		public void getCountry()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable) Phone.Send(M, "OnGetCountryError", "ConnectionError");
			else Phone.Send(M, "OnGetCountrySuccess", Environment.GetEnvironmentVariable("APP_COUNTRY") ?? "MX");
		}
	}

	class CarrierIABPlugin
	{
		const string M = "CarrierIABManager";
		static bool Offline => Application.internetReachability == NetworkReachability.NotReachable;
		static void Fail(string method, string error) => Phone.Send(M, method, Offline ? "NO_INTERNET" : error);
		// The carrier texts a PIN code to the number; this phone's SMS are not caught, so once the capture window ends (the popup's 59 s countdown) the app asks for the code.
		static void SendPin(string phoneJson, string failed, string timedOut, bool tryInterceptSms)
		{
			if (Offline) { Fail(failed, ""); return; }
			Phone.Show("SMS from the carrier to " + phoneJson + ": your PIN code");
			float at = Time.realtimeSinceStartup + (tryInterceptSms ? 60f : 0f);
			void Wait() { if (Time.realtimeSinceStartup < at) EngineLoop.Later(1, Wait); else Phone.Send(M, timedOut, phoneJson); }
			Wait();
		}
		public static CarrierIABPlugin instance() => new CarrierIABPlugin();
		public void setLocationCode(string locationCode) { }
		// Nothing is pending, so there is nothing to resolve.
		public void resolvePendingSubscription() { }
		public void subscribe(string phoneJson, string sku, bool tryInterceptSms) => SendPin(phoneJson, "SubscribeFailed", "SubscribePinCodeCaptureTimedOut", tryInterceptSms);
		public void presubscribeBySMS(string msisdn, string sku) => Fail("SubscribeFailed", "USER_HAS_NO_CREDIT");
		public void subscribeInOneClick(string sku) => Phone.Send(M, "SubscribeInOneClickFail");
		public void sendPincode(string phoneJson, string sku) => Phone.Send(M, "SendPincodeError");
		public void restoreSubscription(string phoneJson, string sku, bool tryInterceptSms) => SendPin(phoneJson, "RestoreFailed", "RestorePinCodeCaptureTimedOut", tryInterceptSms);
		public void cancel(string phoneJson) => Fail("CancelFailed", "SUBSCRIPTION_NOT_FOUND");
		// The carrier's server names the number's operator (the country's one here).
		public void getAsyncCarrierId(string msisdn) { if (Offline) Fail("GetCarrierFailed", ""); else Phone.Send(M, "GetCarrierSuccess", "operator-" + (Environment.GetEnvironmentVariable("APP_COUNTRY") ?? "MX")); }
		// The code is taken; then the charge finds no credit, and a restore finds no subscription on the number.
		public void subscribeSubmitPinCode(string pinCode) { Phone.Send(M, "ValidPinCode"); Fail("SubscribeFailed", "USER_HAS_NO_CREDIT"); }
		public void restoreSubmitPinCode(string pinCode) => Fail("RestoreFailed", "SUBSCRIPTION_NOT_FOUND");
		public void sendSMS(string sku) { Phone.Show("sendSMS sku=" + sku + " failed: no credit"); Phone.Send(M, "SmsFailedEvent"); }
		public void verifyMsisdnSilently(string locationCode) => Phone.Send(M, "VerifyMsisdnSilentlyFailed");
		public void sendSms(string to, string text) => Phone.Show($"sendSms to={to} text={text}");
		// No earlier subscription to migrate, so no terms to show.
		public void checkBravaVoMigration(string locationCode) { }
	}

	class ScenarioPlugin
	{
		const string M = "ScenarioManager";
		// The plugin starts the scenario service (Hermes), which is not installed here.
		public static ScenarioPlugin instance()
		{
			Phone.Send(M, "HermesInstallErrorCallback", "Hermes not installed");
			return new ScenarioPlugin();
		}
		public void updateScenario(int scenarioId) => Phone.Send(M, "UpdateScenarioCallback", "ok");
		public void writeScenario(string path) => Phone.Send(M, "ProcessScenario", "no synchronized scenario");
	}

	class FeedbackPlugin
	{
		public static FeedbackPlugin instance() => new FeedbackPlugin();
		public void enableLogging(bool shouldEnable) { }
		public void startFeedbackActivity(string locationCode) => Phone.Show("startFeedbackActivity location=" + locationCode);
		public void sendFeedback(int like, int recommend, string email, string comment, string extraInfo) => Phone.Show($"sendFeedback like={like} recommend={recommend} email={email} comment={comment} extraInfo={extraInfo}");
	}
}
