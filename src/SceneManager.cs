/*
 * Switches scenes: LoadScene admits one request at a time through a static counter, and coroutines
 * fade, free the current scene on very low-memory devices, then reactivate a cached scene or load
 * a new one additively. Each scene controller reports in through SceneControllerStarted, which
 * registers it by name and either makes it current or parks it inactive as a preload.
 * CalcDeviceLoadStatus weighs the loaded-scene count against device memory to decide preloading
 * and LRU eviction. At launch and on resume the code acts on the Android intent URL, and on resume
 * it may return to the World scene.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using Syvelix.BravaVo;
using LRUCache;
using Vectrosity;
using Syvelix.Commons;
using UnityEngine;
using System.Threading;

public class SceneManager : MonoBehaviour
{
	/// <summary>
	/// Outcome of CalcDeviceLoadStatus; OVERLOAD depends on memory alone, while EVICTION means too
	/// many scenes for the device.
	/// </summary>
	private enum DeviceStatus {
		OVERLOAD, 
		EVICTION, 
		UNDERLOAED 		
	}
	
	/// <summary>
	/// Initially inactive objects with this tag are not recorded in DisabledObjects.
	/// </summary>
	public const string NotDisableTag = "NotDisable";

	public const string PlayGroundSceneName = "Playground";
	public const string ContentSceneName = "Content";
	public const string MemoryGameSceneName = "MemoryGame";
	public const string ShadowsGameSceneName = "ShadowsGame";
	public const string AnimalsGameSceneName = "AnimalsGame";
	public const string ConnectDotsGameSceneName = "ConnectDotsGame";
	public const string MagicPianoGameSceneName = "MagicPianoGame";
	public const string ColoringBookGameSceneName = "ColoringBookGame";
	public const string PuzzlesGameSceneName = "PuzzlesGame";
	public const string LearnToDrawSceneName = "LearnToDrawGame";
	
	public ScenesList _scenesList;
	
	private SceneController _currentScene;
	/// <summary>
	/// Scenes loaded and not yet destroyed: raised before each load, lowered in DestroyScene.
	/// </summary>
	private int _loadedScenes = 0;
	
	private SceneController _sceneController;
	/// <summary>
	/// Registered controllers by name; a hit in LoadSceneCoroutine means reuse instead of loading.
	/// </summary>
	private Dictionary<string, SceneController> _loadedSceneControllers = new Dictionary<string, SceneController>();
	/// <summary>
	/// Usage order of loaded controllers; eviction takes the entry reported as Oldest.
	/// </summary>
	private LRUCache<SceneController> _lruCache = new LRUCache<SceneController>();
			
	private static SceneManager _instance;	
	
	/// <summary>
	/// Requested scene name, set before loading so SceneControllerStarted can tell it apart from
	/// preloads.
	/// </summary>
	private string _currentSceneName = string.Empty;
	
	/// <summary>
	/// When set, the fade runs in StartNewSceneWithFade after the new controller starts, using
	/// _postponeFadeColor.
	/// </summary>
	private bool _postponeFade = false;
	private Color _postponeFadeColor = Color.black; 
	
	private bool _dontReturnToWorld = false;
	
	public SceneData.SceneCategory _startupScene = SceneData.SceneCategory.Loader;
	
	public FadeController _fadeControllerPrefab;
	private FadeController _fadeController;
	
	public Camera _camera;
	
	public bool _verboseMode;
	
	private bool paused;
	
	/// <summary>
	/// Only the LoadScene call that raises this to 1 starts a load; LoadSceneCoroutine resets it to
	/// 0.
	/// </summary>
	private static int _loadSceneSemaphore = 0;
	
	private static Color _startupBackgroundColor = Color.white;
	
	/// <summary>
	/// Lets the character thumbnail load and bundle downloads start only on the first World load.
	/// </summary>
	private bool _firstWorldLoad = true;
	
	#region Singletons and Accessors
	
	public ScenesList ScenesList {
		get {
			return _scenesList;
		}
	}
	
	public string CurrentSceneName
	{
		get
		{
			return _currentSceneName;
		}
	}
	
	public static SceneManager Instance 
	{
		get
		{
			return _instance;
		}
	}
	
	public static bool IsLoading
	{
		get
		{
			return _loadSceneSemaphore != 0;
		}
	}
	
	public bool DontReturnToWorld
	{
		get
		{
			return _dontReturnToWorld;
		}
		
		set
		{
			_dontReturnToWorld = value;
		}
	}
	
	public SceneData.SceneCategory StartupScene {
		get {
			return _startupScene;
		}
	}
	
    #endregion 
	
	#region Mono, Default and System Methods
	
    /// <summary>
    /// Sets Instance, which SkinManager.Start reads, and parents a new fade controller under this
    /// object.
    /// </summary>
    void Awake()
	{		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		_camera.backgroundColor = _startupBackgroundColor;
				
		var fadeObject = (GameObject) Instantiate(_fadeControllerPrefab.gameObject);		
		fadeObject.transform.SetParent(this.transform);	
		
		_fadeController = fadeObject.GetComponent<FadeController>();
		
		_instance = this;
		
		AnalyticsManager.Instance.LogFlurryTimedEvent("Uso da App", AnalyticsManager.PRODUCT_BRAVAVO);		
		StartCoroutine(HandleUrlScheme(true));
    }
	
	void OnApplicationQuit() {				
	    AnalyticsManager.Instance.LogFlurryEndTimedEvent("Uso da App", AnalyticsManager.PRODUCT_BRAVAVO);
	}
	
	/// <summary>
	/// True only when a scene name is set and it is not the entry point, World or Loader scene of
	/// the current skin.
	/// </summary>
	bool CanReturnToWorldFrom() 
	{					
		return !string.IsNullOrEmpty(_currentSceneName) && 
				!string.Equals(_currentSceneName, SkinManager.Instance.GetSceneName(SceneData.SceneCategory.EntryPoint)) && 
				!string.Equals(_currentSceneName, SkinManager.Instance.GetSceneName(SceneData.SceneCategory.World)) && 
				!string.Equals(_currentSceneName, SkinManager.Instance.GetSceneName(SceneData.SceneCategory.Loader));
	}

	void OnApplicationPause (bool pause)
	{
		if (pause) {
			Debug.Log("Pause");

			AnalyticsManager.Instance.LogFlurryEndTimedEvent("Uso da App", AnalyticsManager.PRODUCT_BRAVAVO);			
		}
		else {			
			Debug.Log("Resume");
					
			AnalyticsManager.Instance.LogFlurryTimedEvent("Uso da App", AnalyticsManager.PRODUCT_BRAVAVO);

			KiwiManager.Instance.CheckSubscriptions();
			
			Thread.Sleep(1000);
			
			CheckAltLauncher();
			StartCoroutine(HandleUrlScheme(false));
			// Returns to World only if nothing flagged this resume and the current scene is not a
			// top-level one; the flag is then cleared, so it covers a single resume.
			if(!_dontReturnToWorld && CanReturnToWorldFrom()) {
				
				if(AudioManager.Instance) {
					AudioManager.Instance.IncreaseBackgroundVolumeWithFade(1f);
				}
				
				LoadScene (SceneData.SceneCategory.World, true);
			}
			
			_dontReturnToWorld = false;
		}
	}
	
	/// <summary>
	/// Flags the resume when the current Android activity reports that its alternate launcher was
	/// used; this method never clears the flag.
	/// </summary>
	private void CheckAltLauncher() {
		
		using(AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {			
			AndroidJavaObject act = actClass.GetStatic<AndroidJavaObject>("currentActivity");
			
			bool goingToBootGame = act.Call<bool>("wasAltLauncherCalled");			
			act.Dispose();
			
			if(goingToBootGame) {
				_dontReturnToWorld = true;
			}						
		}
	}
	
	/// <summary>
	/// Reads the intent URL, waits frame by frame until the world has started, then runs the built
	/// action if it allows; with no URL it ends at once.
	/// </summary>
	private IEnumerator HandleUrlScheme(bool launch) {
		string url;
		using(AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			url = actClass.GetStatic<AndroidJavaObject>("currentActivity").Call<string>("getIntentUrl");
		}
		UrlSchemeAction action = string.IsNullOrEmpty(url) ? null : UrlSchemeAction.BuildAction(url, launch);
		while(action != null && !WorldManager.WorldStarted()) {
			yield return null;
		}
		if(action != null && action.CanExecute()) {
			action.Execute();
		}
	}
	
	#endregion

	/// <summary>
	/// Counts the scene about to load unless sceneLoaded is true. 256 MB or less is always
	/// OVERLOAD; up to 512 MB, or no graphics memory, allows 2 scenes; up to 1024 MB allows 3.
	/// Example: 512 MB, _loadedScenes 2 and sceneLoaded false give 3 scenes and EVICTION.
	/// </summary>
	private DeviceStatus CalcDeviceLoadStatus(bool sceneLoaded) {		
		int scenes = sceneLoaded ? _loadedScenes : _loadedScenes + 1;
		
		if(SystemInfo.systemMemorySize <= 256)
			return DeviceStatus.OVERLOAD; 
		
		if(SystemInfo.systemMemorySize <= 512 || SystemInfo.graphicsMemorySize == 0)
			return (scenes > 2 ? DeviceStatus.EVICTION : DeviceStatus.UNDERLOAED);
		
		if(SystemInfo.systemMemorySize <= 1024 && SystemInfo.graphicsMemorySize > 0)
			return (scenes > 3 ? DeviceStatus.EVICTION : DeviceStatus.UNDERLOAED);
		
		int resolution = PortabilityConstraints.DeviceResolutionLevel();
		// Example: 2048 MB system memory, 512 MB graphics memory and level 2 give (1638.4 + 512) /
		// 80 = 26.88, so 3 scenes is a load of about 11, which is UNDERLOAED.
		float maxScenes = (SystemInfo.systemMemorySize * 0.8f + SystemInfo.graphicsMemorySize) / (PortabilityConstraints.DeviceResolutionLevel() * 4f * 10f);
		float load = (scenes / maxScenes) * 100;
		
		if(_verboseMode) {
			Debug.Log("[SceneManager] Number of scenes '" + maxScenes + "' load : '" + load + "' resolution level : '" + resolution + "'");
		}
			
		return load > 100 ? DeviceStatus.EVICTION : DeviceStatus.UNDERLOAED;
	}
	
	/// <summary>
	/// Loader is always ready; every other category waits on its scene bundle.
	/// </summary>
	public bool IsSceneReady(SceneData.SceneCategory scene)
	{
		if(scene == SceneData.SceneCategory.Loader) {
			return true;
		}
		else if(scene == SceneData.SceneCategory.Content) {			
			return BundlesManager.Instance.IsSceneBundleReady(scene);
		}
		else if (scene == SceneData.SceneCategory.Playground)
		{
			return BundlesManager.Instance.IsSceneBundleReady(scene);
		}
		else {
			return BundlesManager.Instance.IsSceneBundleReady(scene);
		}		
	}
	
	public void LoadScene(SceneData.SceneCategory scene, bool useFade)
	{
		this.LoadScene(scene, useFade, Color.black, false);
	}
	
	/// <summary>
	/// Requests for unready scenes, or made during a load, are dropped. A postponed fade is
	/// honoured only off OVERLOAD devices; otherwise LoadSceneWithFade wraps the load.
	/// </summary>
	public void LoadScene(SceneData.SceneCategory scene, bool useFade, Color color, bool postponeFade)
	{		
		if(!IsSceneReady(scene)) {
			return;
		}
		
		_loadSceneSemaphore++;		
		
		if(_loadSceneSemaphore == 1) {
			_postponeFade = false;
			_postponeFadeColor = color;
			
			if(useFade) {				
				if(CalcDeviceLoadStatus(false) != DeviceStatus.OVERLOAD) {
					_postponeFade = postponeFade;
				}

				if(_postponeFade) {					
					StartCoroutine(LoadSceneCoroutine(scene));
				}
				else {					
					StartCoroutine(LoadSceneWithFade(scene, color));
				}
			}
			else {
				StartCoroutine(LoadSceneCoroutine(scene));
			}
		}
	}		
	
	/// <summary>
	/// Each step finishes before the next, so the switch happens behind the faded screen; the load
	/// counter resets before the fade in.
	/// </summary>
	public IEnumerator LoadSceneWithFade(SceneData.SceneCategory scene, Color color) 
	{				 
		yield return StartCoroutine(_fadeController.FadeOut(color));
				
		yield return StartCoroutine(DestroyCurrentSceneIfNeeded());
		
		yield return StartCoroutine(LoadSceneCoroutine(scene));
		
		yield return StartCoroutine(_fadeController.FadeIn(color));
	}
	
	/// <summary>
	/// Only on OVERLOAD devices, which allow no extra scene, the current scene is destroyed and
	/// cleared before the next one loads.
	/// </summary>
	public IEnumerator DestroyCurrentSceneIfNeeded() {
		if(CalcDeviceLoadStatus(false) == DeviceStatus.OVERLOAD) {
			DestroyScene(_currentScene);
			
			if(_verboseMode) {
				Debug.Log ("[SceneManager] Current scene destroyed by overload!!");		
			}
			
			_currentSceneName = string.Empty;
			_currentScene = null;
		}
					
		yield return null;	
	}
	
	/// <summary>
	/// A cached controller is reused; otherwise the scene loads additively once the main bundle is
	/// ready, and it becomes current when its controller reports to SceneControllerStarted.
	/// </summary>
	IEnumerator LoadSceneCoroutine(SceneData.SceneCategory scene) {
		try {								
			SceneController requestedSceneController = null;
					
			_currentSceneName = SkinManager.Instance.GetSceneName(scene);
				
			_loadedSceneControllers.TryGetValue(_currentSceneName, out requestedSceneController);
								
			if(requestedSceneController == null) {	
				yield return StartCoroutine(WaitForBundleLoad (scene));
				
				if(_verboseMode) {
					Debug.Log ("[SceneManager] Scene not cached '" + scene + "' - Load: " + CalcDeviceLoadStatus(false));
				}
				
				//dont instantiate the prefab directly beacause unity desactive the prefab before awake scene controller and other awake()  
				yield return StartCoroutine(ApplicationLoadSceneAsync(_currentSceneName));							
			
				//bad but avoid null
				if(_firstWorldLoad && scene == SceneData.SceneCategory.World) {
					_firstWorldLoad = false;
					
					DownloadManager.Instance.LoadCharactersThumbs();
					StartCoroutine(BundlesManager.Instance.StartDownloadBundles());											
				}
			}
			else {
				if(_verboseMode) {
					Debug.Log ("[SceneManager] Using scene '" + _currentSceneName + "' - Load: " + CalcDeviceLoadStatus(false));
				}
				
				yield return StartCoroutine(ReuseScene(requestedSceneController));
			}			
		}
		finally {
			_loadSceneSemaphore = 0;
		}
	}
	
	/// <summary>
	/// Re-adds the controller to the LRU cache before eviction, preloads its scenes, hides the rest
	/// and activates it with the previous scene's name; it needs a current scene.
	/// </summary>
	IEnumerator ReuseScene(SceneController requestedSceneController) {
		
		string lastSceneName = _currentScene.Name;
		
		_currentScene = requestedSceneController;
		
		_lruCache.Remove(requestedSceneController);
		_lruCache.Add(requestedSceneController);
		
		AdjustMemoryToNewScene(_currentScene);		
			
		yield return StartCoroutine(PreLoadScenes(requestedSceneController));
		
		SetScenesActiveState(false);	
		
		requestedSceneController.Activated(true, lastSceneName);
			
		AudioManager.Instance.AudioDataCollection = _currentScene.AudioDataCollection;	
	}
			
	/// <summary>
	/// Hides the startup camera, ignores an already registered name, records initially inactive
	/// objects and registers the controller. The requested scene becomes current; any other is a
	/// preload, deactivated and added to the LRU cache ahead of the re-added current scene.
	/// </summary>
	public void SceneControllerStarted ( SceneController awakedSceneController )
	{				
		if(_camera.gameObject.active) {
			_camera.gameObject.SetActiveRecursively(false);
		}
								
		if(_loadedSceneControllers.ContainsKey(awakedSceneController.Name)) {
			if(_verboseMode) {
				Debug.LogError ("[SeneManager] Scene alreadly loaded instantiated again '" + awakedSceneController.Name + "' - Load: " + CalcDeviceLoadStatus(true));			
			}			
			
			return;
		}
		
		if(_verboseMode) {
			Debug.Log ("[SceneManager] Scene Awakes '" + awakedSceneController.Name + "' - Load: " + CalcDeviceLoadStatus(true));
		}
		
		CheckDisabledObjects(awakedSceneController);
		
		_loadedSceneControllers.Add(awakedSceneController.Name, awakedSceneController);
		
		if(awakedSceneController.Name.Equals(_currentSceneName)) {
			if(_postponeFade) {
				StartCoroutine(StartNewSceneWithFade(awakedSceneController));
			}
			else {
				StartNewScene(awakedSceneController);
			}
		}
		else {			
			//menu scenes size = 0 and dosent reload
			//_currentScene should be our Menu
			
			//send them to front end of queque
			_lruCache.Remove(_currentScene);
			_lruCache.Add(awakedSceneController);
			_lruCache.Add(_currentScene);				

			SetScenesActiveState(true);
		}				
	}		
	
	private IEnumerator StartNewSceneWithFade(SceneController awakedSceneController) {
		yield return StartCoroutine(_fadeController.FadeOut(_postponeFadeColor));
		
		StartNewScene(awakedSceneController);
		
		yield return StartCoroutine(_fadeController.FadeIn(_postponeFadeColor));
	}
	
	/// <summary>
	/// Destroys the outgoing scene only if it is marked DeleteOnChangeScene. Eviction runs before
	/// the new scene joins the LRU cache, so the new scene is not a candidate; preloading starts
	/// without being awaited.
	/// </summary>
	private void StartNewScene(SceneController awakedSceneController) {
			
		if (_currentScene != null && _currentScene.DeleteOnChangeScene)
			DestroyScene(_currentScene);
				
		awakedSceneController.Activated(false, _currentScene == null ? null : _currentScene.Name);	
				
		_currentScene = awakedSceneController;
				
		AdjustMemoryToNewScene(_currentScene);		
		StartCoroutine(PreLoadScenes(awakedSceneController));					
		_lruCache.Add(_currentScene);
				
		SetScenesActiveState(false);			
		
		AudioManager.Instance.AudioDataCollection = _currentScene.AudioDataCollection;	
	}

	/// <summary>
	/// Polls every 0.01 s for the main bundle; Loader never waits.
	/// </summary>
	IEnumerator WaitForBundleLoad(SceneData.SceneCategory scene) {
		while(!BundlesManager.MainBundleReady && scene != SceneData.SceneCategory.Loader) {				
			yield return new WaitForSeconds(0.01f);
		}					
	}

	/// <summary>
	/// Status is rechecked before each preload, so preloading stops once one more scene would no
	/// longer be UNDERLOAED.
	/// </summary>
	IEnumerator PreLoadScenes(SceneController sceneController) {		
		foreach (SceneData.SceneCategory preLoadScene in sceneController.PreLoadScenes) {			
			string preLoadSceneName = SkinManager.Instance.GetSceneName(preLoadScene);
			if(!_loadedSceneControllers.ContainsKey(preLoadSceneName) && CalcDeviceLoadStatus(false) == DeviceStatus.UNDERLOAED) {				
				yield return StartCoroutine(WaitForBundleLoad(preLoadScene));
				if(IsSceneReady(preLoadScene)) {
					//bad but make sense
					ApplicationLoadScene(preLoadSceneName);
					
					if(_verboseMode) {
						Debug.Log ("[SceneManager] Pre-loading scene : '" + preLoadSceneName + "' - Load: " + CalcDeviceLoadStatus(false));
					}
				}					
				else if(_verboseMode) {
					Debug.Log ("[SceneManager] Pre-loading scene : '" + preLoadSceneName + "' not ready");
				}
			}
		}	
		
		yield return null;
	}
	
	/// <summary>
	/// Scenes being hidden get Desactived unless preloading is true. SetActiveRecursively turns on
	/// every child, so the current scene's recorded DisabledObjects are switched off again.
	/// </summary>
	public void SetScenesActiveState(bool preloading) {			
			foreach (SceneController sceneController in _loadedSceneControllers.Values) 
			{				
				bool isCurrentScene = sceneController.Name.Equals(_currentScene.Name);
				
				if(sceneController.gameObject.active != isCurrentScene) {
					if(!isCurrentScene && !preloading) {						
						sceneController.Desactived();
					} 
					
					sceneController.gameObject.SetActiveRecursively(isCurrentScene);
				}	
				
				if(isCurrentScene) {
					SetDisabledInitialStatus(sceneController);
				}
			}	
	}
	
	/// <summary>
	/// Destroys the Oldest entry while OVERLOAD or EVICTION holds and more than one entry remains;
	/// OVERLOAD ignores the count, so there it always shrinks the cache to one entry.
	/// </summary>
	private void AdjustMemoryToNewScene(SceneController newScene) {
		//unload less uses scenes until device can load more a scene
		
		while((CalcDeviceLoadStatus(true) == DeviceStatus.OVERLOAD || 
				CalcDeviceLoadStatus(true) == DeviceStatus.EVICTION) && _lruCache.Count > 1) {
			SceneController oldestSceneController = _lruCache.Oldest;
			
			if(_verboseMode) {				
				Debug.Log ("[SceneManager] Removing LRU '" + oldestSceneController.Name + "' - Load: " + CalcDeviceLoadStatus(true));				
			}
			
			DestroyScene(oldestSceneController);
		}
	}

	/// <summary>
	/// Counted before loading, so status checks made during the load include this scene.
	/// </summary>
	private void ApplicationLoadScene(string scene)
	{		
		_loadedScenes++;
		
		Application.LoadLevelAdditive(scene);

	}
	
	IEnumerator ApplicationLoadSceneAsync(string scene)
	{					
		_loadedScenes++;
		
		yield return Application.LoadLevelAdditiveAsync(scene);			
	}
				
	/// <summary>
	/// Notifies the controller, removes it from the cache, the dictionary and the count, and
	/// destroys its GameObject.
	/// </summary>
	private void DestroyScene (SceneController sceneToDestroy)
	{					
		if(_verboseMode) {
			Debug.Log ("[SceneManager] Removing scene '" + sceneToDestroy.Name + "' - Load: " + CalcDeviceLoadStatus(false));		
		}
		
		sceneToDestroy.Destroyed();
		
		_lruCache.Remove(sceneToDestroy);
		sceneToDestroy.DisabledObjects.Clear();
				
		_loadedSceneControllers.Remove(sceneToDestroy.Name);		

		Destroy(sceneToDestroy.gameObject);
		
		_loadedScenes--;
	}

	private void SetDisabledInitialStatus(SceneController sceneController) {
		
		foreach(GameObject disabledObject in sceneController.DisabledObjects) {
			disabledObject.active = false;
		}
	}
		
	/// <summary>
	/// The true argument includes inactive objects; inactive ones not tagged NotDisable are
	/// recorded for SetScenesActiveState.
	/// </summary>
	private void CheckDisabledObjects(SceneController sceneController) {
		Transform[] totalList = sceneController.gameObject.GetComponentsInChildren<Transform>(true);
				
		foreach(Transform candidateObj in totalList) {
			
			if(!candidateObj.gameObject.active && !string.Equals(candidateObj.gameObject.tag, NotDisableTag)) {
					sceneController.DisabledObjects.Add(candidateObj.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Adds the listener to the root controller's listeners; nothing happens if either is null.
	/// </summary>
	public static void RegisterLifeCycleListener(GameObject gameObject, ISceneLifeCycleListener listener) {					
		SceneController sceneController = FindSceneController(gameObject);
		
		if(sceneController != null && listener != null) {
			sceneController.Listeners.Add(listener);
		}
	}	
	
	public static void UnregisterLifeCycleListener(GameObject gameObject, ISceneLifeCycleListener listener) {					
		SceneController sceneController = FindSceneController(gameObject);
		
		if(sceneController != null && listener != null) {
			sceneController.Listeners.Remove(listener);
		}
	}	
	
	/// <summary>
	/// Returns the root's SceneController or null; an object that is itself a root logs an error
	/// and gets null, so register only after parenting.
	/// </summary>
	public static SceneController FindSceneController (GameObject gameObject)
	{
		Transform transform = gameObject.transform.parent;
		
		if(transform == null) {
			Debug.LogError("[SceneManager] Invalid game object position root... Are you using prefabs and setting parent?  Dont use Awake() register after instantiate.");			
		}
		else{		
			while(transform.parent != null) transform = transform.parent;
			
			SceneController sceneController = transform.GetComponent<SceneController>();
		
			return sceneController;
		}
		
		return null;
	}
}
