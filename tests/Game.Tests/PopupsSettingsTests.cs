/*
 * Checks the parents' settings screen and the window manager's alert, legal, data-use and
 * information popups. App waits only until the content location is resolved, while World also
 * clears the intro flag, uses the content server and waits for the settings button. Output
 * captures what the app prints to the console, which is how opened links, device calls and blocked
 * taps are seen; PlaygroundTests uses it too. Each test shows a window through a tap or a
 * WindowsManager call, waits, then taps its buttons by path.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class PopupsSettingsTests
	{
		static WindowsManager Windows => WindowsManager.Instance;

		static void Tap(string path) => Shell.Tap(Shell.Find(path));

		/// <summary>
		/// Reads a settings item's state from its ToggleButton child, e.g. On("BabyMode").
		/// </summary>
		static bool On(string item) => Shell.Find(item + "/ToggleButton").GetComponent<ToggleButton>().CurrentState;

		static string Text(string path) => Shell.Find(path).GetComponent<UILabel>().text;

		// What the app prints (the phone's lines, opened links) while ACT runs.
		internal static string Output(Action act)
		{
			// Console.Out is restored in finally, so a failing ACT does not leave later output
			// going to this writer.
			var was = Console.Out;
			var sw = new StringWriter();
			Console.SetOut(sw);
			try { act(); }
			finally { Console.SetOut(was); }
			return sw.ToString();
		}

		// The app past its start, its location known: enough for the parents' screens and the popups.
		internal static AppRun App(bool server = false)
		{
			var app = new AppRun(server);
			Assert.True(app.WaitFor(() => LocationProvider.Instance.ContentLocationResolved, 60f));
			return app;
		}

		// The World after its intro (as in a new process) and its offers, its parents' tab on screen.
		static AppRun World()
		{
			// Clearing intro_started before the app starts makes the World run its intro as a new
			// process would.
			SceneStateUtils.SetSceneState("intro_started", false);
			var app = new AppRun(server: true);
			Assert.True(app.WaitFor(() => GameObject.Find("SettingsButton") != null, 60f));
			app.CloseOffers();
			return app;
		}

		[Fact]
		public void Settings_toggles_are_kept_shown_on_reopening_and_taken_by_the_next_play()
		{
			using var app = World();
			Tap("SettingsButton");
			app.Wait(1f);
			Assert.False(On("BabyMode"));
			// Both toggles are flipped before closing; the reopened screen and the stored state
			// must then show baby mode on and streaming off.
			Tap("BabyMode/ToggleButton");
			Tap("InternetStream/ToggleButton");
			Tap("SettingsScreen(Clone)/BackButtonController/Button");
			app.Wait(1f);
			Assert.Null(Object.FindObjectOfType<SettingsScreen>());

			Tap("SettingsButton");
			app.Wait(1f);
			Assert.True(On("BabyMode"));
			Assert.Equal(1, PlayerPrefs.GetInt("baby_mode"));
			Assert.False(VideoManager.Instance.StreamVideos);
			// A one-file fake video for the bear character gives PlayRandom something to play, and
			// the device call it prints must carry babyMode=1.
			File.WriteAllText(Path.Combine(app.Data, "Videos", "bear", "bear01.mp4"), "video");
			VideoManager.Instance.AddCharacterVideos("bear");
			var played = Output(() => { VideoManager.Instance.PlayRandom(); app.Wait(3f); });
			Assert.Contains("[device] playVideo autoRepeat=0 babyMode=1", played);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void FreeSpace_erases_the_videos_only_after_the_alerts_confirm()
		{
			using var app = World();
			var video = Path.Combine(app.Data, "Videos", "bear", "bear01.mp4");
			File.WriteAllText(video, "video");
			VideoManager.Instance.AddCharacterVideos("bear");
			Windows.ShowSettingsScreen();
			app.Wait(1f);
			Tap("FreeSpace/Button");
			app.Wait(1f);
			// The left button must keep the video; only the right button, on a second try, erases
			// it and marks bear's slot 0 as Empty.
			Assert.True(File.Exists(video));
			Tap("AlertPopup(Clone)/LeftButton");
			app.Wait(1f);
			Assert.True(File.Exists(video));

			Tap("FreeSpace/Button");
			app.Wait(1f);
			Tap("AlertPopup(Clone)/RightButton");
			app.Wait(1f);
			Assert.False(File.Exists(video));
			Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoState("bear", 0));
		}

		[Fact]
		public void Settings_links_and_data_use_item_open_their_pages()
		{
			using var app = App();
			Windows.ShowSettingsScreen();
			app.Wait(1f);
			var opened = Output(() =>
			{
				// Each of the three items prints one open url line, captured together.
				foreach (var item in new[] { "TermsAndConditions", "Qualification", "Support" }) Tap(item + "/Button");
			});
			Assert.Contains("[open url] http://m.mx.terms.example/terms_kids_mx", opened);
			Assert.Contains("[open url] https://play.google.com/store/apps/details?id=com.example.kidsvideos", opened);
			Assert.Contains("[open url] http://support.kidsapp.example/hc/", opened);

			Tap("DataUsage/Button");
			app.Wait(0.5f);
			Assert.StartsWith("USO DE DATOS", Text("DataUseTextPopup(Clone)/Text"));
			Tap("DataUseTextPopup(Clone)/AgreeButton");
			app.Wait(0.5f);
			Assert.Null(Object.FindObjectOfType<DataUseTextPopup>());
			// Agreeing from the settings item closes the popup but leaves the agreed flag at 0;
			// the download case in the next test stores 1.
			Assert.Equal(0, PlayerPrefs.GetInt(DataUseTextPopup.DataUseTextAgreedKey));
		}

		[Fact]
		public void DataUse_agreement_before_a_download_is_kept_and_told()
		{
			using var app = App();
			int agreed = 0;
			Windows.ShowDataUseTextPopup(() => agreed++, null, DataUseHelper.DataUseLocation.DownloadVideo);
			app.Wait(0.5f);
			// Shown before a video download, the popup hides its back button; agreeing runs the
			// callback once and stores 1.
			Assert.False(Shell.Find("DataUseTextPopup(Clone)/BackButtonController").activeSelf);
			Tap("DataUseTextPopup(Clone)/AgreeButton");
			Assert.Equal(1, agreed);
			Assert.Equal(1, PlayerPrefs.GetInt(DataUseTextPopup.DataUseTextAgreedKey));
		}

		[Fact]
		public void LegalText_is_paged_ten_lines_at_a_time_and_agreeing_is_counted()
		{
			using var app = App();
			int agreed = 0;
			Windows.ShowLegalTextConfirmationPopup(() => agreed++, null);
			app.Wait(0.5f);
			var pages = Shell.Find("LegalTextPopup(Clone)/ScrollableText/Anchor").transform.Cast<Transform>().Select(t => t.GetComponent<UILabel>().text).ToArray();
			Assert.Equal(2, pages.Length);
			// The first page holds 10 line breaks, and the text comes out as two label pages.
			Assert.Equal(10, pages[0].Count(c => c == '\n'));
			Assert.StartsWith("\nTÉRMINOS", pages[0]);
			Tap("LegalTextPopup(Clone)/AgreeButton");
			app.Wait(0.5f);
			Assert.Equal(1, agreed);
			Assert.Equal(1, PlayerPrefs.GetInt(LegalTextPopup.LegalTextAgreedKey));
			Assert.Null(Object.FindObjectOfType<LegalTextPopup>());

			// With the prefab's legal text field cleared and no callbacks, showing the popup must
			// still log no engine errors.
			Windows._legalTextPopupPrefab.GetComponent<LegalTextPopup>()._legalTextMidaLia = null;
			Windows.ShowLegalTextConfirmationPopup(null, null);
			app.Wait(0.5f);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void Alert_action_runs_once_however_often_it_is_tapped_and_drags_wait_meanwhile()
		{
			using var app = App();
			int yes = 0;
			Windows.ShowAlertPopup("SettingsMenuItemVideoControlls", "AlertPopupEraseAllVideosMsg", "No", "Yes", null, () => yes++);
			// While the alert is up both WorldManager and WagonManager block drags; closing it
			// must lift both.
			Assert.True(WorldManager.BlockDrag && WagonManager.BlockDrag);
			var right = Shell.Find("AlertPopup(Clone)/RightButton");
			// This first tap comes right after the popup is shown, and a second later the action
			// has still not run; of the two later taps only one runs it.
			Shell.Tap(right);
			app.Wait(1f);
			Assert.Equal(0, yes);
			Assert.Equal(LocationProvider.Instance.GetString("AlertPopupEraseAllVideosMsg"), Text("AlertPopup(Clone)/Message"));
			Shell.Tap(right);
			Shell.Tap(right);
			app.Wait(1f);
			Assert.Equal(1, yes);
			Assert.Null(Object.FindObjectOfType<AlertPopup>());
			Assert.False(WorldManager.BlockDrag || WagonManager.BlockDrag);

			int ok = 0;
			Windows.ShowAlertPopupOneButton("SettingsMenuItemVideoControlls", "AlertPopupEraseAllVideosMsg", "Yes", () => ok++);
			app.Wait(1f);
			var button = Shell.Find("AlertPopupOneButton(Clone)/Button");
			Shell.Tap(button);
			Shell.Tap(button);
			app.Wait(1f);
			Assert.Equal(1, ok);
		}

		[Fact]
		public void Information_popups_close_by_themselves()
		{
			using var app = App();
			Windows.ShowInformationPopup("Hola", 2f);
			var info = Object.FindObjectOfType<InformationPopup>();
			// An information popup is not counted on the window stack; with a 2-second life it is
			// partly faded at 2.5 s and gone by 3.5 s.
			Assert.Equal(0, Windows.GetStackSize());
			app.Wait(2.5f);
			Assert.InRange(info._panel.alpha, 0.1f, 0.9f);
			app.Wait(1f);
			Assert.Null(Object.FindObjectOfType<InformationPopup>());

			int ran = 0;
			Windows.ShowInformationTimerPopup("Espera", 3, () => ran++);
			var timer = Object.FindObjectOfType<InformationTimerPopup>();
			// Counts down whole seconds from 3: it reads 2 after 1.1 s, and by 3.3 s the callback
			// has run once and the popup is gone.
			Assert.Equal("3", timer._timer.text);
			app.Wait(1.1f);
			Assert.Equal("2", timer._timer.text);
			Assert.Equal(0, ran);
			app.Wait(2.2f);
			Assert.Equal(1, ran);
			Assert.Null(Object.FindObjectOfType<InformationTimerPopup>());

			Windows.ShowInformationPopupWithButton("Hola", "Ver", null, 2f);
			var button = Object.FindObjectOfType<InformationPopup>()._button;
			// With the label width forced to 240, setting a longer text must resize the button so
			// its Width matches its center sprite.
			button._text.width = 240;
			button.SetButtonText("Ver más tarde");
			Assert.Equal(button._center.width, button.Width);
		}

		[Fact]
		public void VolumeButton_on_the_parents_tab_mutes_and_unmutes_the_sounds()
		{
			using var app = new AppRun(server: true, country: "US");
			Assert.True(app.WaitFor(() => Object.FindObjectOfType<WorldManager>() != null && Object.FindObjectOfType<ParachuteController>() == null && !SceneManager.IsLoading, 90f));
			var sources = AudioManager.Instance.GetComponents<AudioSource>();
			Tap("VolumeButton");
			// Every AudioSource on AudioManager is muted by one tap and unmuted by the next.
			Assert.All(sources, a => Assert.True(a.mute));
			Tap("VolumeButton");
			Assert.All(sources, a => Assert.False(a.mute));
		}

		[Fact]
		public void Tap_on_the_World_behind_the_free_space_question_is_blocked()
		{
			using var app = World();
			Tap("SettingsButton");
			app.Wait(1f);
			Tap("FreeSpace/Button");
			app.Wait(1f);
			// With the free-space alert up, a tap on SettingsButton is stopped by the window
			// wrapper and printed as blocked, so no second settings screen opens.
			var printed = Output(() => { Tap("SettingsButton"); app.Wait(1f); });
			Assert.Contains("[blocked] SettingsButton by WindowWrapper(Clone)", printed);
			Assert.Single(Object.FindObjectsOfType<SettingsScreen>());
			Assert.NotNull(Object.FindObjectOfType<AlertPopup>());
		}
	}
}
