/*
 * Tests the subscription offer, the carrier billing popups and the paid and trial states. World
 * resets the intro and parent menu flags and starts the app on the content server. It returns once
 * the first-open SubscriptionPopupWhite is shown, no scene is loading and one more second has
 * passed. Other tests build popups directly through WindowsManager on PopupsSettingsTests.App and
 * read the app's text output through PopupsSettingsTests.Output. Expected strings come from
 * LocationProvider's localized text through Text. Popup returns the single live instance of a
 * component and fails when there are none or several.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class SubscriptionTests
	{
		static string Text(string key) => LocationProvider.Instance.GetString(key);

		// The app on the content server (MX) once its World is up and the first-open offer is shown.
		static AppRun World(bool mobileData = false)
		{
			SceneStateUtils.SetSceneState("intro_started", false);
			// This private static flag is reset so the parent menu animation plays as it does on a
			// first start.
			typeof(ParentMenu).GetField("hasPlayedAnimation", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			var app = new AppRun(server: true, mobileData: mobileData);
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<SubscriptionPopupWhite>() != null && !SceneManager.IsLoading, 60f));
			app.Wait(1f);
			return app;
		}

		static VideoBoxController Box(int video) => Object.FindObjectsOfType<VideoBoxController>().Single(b => b.VideoIndex == video);

		static void EnterBear(AppRun app)
		{
			app.CloseOffers();
			Shell.Tap(Object.FindObjectsOfType<VideoWagonController>().First(w => w.WagonId == "bear").gameObject);
			// The test waits for the VideoWagon scene plus 2 seconds so the shelf's boxes exist
			// before Box is called.
			Assert.True(app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "VideoWagon" && !SceneManager.IsLoading, 30f));
			app.Wait(2f);
		}

		/// <summary>
		/// Single throws on none or many, so each use also checks that exactly one such popup is
		/// open.
		/// </summary>
		static T Popup<T>() where T : Component => Object.FindObjectsOfType<T>().Single();

		[Fact]
		public void Locked_video_tap_shows_the_subscription_offer_and_stays_locked()
		{
			using var app = World();
			EnterBear(app);
			// The first-open offer was closed on entering, so the offer found next comes from the
			// locked tap.
			Assert.Null(Object.FindObjectOfType<SubscriptionPopupWhite>());
			Shell.Tap(Box(2).gameObject);
			app.Wait(2f);
			var offer = Popup<SubscriptionPopupWhite>();
			Assert.Equal("Todos los videos y juegos", offer._layoutComponents.Title.text);
			// The offer shows a single price button and hides the dual button group. The origin
			// names the wagon the tap came from, and the video stays Empty.
			Assert.Contains("$15.00 MXN", offer._singleButton.GetComponentInChildren<UILabel>().text);
			Assert.False(offer._dualButtonGroup.activeSelf);
			Assert.Equal("Wagon - bear", SubscriptionUtils.Origin);
			Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoState("bear", 2));
		}

		[Fact]
		public void Carrier_flow_walks_phone_and_PIN_and_ends_unpaid()
		{
			using var app = World();
			Shell.Tap(Popup<SubscriptionPopupWhite>()._singleButton.gameObject);
			app.Wait(1f);
			var phone = Popup<CarrierBillingPhoneInputBluePopup>();
			// With ten digits, the number is saved under carrier.phone and the submit button's
			// collider is off while the countdown runs.
			phone._phoneInput.value = "5512345678";
			Shell.Tap(phone._submitButton.gameObject);
			app.Wait(2f);
			Assert.Equal("5512345678", PlayerPrefs.GetString("carrier.phone"));
			Assert.True(phone._countdown.gameObject.activeSelf);
			Assert.False(phone._submitButton.collider.enabled);
			// The PIN popup can take up to 65 seconds to come up after the phone number is sent.
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<CarrierBillingPinInputBluePopup>() != null, 65f));
			var pin = Popup<CarrierBillingPinInputBluePopup>();
			pin._input.value = "1234";
			Shell.Tap(pin._submitButton.gameObject);
			app.Wait(1f);
			// The carrier refuses the PIN: the error label shows, the user stays unsubscribed and
			// no success popup opens.
			Assert.Equal(Text("CarrierSubscriptionFailed"), pin._errorMessage.text);
			Assert.True(pin._errorMessage.gameObject.activeSelf);
			Assert.False(SubscriptionManager.Instance.Subscribed);
			Assert.Null(Object.FindObjectOfType<CarrierBillingSuccessPopup>());
		}

		[Fact]
		public void Carrier_flow_refuses_a_short_number_and_a_short_PIN()
		{
			using var app = PopupsSettingsTests.App();
			string sent = null;
			// A six-digit number passed in directly is refused before the callback runs. sent
			// stays null, the minimum-length error shows and submit stays enabled.
			var phone = (CarrierBillingPhoneInputBluePopup)WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup("", "551234", null, true, (d, p) => sent = p, null, SubscriptionAction.SubscriptionPopupFlowTemplate.Blue, "midalia_mx_weekly");
			Assert.Null(sent);
			Assert.Equal(Text("TelephoneMinLength"), phone._errorMessage.text);
			Assert.True(phone._submitButton.collider.enabled);
			// A three-digit PIN is refused the same way, without calling back.
			var pin = (CarrierBillingPinInputBluePopup)WindowsManager.Instance.CreateCarrierBillingPinInputPopup("", "5512345678", p => sent = p, null, null, null, null, SubscriptionAction.SubscriptionPopupFlowTemplate.Blue);
			pin._input.value = "123";
			Shell.Tap(pin._submitButton.gameObject);
			Assert.Null(sent);
			Assert.Equal(Text("PinCodeMinLength"), pin._errorMessage.text);
		}

		[Fact]
		public void Orange_keypad_types_ten_digits_at_most_deletes_and_submits_them()
		{
			using var app = PopupsSettingsTests.App();
			string sent = null;
			var phone = (CarrierBillingPhoneInputOrangePopup)WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup("", "", null, false, (d, p) => sent = p, null, SubscriptionAction.SubscriptionPopupFlowTemplate.Orange);
			// Each key is a press followed by a release on the keyboard child named Key plus the
			// digit or Delete.
			void Key(string k) { Shell.Press(phone._keyboard.transform.Find("Key" + k).gameObject); Shell.Release(phone._keyboard.transform.Find("Key" + k).gameObject); }
			// Eleven digits are typed, but only the first ten are kept, and the hint is hidden
			// once digits are in.
			foreach (var k in "55123456789") Key(k.ToString());
			Assert.Equal("5512345678", phone._phone.text);
			Assert.False(phone._hint.gameObject.activeSelf);
			// Delete drops the last digit, 8, and 0 takes its place, giving 5512345670. Submitting
			// sends that number and hides the keypad.
			Key("Delete");
			Key("0");
			Shell.Tap(phone._submitButton.gameObject);
			Assert.Equal("5512345670", sent);
			Assert.False(phone._keyboard.activeSelf);
		}

		[Fact]
		public void Orange_success_popup_labels_its_button()
		{
			using var app = PopupsSettingsTests.App();
			var success = WindowsManager.Instance.ShowCarrierBillingSuccessPopup(SubscriptionAction.SubscriptionPopupFlowTemplate.Orange);
			Assert.Equal(Text("CarrierSubscriptionSuccessButtonOrange"), success._submitButtonLabel.text);
		}

		[Fact]
		public void Cancel_in_Settings_asks_then_shows_the_carrier_error_and_when_unpaid_opens_the_store_popup()
		{
			using var app = PopupsSettingsTests.App();
			SubscriptionManager.Instance.SetSubscribed(true);
			WindowsManager.Instance.ShowSettingsScreen();
			app.Wait(1f);
			// When subscribed, the panel shows the carrier status. Confirming the cancel in the
			// alert gives the subscription error alert with no loading popup left.
			Assert.Equal(Text("SettingsMenuItemIsSubscribedCarrier"), Popup<ListItemIsSubscribedPanel>()._statusContent.text);
			Shell.Tap(Popup<ListItemSubscriptionPanel>()._button.gameObject);
			app.Wait(1f);
			Shell.Tap(Popup<AlertPopup>()._rightButton.gameObject);
			app.Wait(1f);
			Assert.Equal(Text("AlertPopupOneButtonSubscriptionErrorTitle"), Popup<AlertPopupOneButton>()._title.text);
			Assert.Null(Object.FindObjectOfType<LoadingPopup>());
			// When unsubscribed, the same panel button opens the store popup, whose button writes
			// an open url line to the output.
			SubscriptionManager.Instance.SetSubscribed(false);
			WindowsManager.Instance.ShowSettingsScreen();
			app.Wait(1f);
			Shell.Tap(Popup<ListItemSubscriptionPanel>()._button.gameObject);
			app.Wait(1f);
			var store = PopupsSettingsTests.Output(() => Shell.Tap(Popup<BravaVoPopup>()._goToBravaVoButton.gameObject));
			Assert.Contains("[open url] market://details?id=com.example.kidsapp", store);
		}

		[Fact]
		public void Google_and_Fortumo_failed_purchases_are_logged_and_shown()
		{
			using var app = PopupsSettingsTests.App();
			var shown = PopupsSettingsTests.Output(() =>
			{
				// Both flows are started inside one output capture. The failure line and a
				// MessagePopup with the failed title are expected.
				new SubscriptionGoogleFlow("midalia_google_weekly").Start();
				new SubscriptionFortumoFlow("fortumo").Start();
				app.Wait(0.5f);
			});
			Assert.Contains("Subscription - Falha asinatura", shown);
			Assert.Equal(Text("KiwiSubscriptionFailedTitle"), Popup<MessagePopup>()._title.text);
		}

		[Fact]
		public void Paid_state_set_by_a_test_unlocks_a_premium_video_and_a_puzzle()
		{
			using var app = World();
			// The user is subscribed before entering, so the shelf is built unlocked.
			SubscriptionManager.Instance.SetSubscribed(true);
			EnterBear(app);
			Assert.False(Box(2)._lockIcon.activeSelf);
			Shell.Tap(Box(2).gameObject);
			Assert.Equal(VideoManager.VideoState.Downloading, VideoManager.Instance.GetVideoState("bear", 2));
			// The puzzle scene is loaded additively over the shelf to check that its fourth
			// puzzle's lock is hidden.
			Application.LoadLevelAdditive("PuzzlesGame");
			app.Wait(0.5f);
			Assert.False(Shell.Find("PuzzlesGame/UI/Hub/List/Puzzle4/Lock").activeInHierarchy);
		}

		[Fact]
		public void Free_days_from_start_trial_open_the_content()
		{
			using var app = World();
			var location = LocationProvider.Instance.CurrentContentLocation;
			// The scenario id changes from 101 to 900, and a 3-day start_trial action is put first
			// in open_first, so processing and opening run the trial.
			location._embeddedScenario = new TextAsset(location.EmbeddedScenario.text.Replace("\"id\":101", "\"id\":900").Replace("\"open_first\":[", "\"open_first\":[{\"action\":\"start_trial\",\"context\":{\"trial_days\":\"3\"}},"));
			ScenarioManager.Instance.ProcessScenario("");
			ScenarioManager.Instance.HandleOnOpen();
			Assert.Equal(SubscriptionManager.SubscriptionType.FreeDays, SubscriptionManager.Instance.CurrentSubscriptionType);
			Assert.True(SubscriptionManager.Instance.Subscribed);
		}

		[Fact]
		public void Retry_on_open_finds_the_carrier_parameters_a_failed_subscription_left()
		{
			using var app = PopupsSettingsTests.App();
			// Building the controller with these carrier parameters is enough for the private
			// CheckCarrierBillingParameters to find them on the next check.
			new SubscriptionControllerBravaVo("midalia_mx_weekly", null, new List<string> { "55" }, "Un momento", "Activando", true, false, null, null, SubscriptionAction.SubscriptionPopupFlowTemplate.Blue);
			// The method is reached by reflection because it is private and instance-level.
			Assert.True((bool)typeof(ScenarioManager).GetMethod("CheckCarrierBillingParameters", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ScenarioManager.Instance, null));
		}

		[Fact]
		public void Parental_gate_goes_on_with_the_digits_shown_and_shakes_on_wrong_ones()
		{
			using var app = PopupsSettingsTests.App();
			bool next = false;
			var gate = WindowsManager.Instance.CreateParentalGateBluePopup("", null, false, null, null);
			gate.Next = () => next = true;
			void Type(string digits) { foreach (var d in digits) Shell.Press(gate.keys.Single(k => k._input == d.ToString()).gameObject); }
			// The shown number is three words, and right holds its digits from the popup's static
			// field.
			string words = gate._randomNumber.text, right = ParentalGateBluePopup.textNumber;
			Assert.Equal(3, words.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length);
			// The first two right digits are kept and the third is changed (0 becomes 1, any other
			// becomes 0). Exactly one digit is wrong, so the gate shakes and Next is not called.
			Type(right.Substring(0, 2) + (right[2] == '0' ? "1" : "0"));
			Assert.Equal("Shake", gate.GetComponent<Animator>().state);
			Assert.False(next);
			Type(right);
			Assert.True(next);
		}

		// On mobile data the offer buys in one click behind the waiting popup; the carrier's failure closes it and the flow falls back to the phone number.
		[Fact]
		public void Offer_on_mobile_data_buys_in_one_click_and_falls_back_to_the_phone_number_unpaid()
		{
			using var app = World(mobileData: true);
			Shell.Tap(Popup<SubscriptionPopupWhite>()._singleButton.gameObject);
			// The waiting popup is up straight after the tap and gone a second later, when the
			// phone input popup has replaced it.
			Assert.NotNull(Object.FindObjectOfType<WaitingPopup>());
			app.Wait(1f);
			Assert.Null(Object.FindObjectOfType<WaitingPopup>());
			Assert.NotNull(Object.FindObjectOfType<CarrierBillingPhoneInputBluePopup>());
			Assert.False(SubscriptionManager.Instance.Subscribed);
		}
	}
}
