/*
 * Holds the scenario runtime: a Unity singleton that builds the active Scenario from the embedded
 * scenario text of the current or default location. On Android it asks a Java plugin to update or
 * write that scenario. It fires the scenario's events when the user opens the app or taps locked
 * content, and gates them with subscription state and PlayerPrefs flags and timestamps. The file
 * also has a scene controller that registers with the scene manager and relays lifecycle calls to
 * its listeners, plus a serializable scene description.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Syvelix.BravaVo;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Every public query reads _currentScenario, so loadAll must have run before any of them, or they
/// throw NullReferenceException.
/// </summary>
public class ScenarioManager : MonoBehaviour {

	private const string LastOpenDateKey = "LastOpenKey";
	/// <summary>
	/// Prefixed with the scenario id and version in GetFirstOpen/SetFirstOpen, so id 12 version 3
	/// gives the key "c12v3FirstOpenKey".
	/// </summary>
	private const string FirstOpenKeySuffix = "FirstOpenKey";
	/// <summary>
	/// Stored as an int: 1 once UpdateScenario has asked the plugin for an update, back to 0 only
	/// when UpdateScenarioCallback receives "ok".
	/// </summary>
	private const string UseEmbeddedScenarioKey = "UseEmbeddedScenarioKey";
	private const string SynchedScenarioIdKey = "SynchedScenarioIdKey";
	private const string ScenarioFolder = "Scenario";
	private const string ScenarioFileName = "scenario.json";

	/// <summary>
	/// Static, so it is shared by all instances; the last registered action wins and is run by
	/// FallbackOnPaymentFailure.
	/// </summary>
	private static System.Action _currentFallbackOnPaymentFailure = null;
	/// <summary>
	/// Hours that must pass between two fires of the periodic Open events.
	/// </summary>
	private const int OpenInterval = 3;

	/// <summary>
	/// Empty until loadAll runs; WaitAndRequestWriteScenario polls for it.
	/// </summary>
	private string _scenarioFilePath;
	private Scenario _currentScenario;
	public bool _forceEmbeddedScenario = false;
	/// <summary>
	/// Set by ForceEmbeddedScenario and ProcessScenario; never reset to false in this class.
	/// </summary>
	private bool _scenarioProcessed = false;

	private LocationProvider _locationProvider;

	public bool _verboseMode = true;

	private AndroidJavaObject _plugin;

	private static ScenarioManager _instance = null;

	/// <summary>
	/// These pass-through properties throw while _currentScenario is null, that is, before
	/// InitializeScenarioPlugin has run.
	/// </summary>
	public int PhoneDigits {
		get {
			return _currentScenario.PhoneDigits;
		}
	}

	public string Sku1 {
		get {
			return _currentScenario.Sku1;
		}
	}

	public string Sku2 {
		get {
			return _currentScenario.Sku2;
		}
	}

	public string VerifierLA {
		get {
			return _currentScenario.VerifierLA;
		}
	}

	public string VerifierKeyword {
		get {
			return _currentScenario.VerifierKeyword;
		}
	}

	public string VerifierAlertMsg {
		get {
			return _currentScenario.VerifierAlertMsg;
		}
	}

	public bool ScenarioProcessed {
		get {
			return _scenarioProcessed;
		}
	}

	/// <summary>
	/// Falls back to a scene search when loadAll has not yet stored the instance, and returns null
	/// with a warning if no ScenarioManager exists.
	/// </summary>
	public static ScenarioManager Instance {
		get {
			if (_instance == null) {
				_instance = (ScenarioManager)FindObjectOfType (typeof(ScenarioManager));
				if (_instance == null) {
					Debug.LogWarning ("ScenarioManager: Something is realy wrong here!");
					return null;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// The plugin handle is only obtained on Android, but the scenario is built from embedded text
	/// on every platform.
	/// </summary>
	private void InitializeScenarioPlugin() {
		if (Application.platform == RuntimePlatform.Android) {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.syvelix.bravavo.ScenarioPlugin")) {
				_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
		}

		// use CC or default embedded scenario...
		_currentScenario = new Scenario (GetEmbeddedScenario (), string.Empty);
	}

	/// <summary>
	/// The flag is persisted before the plugin call, so it stays at 1 when there is no plugin or no
	/// "ok" callback arrives.
	/// </summary>
	private void UpdateScenario(int scenarioId) {
		if (_verboseMode) {
			Debug.Log ("Updating Scenario on Hermes => " + scenarioId);
		}
		SetUseEmbeddedScenario ();
		if (Application.platform == RuntimePlatform.Android && _plugin != null) {
			_plugin.Call("updateScenario", scenarioId);
		}
	}

	/// <summary>
	/// Rebuilds the scenario from embedded text; the plugin update is requested only when that
	/// scenario reports both valid and embedded.
	/// </summary>
	private void ForceEmbeddedScenario() {
		// use CC or default embedded scenario...
		_currentScenario = new Scenario (GetEmbeddedScenario (), string.Empty);
		if (_currentScenario.IsValid && _currentScenario.IsEmbedded) {
			UpdateScenario (_currentScenario.Id);
		}
		if (_verboseMode) {
			Debug.Log ("EmbeddedScenario : " + _currentScenario.Id);
		}
		_scenarioProcessed = true;
	}

	/// <summary>
	/// Compares the callback argument against the exact string "ok"; any other text leaves the
	/// stored flag as it is.
	/// </summary>
	private void UpdateScenarioCallback(string error) {
		if (_verboseMode) {
			Debug.Log ("UpdateScenarioCallback: " + error);
		}
		if (string.Equals (error, "ok")) {
			ResetUseEmbeddedScenario ();
		}
	}
		
	/// <summary>
	/// Polls once per frame until loadAll has set the file path and the location provider has
	/// resolved the content location, then asks the plugin to write there.
	/// </summary>
	private IEnumerator WaitAndRequestWriteScenario() {
		while (string.IsNullOrEmpty (_scenarioFilePath) || !LocationProvider.Instance.ContentLocationResolved) {
			yield return null;
		}

		if (Application.platform == RuntimePlatform.Android && _plugin != null) {
			_plugin.Call("writeScenario", _scenarioFilePath);
		}
	}

	private void Synchronize(string error) {
		StartCoroutine (WaitAndRequestWriteScenario ());
	}

	/// <summary>
	/// The error argument is ignored; the scenario is always rebuilt from the embedded text.
	/// </summary>
	public void ProcessScenario(string error) {
		_currentScenario = new Scenario (GetEmbeddedScenario (), string.Empty);
		_scenarioProcessed = true;
	}

	public void HermesInstallErrorCallback(string error) {
		ForceEmbeddedScenario ();
	}

	private void Awake() {
	}

	/// <summary>
	/// Must be called before any scenario query. Creating an existing directory does nothing, so
	/// calling this again is harmless for the folder.
	/// </summary>
	public void loadAll() {
		DontDestroyOnLoad (this);

		_instance = this;
		_locationProvider = LocationProvider.Instance;

		Directory.CreateDirectory (Application.persistentDataPath + "/" + ScenarioFolder);
		_scenarioFilePath = Application.persistentDataPath + "/" + ScenarioFolder + "/" + ScenarioFileName;

		InitializeScenarioPlugin ();
	}

	/// <summary>
	/// The current content location takes priority; the default location is used only while no
	/// current one is set.
	/// </summary>
	public string GetEmbeddedScenario() {
		if (LocationProvider.Instance.CurrentContentLocation != null) {
			Debug.Log ("Use Current Scenario CC: " + LocationProvider.Instance.CurrentContentLocation.LocationCode);
			return LocationProvider.Instance.CurrentContentLocation.EmbeddedScenario.text;
		} else {
			Debug.Log ("Use Default Scenario");
			return LocationProvider.Instance.DefaultLocation.EmbeddedScenario.text;
		}
	}

	private bool GetUseEmbeddedScenario(){
		return PlayerPrefs.GetInt(UseEmbeddedScenarioKey, 0) == 1;
	}

	private void SetUseEmbeddedScenario(){
		PlayerPrefs.SetInt(UseEmbeddedScenarioKey, 1);
		PlayerPrefs.Save ();
	}

	private void ResetUseEmbeddedScenario(){
		PlayerPrefs.SetInt(UseEmbeddedScenarioKey, 0);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// On the first call it seeds the key with a time OpenInterval hours in the past, so the
	/// periodic Open check behaves as if the interval had already passed. The value goes through
	/// ToString/Parse with the current culture; a parse failure returns Now, which makes Open not
	/// due.
	/// </summary>
	private DateTime GetLastOpenDate() {
		if (!PlayerPrefs.HasKey (LastOpenDateKey)) {
			PlayerPrefs.SetString (LastOpenDateKey, DateTime.Now.AddHours(-OpenInterval).ToString());
			PlayerPrefs.Save ();
		}
		try {
			return DateTime.Parse(PlayerPrefs.GetString(LastOpenDateKey, DateTime.Now.ToString()));
		} catch (Exception e) {
			Debug.Log("Wrong Open time: " + e );
			return DateTime.Now;
		}
	}

	private void SetLastOpenDate() {
		PlayerPrefs.SetString(LastOpenDateKey, DateTime.Now.ToString());
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Because the key includes id and version, a new scenario version shows its FirstOpen events
	/// again.
	/// </summary>
	private bool GetFirstOpen() {
		string key = "c" + _currentScenario.Id + "v" + _currentScenario.Version + FirstOpenKeySuffix;
		return PlayerPrefs.GetInt(key, 0) == 1;
	}

	private void SetFirstOpen() {
		string key = "c" + _currentScenario.Id + "v" + _currentScenario.Version + FirstOpenKeySuffix;
		PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.Save ();
	}

	public bool IsVideoFree(string videoId) {
		return _currentScenario.IsVideoFree (videoId);
	}

	public int GetCurrentScenarioId() {
		return _currentScenario.Id;
	}

	/// <summary>
	/// Each event's analytics properties are built from its own trigger entry before the event
	/// fires.
	/// </summary>
	public void HandleOnClickLockedVideo(string originCharacter) {
		List<ScenarioEvent> eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.ClickLockedVideo);
		foreach (ScenarioEvent scenarioEvent in eventList) {
			AnalyticsManager.Instance.BuildSubscriptionExtraProperties (scenarioEvent.Triggers [(int)scenarioEvent.Trigger], originCharacter);
			scenarioEvent.Fire();
		}
	}

	public void HandleOnClickLockedPuzzle() {
		// Trigers the click puzzle, if no puzzle triggers, check video trigers
		List<ScenarioEvent> eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.ClickLockedPuzzle);
		// The video events are used only when the scenario defines no puzzle events at all.
		if(eventList.Count == 0)
		{
			eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.ClickLockedVideo);
		}

		foreach (ScenarioEvent scenarioEvent in eventList) {
			AnalyticsManager.Instance.BuildSubscriptionExtraProperties (scenarioEvent.Triggers [(int)scenarioEvent.Trigger], "none");
			scenarioEvent.Fire();
		}
	}

	public void HandleOnClickSettingsSubscription() {
		List<ScenarioEvent> eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.ClickSettingsSubscription);
		foreach (ScenarioEvent scenarioEvent in eventList) {			
			AnalyticsManager.Instance.BuildSubscriptionExtraProperties (scenarioEvent.Triggers [(int)scenarioEvent.Trigger], "none");
			scenarioEvent.Fire();
		}
	}

	/// <summary>
	/// True for any event with an action, except subscription prompts (native or popup) while the
	/// user is already subscribed.
	/// </summary>
	public bool CanShowOnOpen(ScenarioEvent scenarioEvent) {
		bool val = false;

		if(scenarioEvent != null && scenarioEvent.Action != null) {
			if (SubscriptionManager.Instance.Subscribed &&
				(scenarioEvent.Action.Type == ScenarioAction.ActionType.ShowNativeSubscription || scenarioEvent.Action.Type == ScenarioAction.ActionType.ShowSubscriptionPopup))
			{	
				// do nada !!!
			} else {
				val = true;
			}
		}
		return val;
	}

	/// <summary>
	/// Fires every eligible event in the list, not just the first one; an empty list returns false.
	/// </summary>
	public bool CanShowOnOpen(List<ScenarioEvent> scenarioEventList) {
		bool val = false;

		foreach(ScenarioEvent scenarioEvent in scenarioEventList) {
			if(CanShowOnOpen(scenarioEvent)) {
				scenarioEvent.Fire();
				val = true;
			}
		}

		return val;
	}
	
	/// <summary>
	/// The first-open flag is stored only when something fired, so a FirstOpen with no eligible
	/// events is tried again on the next open.
	/// </summary>
	public bool ShowOnFirstOpen() {
		List<ScenarioEvent> eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.FirstOpen);
		bool val = false;

		if(!GetFirstOpen()) {
			val = CanShowOnOpen(eventList);
			if (val) {
				SetFirstOpen ();
			}
		}

		return val;
	}

	/// <summary>
	/// Updates no flag or timestamp, so these events fire on every open while the subscription
	/// stays expired.
	/// </summary>
	public bool ShowOnOpenExpired() {
		List<ScenarioEvent> eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.OpenExpired);
		bool val = false;

		if (SubscriptionManager.Instance.SubscriptionExpired)
			val = CanShowOnOpen(eventList);

		return val;
	}

	/// <summary>
	/// Example: last fire at 10:00 with OpenInterval 3 gives no events at 12:59, but they fire at
	/// 13:01. The stored time only moves forward when something fired.
	/// </summary>
	public void ShowOnOpen() {
		DateTime lastOpenTime = GetLastOpenDate ();
		DateTime now = DateTime.Now;
		bool show = false;
		if (now > lastOpenTime.AddHours (OpenInterval)) {
			List<ScenarioEvent> eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.Open);
			show = CanShowOnOpen(eventList);
			if (show) {
				SetLastOpenDate ();
			}
		}
	}

	/// <summary>
	/// Precedence: the carrier-billing retry popup comes first; otherwise FirstOpen, then
	/// OpenExpired, then periodic Open. The short-circuit means at most one of these categories
	/// fires per call.
	/// </summary>
	public void HandleOnOpen() {
		if (PlatformUtils.ShowPopupOnNextOpen() && CheckCarrierBillingParameters()) {
			SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate = GetFlowTemplate();

			AnalyticsManager.Instance.LogEvent("CF2_SUBSCRIPTION_FAIL_POPUP");

			WindowsManager.Instance.ShowOptInPopup(LocationProvider.Instance.GetString("CarrierBillingTryAgainTitle"),
			                                       LocationProvider.Instance.GetString("CarrierBillingTryAgainMessage"),
			                                       new System.Action(Subscribe),
			                                       new System.Action(Cancel), flowTemplate);
		}
		else if (!ShowOnFirstOpen() && !ShowOnOpenExpired()) {
			ShowOnOpen();
		}
	}

	/// <summary>
	/// Passing false turns ShowPopupNextOpenAction into a check that has no side effects.
	/// </summary>
	private bool CheckCarrierBillingParameters() {
		return ShowPopupNextOpenAction(false);
	}

	private void Subscribe() {
		AnalyticsManager.Instance.LogEvent("CF2_SUBSCRIPTION_FAIL_CLICK_YES");

		ShowPopupNextOpenAction(true);
	}

	/// <summary>
	/// With subscribe true it starts a carrier subscription from the stored values and returns
	/// false. With false it returns true only when the DDD list has entries and the sku, title and
	/// message are all non-empty. The list is null when the stored text does not deserialize to a
	/// JSON array.
	/// </summary>
	private bool ShowPopupNextOpenAction(bool subscribe) {
		string dddVal = PlayerPrefs.GetString (SubscriptionControllerBravaVo.DDD_NINE_DIGITS_KEY, string.Empty);
		List<string> dddList = (MiniJSON.Json.Deserialize(dddVal) as List<object>)?.ConvertAll(d => (string)d);

		string skuVal = PlayerPrefs.GetString (SubscriptionControllerBravaVo.CARRIER_SKU_KEY, string.Empty);
		string titleVal = PlayerPrefs.GetString(SubscriptionControllerBravaVo.WAITING_TITLE_KEY, string.Empty);
		string messageVal = PlayerPrefs.GetString(SubscriptionControllerBravaVo.WAITING_MESSAGE_KEY, string.Empty);

        SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate = GetFlowTemplate();

		if (subscribe) {
			SubscriptionControllerBravaVo subsController = new SubscriptionControllerBravaVo (skuVal, null, dddList, titleVal, messageVal, true, false, null, null, flowTemplate);
			subsController.Subscribe();
		} else if (dddList != null && dddList.Count > 0 && !string.IsNullOrEmpty(skuVal) &&
			!string.IsNullOrEmpty(titleVal) && !string.IsNullOrEmpty(messageVal)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Falls back to Blue when no template key has been stored.
	/// </summary>
	private SubscriptionAction.SubscriptionPopupFlowTemplate GetFlowTemplate() {
		SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate = SubscriptionAction.SubscriptionPopupFlowTemplate.Blue;
		try {
			flowTemplate = (SubscriptionAction.SubscriptionPopupFlowTemplate)PlayerPrefs.GetInt (SubscriptionControllerBravaVo.FLOW_TEMPLATE_KEY, (int)SubscriptionAction.SubscriptionPopupFlowTemplate.Blue);
		} catch(Exception e) {
			Debug.LogError("Wrong flowTemplate - Message: " + e.Message);
		}
		return flowTemplate;
	}

	private void Cancel() {
		AnalyticsManager.Instance.LogEvent("CF2_SUBSCRIPTION_FAIL_CLICK_NO");
	}

	/// <summary>
	/// Mirrors HandleOnOpen's three event checks but fires nothing and changes no stored state; the
	/// carrier-billing popup condition is not part of it.
	/// </summary>
	public bool HasOpenAction() {
		if(!GetFirstOpen()) {
			List<ScenarioEvent> eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.FirstOpen);
			foreach(ScenarioEvent scenarioEvent in eventList) {
				if(CanShowOnOpen(scenarioEvent)) {
					return true;
				}
			}
		}

		if(SubscriptionManager.Instance.SubscriptionExpired) {
			List<ScenarioEvent> eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.OpenExpired);
			foreach(ScenarioEvent scenarioEvent in eventList) {
				if(CanShowOnOpen(scenarioEvent)) {
					return true;
				}
			}
		}

		DateTime lastOpenTime = GetLastOpenDate ();
		DateTime now = DateTime.Now;
		if (now > lastOpenTime.AddHours (OpenInterval)) {
			List<ScenarioEvent> eventList = _currentScenario.GetEvents (ScenarioEvent.EventTrigger.Open);
			foreach(ScenarioEvent scenarioEvent in eventList) {
				if(CanShowOnOpen(scenarioEvent)) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Replaces any previous fallback; the static field is shared by every caller.
	/// </summary>
	public static void SetCurrentFallbackOnPaymentFailure(System.Action fallbackOnFailure) {
		_currentFallbackOnPaymentFailure = fallbackOnFailure;
	}

	/// <summary>
	/// Runs the fallback for every error except one whose text contains "User cancelled". Error
	/// must be non-null, because Contains is called on it.
	/// </summary>
	public static void FallbackOnPaymentFailure(string error) {
		if (!error.Contains ("User cancelled")) {
			_currentFallbackOnPaymentFailure.Fire();
		}
        Debug.Log("FallbackOnPayment: " + error);
	}
}

/// <summary>
/// Registers itself with SceneManager on Start when one exists, then relays activation,
/// deactivation and destruction to each listener in list order.
/// </summary>
public class SceneController : MonoBehaviour {

	public SceneData.SceneCategory[] PreLoadScenes;

	public AudioDataCollection _audioDataCollection;
	public List<GameObject> DisabledObjects = new List<GameObject>();

	private List<ISceneLifeCycleListener> _listeners = new List<ISceneLifeCycleListener>();

	public string Name;
	public bool DeleteOnChangeScene;
	public bool MultiTouch = false;

	public List<ISceneLifeCycleListener> Listeners {
		get {
			return _listeners;
		}
		set {
			_listeners = value;
		}
	}

	public AudioDataCollection AudioDataCollection {
		get {
			return _audioDataCollection;
		}
	}

	// Use this for initialization
	void Start () {
		if (SceneManager.Instance != null) {
			SceneManager.Instance.SceneControllerStarted(this);
		}
	}

	public void Activated(bool reuse, string lastSceneName) {
		// Multi-touch is a global input setting, so each activated scene applies its own value.
		Input.multiTouchEnabled = MultiTouch;
		foreach (ISceneLifeCycleListener listener in _listeners) {
			listener.Activated(reuse, lastSceneName);
		}
	}

	public void Desactived() {
		foreach (ISceneLifeCycleListener listener in _listeners) {
			listener.Desactived();
		}
	}

	public void Destroyed() {
		foreach (ISceneLifeCycleListener listener in _listeners) {
			listener.Destroyed();
		}
	}

}

/// <summary>
/// Serializable so the fields can be set in the inspector; the properties expose them read-only to
/// code.
/// </summary>
[System.Serializable]
public class SceneData {
	
	public enum SceneCategory { EntryPoint, Loader, World, Playground, VideoWagon, LocalizedAudio, Content, AnimalsGame, ColoringBookGame, ConnectDotsGame, LearnToDrawGame, MagicPianoGame, MemoryGame, PuzzlesGame, ShadowsGame }
	public enum SkinType { Universal, Vintage, Classic, MidaLia }

	public string _name;
	public SceneCategory _category;
	public SkinType _type;
	public string _bundleName;
	
	public string Name { get { return _name; }}
	public SceneCategory Category { get { return _category; }}
	public SkinType Type { get { return _type; }}
	public string BundleName { get { return _bundleName; }}
}
