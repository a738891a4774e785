/*
 * Tests the VideoWagon shelf: its layout, thumbnails, downloads, badges, playback and download
 * limit. Enter taps a character's wagon from the World, retrying every 1.5 seconds for up to 120
 * seconds until the VideoWagon scene is current. Back returns to the World through the shelf's
 * back button. Changed and the inline content callbacks edit a copy of the server's content before
 * the app starts, using WorldTests.Edit. Download taps a box and waits for its play icon. Playback
 * is checked in the output captured by Output, where the device's playVideo line lists the files
 * to play.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Host;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class VideoWagonTests
	{
		static string Scene => SceneManager.Instance.CurrentSceneName;

		// The app on a copy of the server's content whose data FILE has FROM replaced by TO.
		static AppRun Changed(string file, string from, string to) => new AppRun(content: root => WorldTests.Edit(root, file, from, to));

		// From the World, a tap on the character's wagon until its shelf is up.
		static WagonManager Enter(AppRun app, string id)
		{
			app.CloseOffers();
			Assert.True(app.WaitFor(() =>
			{
				// The tap happens only while the World is shown and idle, so a retry never taps
				// during a scene load.
				if (Scene == "World" && !SceneManager.IsLoading)
					Shell.Tap(Object.FindObjectsOfType<VideoWagonController>().First(w => w.WagonId == id).gameObject);
				app.Wait(1.5f);
				return Scene == "VideoWagon";
			}, 120f));
			app.Wait(2f);
			return Object.FindObjectOfType<WagonManager>();
		}

		static VideoBoxController Box(int video) => Object.FindObjectsOfType<VideoBoxController>().Single(b => b.VideoIndex == video);

		static void Back(AppRun app)
		{
			Shell.Tap(Shell.Find("VideoWagon/UI/BackButton"));
			Assert.True(app.WaitFor(() => Scene == "World" && !SceneManager.IsLoading, 10f));
		}

		static string Output(Action run) => PopupsSettingsTests.Output(run);

		static void Download(AppRun app, int video)
		{
			Shell.Tap(Box(video).gameObject);
			Assert.True(app.WaitFor(() => Box(video)._playIcon.activeSelf, 90f));
		}

		[Fact]
		public void VideoWagon_shelf_shows_each_video_its_thumbnail_and_the_message_and_Back_returns_to_World()
		{
			using var app = new AppRun(server: true);
			var wagon = Enter(app, "bear");
			// Bear has four videos: the first is free with an add icon, and the third is locked.
			Assert.Equal(4, Object.FindObjectsOfType<VideoBoxController>().Length);
			Assert.True(Box(0)._addIcon.activeSelf);
			Assert.True(Box(2)._lockIcon.activeSelf);
			var popup = Object.FindObjectOfType<InformationPopup>();
			Assert.Equal("¡Videos nuevos de Bear cada semana!", popup._text.text);
			Assert.True(app.WaitFor(() => File.Exists(app.Data + "/Thumbs/bear/bear01.png") && Box(0).Preview.material.mainTexture.height == 2, 90f));
			app.Wait(10f);
			// The message popup has gone within about 10 seconds of the thumbnail loading.
			Assert.Null(Object.FindObjectOfType<InformationPopup>());
			Back(app);
			Enter(app, "bear");
			// After a second visit the back button holds one listener, so entering again does not
			// add its handler twice.
			Assert.Single(wagon._backButton.TouchNotification.GetInvocationList());
			Back(app);
		}

		[Fact]
		public void VideoWagon_shelf_of_an_odd_number_of_videos_keeps_both_rows_in_order_and_loads_the_thumbnails_scrolled_to()
		{
			// Bear with 21 videos: 17 more like bear01, each with its own thumbnail.
			using var app = new AppRun(server: true, content: root =>
			{
				// bear01's entry is the first object after "videos", up to its first closing
				// brace. It is copied 17 times as bear5 to bear21, each with a copy of its
				// thumbnail, and the copies are placed before the original, making 21 videos.
				string data = Path.Combine(root, "content.example/kids/mx/data/bear.json"), thumbs = Path.Combine(root, "content.example/kids/mx/thumbs/");
				string json = File.ReadAllText(data);
				int first = json.IndexOf('{', json.IndexOf("\"videos\""));
				string video = json.Substring(first, json.IndexOf('}', first) + 1 - first);
				var ids = Enumerable.Range(5, 17).Select(i => "bear" + i).ToArray();
				foreach (var id in ids) File.Copy(thumbs + "bear01.png", thumbs + id + ".png");
				WorldTests.Edit(root, "bear.json", video, string.Concat(ids.Select(id => video.Replace("bear01", id) + ",")) + video);
			});
			Enter(app, "bear");
			// The even videos make the first row and the odd ones the second, each in order, 280 apart.
			Assert.All(Enumerable.Range(0, 21), v => Assert.Equal(new Vector2(280f * (v / 2), v % 2 * -280f), (Vector2)Box(v).transform.localPosition));
			// Swiped to the end of the shelf past thumbnails not yet loaded, the ones shown there load.
			Shell.Drag(Box(0).gameObject, -3400f, 0f);
			Assert.True(app.WaitFor(() => Box(19).Preview.material?.mainTexture is { height: 2 } && Box(20).Preview.material?.mainTexture is { height: 2 }, 30f));
		}

		[Fact]
		public void VideoWagon_downloads_a_video_with_its_subtitles_then_plays_the_downloaded_file_even_with_streaming_asked()
		{
			using var app = new AppRun(server: true);
			Enter(app, "bear");
			VideoManager.Instance.StreamVideos = true; // as the Settings stream toggle does: streaming stays off
			Shell.Tap(Box(0).gameObject);
			Assert.Equal(VideoManager.VideoState.Downloading, VideoManager.Instance.GetVideoState("bear", 0));
			Assert.True(Box(0)._downloadingIcon.activeSelf);
			Assert.True(app.WaitFor(() => Box(0)._playIcon.activeSelf, 90f));
			string video = app.Data + "/Videos/bear/bear01.mp4";
			Assert.True(File.Exists(video));
			// The subtitles file has the same path with .srt.
			Assert.True(File.Exists(Path.ChangeExtension(video, ".srt")));
			Assert.True(app.WaitFor(() => Box(0)._badgeController._badgeLabel.text == LocationProvider.Instance.GetString("BadgeVideoReadyKey"), 10f));
			var shown = Output(() => { Shell.Tap(Box(0).gameObject); app.Wait(1f); });
			// The play line names the downloaded mp4 path, so the local file is played.
			Assert.Contains("[device] playVideo autoRepeat=0 babyMode=0 start=0 paths=" + video + "\n", shown);
		}

		[Fact]
		public void VideoWagon_premium_video_without_subscription_fires_click_locked_video_and_is_not_played()
		{
			using var app = new AppRun(server: true);
			Enter(app, "bear");
			var shown = Output(() => { Shell.Tap(Box(2).gameObject); app.Wait(2f); });
			// The scenario event is logged with the character, and no playVideo line is written.
			Assert.Contains("scenario_event: click_locked_video, character: bear", shown);
			Assert.DoesNotContain("playVideo", shown);
			Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoState("bear", 2));
			Assert.True(Box(2)._lockIcon.activeSelf);
		}

		[Fact]
		public void VideoWagon_New_badge_and_the_World_wagon_flags_show_until_the_video_is_watched()
		{
			// Milliseconds from the Unix epoch to a moment a day ago, taken from local time.
			long dayAgo = (long)(DateTime.Now.AddDays(-1) - new DateTime(1970, 1, 1)).TotalMilliseconds;
			// Only bear01's publishDate is replaced, because the match includes the start of the
			// bear02 entry after it. bear02 keeps its old date and is not marked new.
			using var app = Changed("bear.json", "\"publishDate\": 1420070400000,\n\t\t\t\t\"duration\": 60\n\t\t\t},\n\t\t\t{\n\t\t\t\t\"id\": \"bear02\"",
				"\"publishDate\": " + dayAgo + ",\n\t\t\t\t\"duration\": 60\n\t\t\t},\n\t\t\t{\n\t\t\t\t\"id\": \"bear02\"");
			static VideoWagonController Wagon() => Object.FindObjectsOfType<VideoWagonController>().FirstOrDefault(w => w.WagonId == "bear");
			Assert.True(app.WaitFor(() => Scene == "World" && !SceneManager.IsLoading && Wagon()?.FlagNewVideoAvailable.gameObject.activeInHierarchy == true, 120f));
			Assert.True(Wagon()._badge.activeInHierarchy);
			Enter(app, "bear");
			Assert.True(Box(0)._badgeController._badgeNew.activeSelf);
			Assert.False(Box(1)._badgeController._badgeNew.activeSelf);
			// Downloading clears the New badge, and back in the World the wagon shows the ready
			// flag. Playing the video clears its ready badge and writes state 2 for bear01 in
			// badge.info.
			Assert.Equal(WagonBadgeInfo.FlagState.New, BadgeManager.GetWagonState("bear"));
			Download(app, 0);
			Assert.False(Box(0)._badgeController._badgeNew.activeSelf);
			Back(app);
			Assert.True(Wagon().FlagReadyVideoAvailable.gameObject.activeInHierarchy);
			Enter(app, "bear");
			Shell.Tap(Box(0).gameObject);
			app.Wait(1f);
			Assert.Equal(VideoBadgeInfo.BadgeState.None, BadgeManager.GetVideoState("bear", "bear01"));
			Assert.False(Box(0)._badgeController._badgeReady.activeSelf);
			Assert.Contains("{\"id\":\"bear01\",\"state\":2}", File.ReadAllText(app.Data + "/Data/badge.info"));
		}

		[Fact]
		public void TvButton_plays_the_downloaded_videos()
		{
			using var app = new AppRun(server: true);
			Enter(app, "bear");
			Download(app, 0);
			Download(app, 1);
			Back(app);
			var tv = RandomTvButton.Instance;
			Assert.True(app.WaitFor(() => tv.gameObject.activeInHierarchy, 5f));
			var shown = Output(() => { Shell.Tap(tv.gameObject); app.Wait(1f); });
			var line = shown.Split('\n').Single(l => l.StartsWith("[device] playVideo"));
			// The paths after paths= are split on commas and sorted by file name, so the order the
			// TV gives them in does not matter.
			Assert.Equal(new[] { "bear01.mp4", "bear02.mp4" }, line.Split("paths=")[1].Split(',').Select(Path.GetFileName).OrderBy(n => n));
		}

		[Fact]
		public void FreeSpace_erases_the_downloaded_videos_and_their_badges()
		{
			using var app = new AppRun(server: true);
			Enter(app, "bear");
			Download(app, 0);
			Back(app);
			Assert.Equal(WagonBadgeInfo.FlagState.Ready, BadgeManager.GetWagonState("bear"));
			WindowsManager.Instance.ShowSettingsScreen();
			app.Wait(1f);
			// Confirming in the alert erases the video and badge.info, resets both badge states
			// and hides the TV button.
			Shell.Tap(Shell.Find("FreeSpace/Button"));
			app.Wait(1f);
			Shell.Tap(Shell.Find("AlertPopup(Clone)/RightButton"));
			app.Wait(1f);
			Assert.False(File.Exists(app.Data + "/Videos/bear/bear01.mp4"));
			Assert.False(File.Exists(app.Data + "/Data/badge.info"));
			Assert.Equal(WagonBadgeInfo.FlagState.None, BadgeManager.GetWagonState("bear"));
			Assert.Equal(VideoBadgeInfo.BadgeState.None, VideoManager.Instance.GetVideoBadgeState("bear", 0));
			Assert.False(RandomTvButton.Instance.gameObject.activeSelf);
		}

		[Fact]
		public void VideoWagon_downloads_for_a_character_whose_id_has_spaces()
		{
			// The fox character is renamed little fox, and its files go to a folder with the space
			// removed.
			using var app = Changed("bravavo_main.json", "\"id\": \"fox\"", "\"id\": \"little fox\"");
			Enter(app, "little fox");
			Download(app, 0);
			Assert.True(File.Exists(app.Data + "/Videos/littlefox/fox01.mp4"));
			Assert.True(File.Exists(app.Data + "/Thumbs/littlefox/fox01.png"));
		}

		[Fact]
		public void VideoWagon_downloads_at_most_three_videos_at_once()
		{
			using var app = new AppRun(server: true);
			Enter(app, "bear");
			// The user is subscribed so the locked videos can be downloaded too.
			SubscriptionManager.Instance.SetSubscribed(true);
			// A listener on a free loopback port takes connections but never answers, so downloads
			// redirected to it stay in progress.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			try
			{
				App.Redirect("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
				for (int i = 0; i < 4; i++) Shell.Tap(Box(i).gameObject);
				app.Wait(1f);
				// After four taps only boxes 0 to 2 are Downloading, and the fourth waits as
				// Empty.
				Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(0, 4).Where(i => VideoManager.Instance.GetVideoState("bear", i) == VideoManager.VideoState.Downloading));
				Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoState("bear", 3));
			}
			finally { silent.Stop(); }
		}

		[Fact]
		public void VideoWagon_thumbnail_that_failed_to_load_is_downloaded_again_on_the_next_visit()
		{
			string thumb = null;
			byte[] good = null;
			using var app = new AppRun(content: root =>
			{
				// bear01's thumbnail in the content copy is replaced by a 1×1 PNG, and its good
				// bytes are kept to restore later.
				thumb = Path.Combine(root, "content.example/kids/mx/thumbs/bear01.png");
				good = File.ReadAllBytes(thumb);
				File.WriteAllBytes(thumb, new Texture2D(1, 1).EncodeToPNG());
			});
			Enter(app, "bear");
			// Box 1 loads while box 0 does not reach a height of 2.
			Assert.True(app.WaitFor(() => Box(1).Preview.mainTexture?.height == 2, 90f));
			Assert.NotEqual(2, Box(0).Preview.mainTexture?.height);
			// With the good bytes back, the next visit downloads the thumbnail again.
			File.WriteAllBytes(thumb, good);
			Back(app);
			Enter(app, "bear");
			Assert.True(app.WaitFor(() => Box(0).Preview.mainTexture?.height == 2, 90f));
		}
	}
}
