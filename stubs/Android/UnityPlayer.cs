// Stand-in for Java's com.unity3d.player.UnityPlayer and the app's activity (currentActivity): the video players and the learn-to-draw activity are shown as `[device]` lines.
namespace Android.com.unity3d.player
{
	static class UnityPlayer
	{
		public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();
	}

	class UnityPlayerActivity
	{
		public void playVideo(int autoRepeat, int babyMode, int start, string[] paths) => Phone.Show($"playVideo autoRepeat={autoRepeat} babyMode={babyMode} start={start} paths={string.Join(",", paths)}");
		public void playStream(int autoRepeat, int babyMode, int start, string[] urls) => Phone.Show($"playStream autoRepeat={autoRepeat} babyMode={babyMode} start={start} urls={string.Join(",", urls)}");
		public void setVideoScreenNormal() => Phone.Show("setVideoScreenNormal");
		public void startLearnToDrawActivity(string json) => Phone.Show("startLearnToDrawActivity " + json);
		// Opened from the main launcher icon, never from the alternative launcher.
		public bool wasAltLauncherCalled() => false;
		public string getIconUsedToOpen() => "Elrania";
		// A phone with a SIM card that does not report its number, running version code 1 of the app.
		public bool hasSimcard() => true;
		public string getMsisdn() => "";
		public int getVersionCode() => 1;
		// The carrier plugin keeps no unfinished subscription to offer again: billing never goes through here.
		public bool showPopupOnNextOpen() => false;
		// The link (bravavo://...) of the intent that launched the activity or brought it back, handed over once.
		string _intentUrl;
		public string getIntentUrl() { string url = _intentUrl; _intentUrl = null; return url; }
		// The phone creates the activity with the intent that launches the app: its link is the setting APP_LINK (none when unset).
		public void onCreate() => _intentUrl = System.Environment.GetEnvironmentVariable("APP_LINK") is { Length: > 0 } url ? url : null;
		// A link opened on the phone reaches the running app as a new intent between onPause and onResume.
		public void onNewIntent(string url) { UnityEngine.EngineLoop.Pause(true); _intentUrl = url; UnityEngine.EngineLoop.Pause(false); }
	}
}
