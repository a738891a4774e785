/*
 * Tests of the feedback and promocode screens, built on App and Output from PopupsSettingsTests.
 * Send opens feedback through its URL scheme, taps the star ratings, types an email and a comment
 * with shell commands, and returns what the app printed while sending. Redeem types a code and
 * taps the redeem button. The promocode tests compare alert titles with the localized strings and
 * check whether any request reached the promo service.
 */
using Host;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.PopupsSettingsTests;

namespace Game.Tests
{
	public class FeedbackPromocodeTests
	{
		static void Tap(string path) => Shell.Tap(Shell.Find(path));

		/// <summary>
		/// Returns the one-button alert's title, or null when none is shown; the waits treat null
		/// as not yet.
		/// </summary>
		static string Alert() => Object.FindObjectOfType<AlertPopupOneButton>()?._title.text;

		static string S(string key) => LocationProvider.Instance.GetString(key);

		// The feedback screen opened by its link, rated, typed into, then sent: what the app printed.
		static string Send(AppRun app, int like, int recommend, string comment = "Nos gustan los videos")
		{
			UrlSchemeAction.BuildAction("bravavo://feedback", false).Execute();
			app.Wait(1f);
			// A rating of 0 taps no star, which leaves that rating unset.
			if (like > 0) Tap("LikeApp/Star" + like);
			if (recommend > 0) Tap("RecommendUs/Star" + recommend);
			Shell.Execute("type EmailInput ana@example.com");
			Shell.Execute("type CommentInput " + comment);
			return Output(() => { Tap("FeedbackScreen(Clone)/ContentList/Send/Button"); app.Wait(1f); });
		}

		static void Redeem(string code)
		{
			Shell.Execute("type CodeInput " + code);
			Tap("RedeemCodeItem/Button");
		}

		[Fact]
		public void Feedback_is_sent_with_the_ratings_and_text_typed()
		{
			using var app = App();
			var sent = Send(app, 4, 3);
			// The printed device call must carry each field exactly as given.
			Assert.Contains("[device] sendFeedback like=4 recommend=3 email=ana@example.com comment=Nos gustan los videos extraInfo=From_Send_Button", sent);
			Assert.Null(Object.FindObjectOfType<AlertPopup>());
			app.Wait(1f);
			// The screen must be gone a second after sending, with no rating offer shown.
			Assert.Null(Object.FindObjectOfType<FeedbackScreen>());
		}

		[Fact]
		public void Feedback_without_both_ratings_is_held_and_the_stars_glow()
		{
			using var app = App();
			var sent = Send(app, 4, 0);
			Assert.DoesNotContain("sendFeedback", sent);
			Assert.Equal(S("FeedbackWarningFields"), Object.FindObjectOfType<InformationPopup>()._text.text);
			Assert.NotNull(Object.FindObjectOfType<FeedbackScreen>());
			// The missing recommendation's stars glow: at least one has its enabled sprite active
			// at an alpha under 1.
			Assert.Contains(Shell.Find("RecommendUs").GetComponent<ListItemAvaliation>()._buttons, b => b._enabled.gameObject.activeSelf && b._enabled.alpha < 1f);
		}

		[Fact]
		public void Rate_offer_comes_only_at_nine_or_more_and_never_after_No()
		{
			using var app = App();
			// Ratings of 4 + 4 = 8 bring no rating offer; 5 + 4 = 9 brings one.
			Send(app, 4, 4);
			Assert.Null(Object.FindObjectOfType<AlertPopup>());
			app.Wait(1f);

			var opened = Send(app, 5, 4);
			var offer = Object.FindObjectOfType<AlertPopup>();
			Assert.Equal(S("RatingTitle"), offer._title.text);
			// The left button answers No. It stores NeverShowRateAgain = 1 and opens no URL, so
			// afterwards even 5 + 5 = 10 brings no offer.
			Tap("AlertPopup(Clone)/LeftButton");
			app.Wait(1f);
			Assert.Equal(1, PlayerPrefs.GetInt("NeverShowRateAgain"));
			Assert.DoesNotContain("[open url]", opened);

			Send(app, 5, 5);
			Assert.Null(Object.FindObjectOfType<AlertPopup>());
		}

		[Fact]
		public void Promocode_of_the_wrong_form_is_refused_without_a_request()
		{
			using var app = App(server: true);
			WindowsManager.Instance.ShowSettingsScreen();
			app.Wait(1f);
			Tap("PromocodeScreen/Button");
			app.Wait(1f);
			var asked = Output(() =>
			{
				// Redeeming an empty field and then AB-12 must both give the invalid-code alert,
				// with no loading popup and no request to the promo service in the output.
				Tap("RedeemCodeItem/Button");
				app.Wait(1f);
				Assert.Equal(S("PromocodeInvalidCodeTitle"), Alert());
				Tap("AlertPopupOneButton(Clone)/Button");
				app.Wait(1f);
				Redeem("AB-12");
				app.Wait(1f);
			});
			Assert.Equal(S("PromocodeInvalidCodeTitle"), Alert());
			Assert.Null(Object.FindObjectOfType<LoadingPopup>());
			Assert.DoesNotContain("promo.example", asked);
		}

		[Fact]
		public void Promocode_refused_by_the_service_grants_nothing()
		{
			using var app = App(server: true);
			WindowsManager.Instance.ShowPromocodeScreen();
			app.Wait(1f);
			var asked = Output(() =>
			{
				Redeem("abc123def");
				// The typed code is shown upper-cased in groups of three with dashes, and a
				// loading popup waits on the request.
				Assert.Equal("ABC-123-DEF", Shell.Find("CodeInput").GetComponent<UIInput>().value);
				Assert.NotNull(Object.FindObjectOfType<LoadingPopup>());
				Assert.True(app.WaitFor(() => Alert() != null, 90f));
			});
			Assert.Contains("GET /promo.example/api/1.0/promocodes/redeem", asked);
			Assert.Equal(S("PromocodeInvalidCodeTitle"), Alert());
			app.Wait(1f);
			Assert.Null(Object.FindObjectOfType<LoadingPopup>());

			Tap("AlertPopupOneButton(Clone)/Button");
			app.Wait(1f);
			// A code arriving by link is refused the same way. Neither refusal may grant a
			// subscription or free days.
			UrlSchemeAction.BuildAction("bravavo://promocode/XYZ987QRS", false).Execute();
			Assert.True(app.WaitFor(() => Alert() != null, 90f));
			Assert.Equal(S("PromocodeInvalidCodeTitle"), Alert());
			Assert.False(SubscriptionManager.Instance.Subscribed);
			Assert.False(SubscriptionManager.IsWithinFreeDays() || SubscriptionManager.IsWithinSubscriptionFreeDays());
		}
	}
}
