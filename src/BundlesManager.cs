/*
 * Sets up and downloads the app's remote asset bundles for its scenes and minigame resources, as a
 * singleton that persists across scene loads. Awake builds the base URL from the host flags and
 * may clear Unity's cache. SetupBundles then fetches a properties JSON with per-bundle versions,
 * retrying until it is valid, creates the resource bundle managers and one downloader per scene
 * that has a bundle name, and downloads the localized audio, content and main bundles in that
 * order; the other scene bundles download later through StartDownloadBundles. The category queries
 * route to a resource manager, the LearnToDraw zip manager or a scene downloader, and downloader
 * events are passed on through the public Notify actions. With _disableBundles set, no download
 * runs, and the scene, content, wagon and playground readiness checks report true.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using Syvelix.BravaVo;
using Syvelix.Internationalization;

public class BundlesManager : MonoBehaviour
{
	/// <summary>
	/// Prefixed to every bundle and properties file name built in this class.
	/// </summary>
	public const string Product = "midalia";

	private const string MainBundleName = "Bundle";
	private const string LocalizedAudioBundleName = "LocalizedAudio";
	/// <summary>
	/// Name segments of the three minigame resource bundles; each goes after Product and before the
	/// compression suffix, resolution suffix and BundleExtension.
	/// </summary>
	private const string AnimalsResourceBundleName = "_animalsbundle";
	private const string ColoringBookResourceBundleName = "_coloringbookbundle";
	private const string PuzzlesResourceBundleName = "_puzzlesbundle";
	private const string BundleExtension = ".unity3d";
	private const string BundlesPropertiesFileName = "BundlesProperties.json";
	/// <summary>
	/// Path segment between the version folder and the content bundle file name.
	/// </summary>
	public const string BannersFolder = "banners/";

	private const string BundlesPropertiesFolder = "BundlesProperties";
	/// <summary>
	/// PlayerPrefs key that holds the app version code written by VerifyCacheCleanUp on the
	/// previous launch.
	/// </summary>
	private const string LastVersionCodeKey = "LastVersionCodeKey";

	// Domains
	private const string StageHost = "http://assets.example/";
	private const string ProductionHost = "http://assets.example/";

	private const string StageFolder = "midalia_unity_homolog/bundles/";
	private const string ProductionFolder = "midalia_unity/bundles/";
	private const string PlatformFolder = "android/";

	/// <summary>
	/// When true, no download runs, the resource bundle versions come from BundlesManagerConfig,
	/// and the main bundle is marked ready at once.
	/// </summary>
	public bool _disableBundles = false;
	/// <summary>
	/// Read only through Host and ProductFolder when Awake builds _mainUrl, so changing it later
	/// leaves existing URLs unchanged.
	/// </summary>
	public bool _useStageHost = false;
	public bool _localBundles = false;

	string _localizedAudioBundleUrl;

	AssetBundleProperties _mainBundleProperties;
	AssetBundleProperties _localizedAudioBundleProperties;

	/// <summary>
	/// VerifyCacheCleanUp reads VersionCode from this during Awake, so it must be set before Awake
	/// runs.
	/// </summary>
	public BundlesList _bundlesList;

	/// <summary>
	/// Host, then ProductFolder, then PlatformFolder; every bundle URL starts with this, followed
	/// by a version folder.
	/// </summary>
	string _mainUrl;

	/// <summary>
	/// Template that each Setup*ResourceBundles method clones to get its own manager.
	/// </summary>
	public ResourceBundleManager _prefabResourceBundle;
	private ResourceBundleManager _animalsResource;
	private ResourceBundleManager _coloringBookResource;
	private ResourceBundleManager _puzzlesResource;

	/// <summary>
	/// The main, wagon and playground downloaders are taken from _downloaders; the content
	/// downloader is created separately and is not in that dictionary.
	/// </summary>
	private BundleDownloader _mainBundleDownloader;
	private BundleDownloader _videoWagonDownloader;
	private BundleDownloader _playgroundDownloader;
	private BundleDownloader _contentDownloader;

	/// <summary>
	/// Raised by the relay methods at the end of the class. Internet errors come from the
	/// properties retry loop and from the main, content and localized audio downloaders, while
	/// progress, corrupted-file and JSON events come only from the main bundle downloader.
	/// </summary>
	public Action NotifyInternetError;
	public Action NotifyCorruptedFileError;
	public Action<float, int, int> NotifyProgress;
	public Action NotifyMainJsonDownloaded;

	private static BundlesManager _instance;
	private DataUseHelper _dataUseManager = new DataUseHelper();

	/// <summary>
	/// Static, so the flag outlives any one instance; it is set by the main downloader's success or
	/// by disabled mode, and nothing here resets it to false.
	/// </summary>
	private static bool _mainBundleReady = false;
  public bool LocalBundles { get { return _localBundles; } }

    private string Host { get { return _useStageHost ? StageHost : ProductionHost; } }

    private string ProductFolder { get { return _useStageHost ? StageFolder : ProductionFolder; } }

    public ResourceBundleManager AnimalsResource { get { return _animalsResource; } }

    public ResourceBundleManager ColoringBookResource { get { return _coloringBookResource; } }

    public ResourceBundleManager PuzzlesResource { get { return _puzzlesResource; } }

    /// <summary>
    /// Keyed by the scene name that SkinManager returns for a category; filled by SetupBundles for
    /// each listed scene with a non-empty BundleName.
    /// </summary>
    private Dictionary<string, BundleDownloader> _downloaders = new Dictionary<string, BundleDownloader>();

    public static bool MainBundleReady
    {
        get
        {
            return _mainBundleReady;
        }
    }

    public static BundlesManager Instance
    {
        get
        {
            // Before Awake has run, the instance is looked up among loaded objects; if none is
            // found, the warning is logged and null is returned.
            if (_instance == null)
            {
                _instance = (BundlesManager)FindObjectOfType(typeof (BundlesManager));
                if (_instance == null)
                {
                    Debug.LogWarning("BundleManager: Something is realy wrong here!");
                }
            }

            return _instance;
        }
    }

    void OnApplicationQuit()
    {
    }

	void Awake()
	{
        _instance = this;
        // Keeps this object alive across scene loads, so downloads and downloader state persist
        // between scenes.
        DontDestroyOnLoad(this);
        _mainUrl = Host + ProductFolder + PlatformFolder;
        // Runs in Awake, before SetupBundles can start any download into the cache.
        VerifyCacheCleanUp();
	}

    /// <summary>
    /// The three resource managers are created by SetupBundles, so this and the other category
    /// queries expect it to have run. Categories without a resource bundle count as ready;
    /// LearnToDraw reports false while no ZipManager exists.
    /// </summary>
    public bool IsResourcesBundleReady(SceneData.SceneCategory category)
    {
        switch (category)
        {
            case SceneData.SceneCategory.AnimalsGame:
                return AnimalsResource.IsReady();
            case SceneData.SceneCategory.ColoringBookGame:
                return ColoringBookResource.IsReady();
            case SceneData.SceneCategory.PuzzlesGame:
                return PuzzlesResource.IsReady();
            case SceneData.SceneCategory.LearnToDrawGame:
                return ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.IsReady();
            default:
                return true;
        }
    }

    /// <summary>
    /// LearnToDraw is not handled here because its resource is a ResourceZipManager;
    /// GetResourceZipManager returns that one.
    /// </summary>
    public ResourceBundleManager GetResourceBundleManager(SceneData.SceneCategory category)
    {
        switch (category)
        {
            case SceneData.SceneCategory.AnimalsGame:
                return AnimalsResource;
            case SceneData.SceneCategory.ColoringBookGame:
                return ColoringBookResource;
            case SceneData.SceneCategory.PuzzlesGame:
                return PuzzlesResource;
            default:
                return null;
        }
    }

    /// <summary>
    /// Categories without a resource bundle do nothing; unlike the queries, the LearnToDraw case
    /// reads ZipManager.Instance without a null check.
    /// </summary>
    public void Load(SceneData.SceneCategory category)
    {
        switch (category)
        {
            case SceneData.SceneCategory.AnimalsGame:
                AnimalsResource.Load();
                break;
            case SceneData.SceneCategory.ColoringBookGame:
                ColoringBookResource.Load();
                break;
            case SceneData.SceneCategory.PuzzlesGame:
                PuzzlesResource.Load();
                break;
            case SceneData.SceneCategory.LearnToDrawGame:
                ZipManager.Instance.LearnToDrawResource.Load();
                break;
        }
    }

    public ResourceZipManager GetResourceZipManager(SceneData.SceneCategory category)
    {
        switch (category)
        {
            case SceneData.SceneCategory.LearnToDrawGame:
                return ZipManager.Instance.LearnToDrawResource;
            default:
                return null;
        }
    }

    /// <summary>
    /// Categories without a resource bundle count as cached, so callers treat them as available.
    /// </summary>
    public bool HasCache(SceneData.SceneCategory category)
	{
		switch(category)
		{
			case SceneData.SceneCategory.AnimalsGame:
                return AnimalsResource.HasCache();
			case SceneData.SceneCategory.ColoringBookGame:
                return ColoringBookResource.HasCache();
			case SceneData.SceneCategory.PuzzlesGame:
                return PuzzlesResource.HasCache();
            case SceneData.SceneCategory.LearnToDrawGame:
                return ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.HasCache();
            default:
				return true;
		}
	}

	public bool HasNewVersion(SceneData.SceneCategory category)
	{
		switch(category)
		{
			case SceneData.SceneCategory.AnimalsGame:
                return AnimalsResource.HasNewVersion();
			case SceneData.SceneCategory.ColoringBookGame:
                return ColoringBookResource.HasNewVersion();
			case SceneData.SceneCategory.PuzzlesGame:
                return PuzzlesResource.HasNewVersion();
            case SceneData.SceneCategory.LearnToDrawGame:
                return ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.HasNewVersion();
            default:
				return false;
		}
	}

	/// <summary>
	/// For categories without a resource bundle, the result falls back to the scene bundle: it is
	/// true until that scene's downloader is ready, and also true when the scene has no downloader
	/// at all.
	/// </summary>
	public bool ExecutingDownload(SceneData.SceneCategory category)
	{
		switch(category)
		{
			case SceneData.SceneCategory.AnimalsGame:
                return AnimalsResource.ExecutingDownloading;
			case SceneData.SceneCategory.ColoringBookGame:
                return ColoringBookResource.ExecutingDownloading;
			case SceneData.SceneCategory.PuzzlesGame:
                return PuzzlesResource.ExecutingDownloading;
            case SceneData.SceneCategory.LearnToDrawGame:
                return ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.ExecutingDownloading;
            default:
				return !IsSceneBundleReady(category);
		}
	}

	private void VerifyCacheCleanUp()
	{
		
		int currentVersionCode = Syvelix.BravaVo.PlatformUtils.GetVersionCode();

        int lastVersionCode = PlayerPrefs.GetInt(LastVersionCodeKey, 0);

        int versionCode = _bundlesList.VersionCode;

        // Example: stored code 3 and list code 4 clear the cache; stored 4 and list 4 keep it. The
        // key is then set to the app's own version code, not the list's, and the next launch
        // compares that value with the list's.
        if ( lastVersionCode < versionCode)
        {
            Debug.Log(string.Format("[Bundles Manager] cleaning cache v{0} -> {1}", lastVersionCode, versionCode));
            Caching.CleanCache();
        }
        else
        {
            Debug.Log(string.Format("[Bundles Manager] no need to clean cache v{0} -> {1}", lastVersionCode, versionCode));
        }


        PlayerPrefs.SetInt(LastVersionCodeKey, currentVersionCode);
        PlayerPrefs.Save();
	}

	/// <summary>
	/// Fills the caller's properties object in place; SetupBundles passes a fresh one and reads its
	/// versions afterwards.
	/// </summary>
	private IEnumerator TryToDownloadBundlesProperties(BundlesProperties properties)
	{
		// Download json properties
		if(!_disableBundles)
		{
			// The properties file sits under the config Version folder rather than a per-bundle
			// version, and a local copy is kept under persistentDataPath in the BundlesProperties
			// folder.
			string bundlesPropertiesUrl = _mainUrl + BundlesManagerConfig.Version + "/" + Product + BundlesPropertiesFileName;
			string localBundlesPropertiesFolder = Application.persistentDataPath + "/" + BundlesPropertiesFolder;
			string localBundlesPropertiesFilePath = localBundlesPropertiesFolder + "/" + Product + BundlesPropertiesFileName;
			
			// The local file path handed to DownloadManager lies inside this folder.
			if (!Directory.Exists(localBundlesPropertiesFolder))
			{
				Directory.CreateDirectory(localBundlesPropertiesFolder);
			}
			
			int attempts = 1;
			// No attempt limit: the loop ends only when the properties become valid, and each
			// failed try raises the internet error again.
			while(!properties.IsValid())
			{
				yield return StartCoroutine(DownloadManager.Instance.DownloadBundleProperties(localBundlesPropertiesFilePath, bundlesPropertiesUrl, properties));
				
				if(!properties.IsValid())
				{
					InternetError();
				}
				
				// The delay is 2 seconds times the attempt count, capped at 5: attempts 1, 2, 3
				// wait 2, 4, 6 s, and attempt 5 onward waits 10 s. The wait also runs once after a
				// valid download, before the loop condition is checked again.
				yield return new WaitForSeconds(2 * (attempts > 5 ? 5: attempts));
				attempts++;
			}
		}
		else
		{
			// Only the three resource bundle versions are filled; every other entry keeps the
			// value the new BundlesProperties starts with.
			properties.animalsgameresources.version = BundlesManagerConfig.Version;
			properties.coloringbookgameresources.version = BundlesManagerConfig.Version;
			properties.puzzlesgameresources.version = BundlesManagerConfig.Version;
		}
	}

    /// <summary>
    /// Must be started as a coroutine on this component; the downloaders, resource managers and
    /// event wiring used by every other method come from here.
    /// </summary>
    public IEnumerator SetupBundles()
    {
        BundlesProperties properties = new BundlesProperties();

        yield return StartCoroutine(TryToDownloadBundlesProperties(properties));

        // Resource managers are created in both enabled and disabled modes, so the category
        // queries work either way.
        SetupAnimalsResourceBundles(_mainUrl, properties.animalsgameresources.version);
        SetupColoringBookResourceBundles(_mainUrl, properties.coloringbookgameresources.version);
        SetupPuzzlesResourceBundles(_mainUrl, properties.puzzlesgameresources.version);

        // DownloadMainBundle does nothing in disabled mode, so readiness is set here instead.
        if (_disableBundles)
		{
			_mainBundleReady = true;
		}

        string compressionSuffix = PortabilityConstraints.GetTextureCompressionSuffix();
        string resolutionSuffix = PortabilityConstraints.GetBundleResolutionSuffix();
        // Scene and content bundle names end with the device's compression suffix, then its
        // resolution suffix, then BundleExtension.
        string finalSuffix = compressionSuffix + resolutionSuffix + BundleExtension;

        // The collection initializer adds each key with Add, so two categories that map to the
        // same scene name throw an ArgumentException here.
        Dictionary<string, string> bundlesVersions = new Dictionary<string, string>()
        {
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.World),             properties.world.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.VideoWagon),        properties.wagon.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.Playground),        properties.playground.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.Content),           properties.content.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.MemoryGame),        properties.memorygame.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.AnimalsGame),       properties.animalsgame.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.ConnectDotsGame),   properties.connectdotsgame.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.MagicPianoGame),    properties.magicpianogame.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.ColoringBookGame),  properties.coloringbookgame.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.PuzzlesGame),       properties.puzzlesgame.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.ShadowsGame),       properties.shadowsgame.version },
            { SkinManager.Instance.GetSceneName(SceneData.SceneCategory.LearnToDrawGame),    properties.learntodrawgame.version },
        };

        // A scene gets a downloader only if its name matches a key and its BundleName is
        // non-empty; its URL is _mainUrl, the scene's version, a slash, then Product, BundleName
        // and finalSuffix. A later scene with the same name replaces the earlier downloader.
        foreach (var key in bundlesVersions.Keys)
        {
            foreach (var scene in SceneManager.Instance.ScenesList.SceneData)
            {
                if (string.Equals(scene.Name, key) && !string.IsNullOrEmpty(scene.BundleName))
                {
                    string sceneName = scene.Name;
                    string version = bundlesVersions[sceneName];
                    string url = _mainUrl + version + "/" + Product + scene.BundleName + finalSuffix;
                    bool showDataUseDialog = (SceneData.SceneCategory.World == scene.Category); // Show DataUse dialog for main bundle only
                    _downloaders[sceneName] = new BundleDownloader(this, url, version, true, true, showDataUseDialog);
                }
            }
        }

        string locationGroup = LocationProvider.Instance.CurrentContentLocation.LocationGroup;
        // The content bundle file is chosen by the current location group and stored under
        // BannersFolder in the content version folder.
        string contentBundleFileName = Product + ContentTextureManager.GetContentSceneName(locationGroup) + MainBundleName + finalSuffix;
        string contentBundleUrl = _mainUrl + properties.content.version + "/" + BannersFolder + contentBundleFileName;

        // The dictionary indexer throws KeyNotFoundException if the World, VideoWagon or
        // Playground scene got no downloader above.
        _mainBundleDownloader = _downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.World)];
        _videoWagonDownloader = _downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.VideoWagon)];
        _playgroundDownloader = _downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.Playground)];
        _contentDownloader = new BundleDownloader(this, contentBundleUrl, properties.content.version, true, true, false);

        if (_mainBundleDownloader != null)
        {
            // These subscriptions are matched by the removals in OnDestroy.
            _mainBundleDownloader.NotifySuccess += SetMainBundleReady;
            _mainBundleDownloader.NotifyInternetError += InternetError;
            _mainBundleDownloader.NotifyCorruptedFileError += CorruptedFileError;
            _mainBundleDownloader.NotifyJsonDownloaded += MainJsonDownloaded;
            _mainBundleDownloader.NotifyProgress += SetProgress;

            _contentDownloader.NotifyInternetError += InternetError;
        }

        yield return StartCoroutine(DownloadLocalizedAudioBundle(LocationProvider.Instance.GetAudioLanguage(), properties.localizedaudio.version));
        yield return StartCoroutine(DownloadContentBundle());
        yield return StartCoroutine(DownloadMainBundle()); // We begin the Main Bundle download just after all the above bundles, since the data control will apply to all of them.
	}
	
	void OnDestroy()
	{
		if (_mainBundleDownloader != null)
		{
			// Removes the same handlers SetupBundles added, so the downloaders keep no references
			// to this destroyed component.
			_mainBundleDownloader.NotifySuccess -= SetMainBundleReady;
			_mainBundleDownloader.NotifyInternetError -= InternetError;
			_mainBundleDownloader.NotifyCorruptedFileError -= CorruptedFileError;
			_mainBundleDownloader.NotifyJsonDownloaded -= MainJsonDownloaded;
			_mainBundleDownloader.NotifyProgress -= SetProgress;
			_contentDownloader.NotifyInternetError -= InternetError;
		}

		// Stops the downloads and retry loops started through this component's StartCoroutine.
		StopAllCoroutines();
	}

	void SetMainBundleReady()
	{
		_mainBundleReady = true;
	}

	void SetupAnimalsResourceBundles(string mainUrl, string version)
	{
		// Animals always use this compression suffix, so only the resolution suffix varies, giving
		// Product, the animals segment, this suffix, the resolution suffix and BundleExtension.
		string compressionSuffix = "_etc"; // The same for all resolutions
		string resolutionSuffix = PortabilityConstraints.GetBundleResolutionSuffix();
		string animalsBundleFileName = Product + AnimalsResourceBundleName + compressionSuffix + resolutionSuffix + BundleExtension;

		string animalsBundleUrl = mainUrl + version + "/" + animalsBundleFileName;

		// Each setup call clones the prefab, so every resource bundle gets its own manager object,
		// configured with its URL, a bundle label and its version.
		_animalsResource = ((GameObject)Instantiate(_prefabResourceBundle.gameObject)).GetComponent<ResourceBundleManager>();
        _animalsResource.SetupBundle(animalsBundleUrl, "AnimalsBundle", version);
	}

	void SetupColoringBookResourceBundles(string mainUrl, string version)
	{
		// Coloring book likewise uses a fixed compression suffix for every device.
		string compressionSuffix = "_a8"; // The same for all resolutions
		string resolutionSuffix = PortabilityConstraints.GetBundleResolutionSuffix();
		string coloringBookBundleFileName = Product + ColoringBookResourceBundleName + compressionSuffix + resolutionSuffix + BundleExtension;

		string coloringBookBundleUrl = mainUrl + version + "/" + coloringBookBundleFileName;

        Debug.Log("setting up coloring book resources " + coloringBookBundleUrl);

		_coloringBookResource = ((GameObject)Instantiate(_prefabResourceBundle.gameObject)).GetComponent<ResourceBundleManager>();
        _coloringBookResource.SetupBundle(coloringBookBundleUrl, "ColoringBookBundle", version);
	}

	void SetupPuzzlesResourceBundles(string mainUrl, string version)
	{
		// Puzzles take the device's compression suffix, as the scene bundles do.
		string compressionSuffix = PortabilityConstraints.GetTextureCompressionSuffix();
		string resolutionSuffix = PortabilityConstraints.GetBundleResolutionSuffix();
		string puzzlesBundleFileName = Product + PuzzlesResourceBundleName + compressionSuffix + resolutionSuffix + BundleExtension;

		string puzzlesBundleUrl = mainUrl + version + "/" + puzzlesBundleFileName;

        Debug.Log("setting up puzzles resources " + puzzlesBundleUrl);

		_puzzlesResource = ((GameObject)Instantiate(_prefabResourceBundle.gameObject)).GetComponent<ResourceBundleManager>();
        _puzzlesResource.SetupBundle(puzzlesBundleUrl, "PuzzlesBundle", version);
	}

    /// <summary>
    /// The null checks let this run safely before SetupBundles has created the managers.
    /// </summary>
    public void UnloadResourceBundles()
    {
        if (_animalsResource != null)
        {
            _animalsResource.Unload();
        }

        if (_coloringBookResource != null)
        {
            _coloringBookResource.Unload();
        }

        if (_puzzlesResource != null)
        {
            _puzzlesResource.Unload();
        }
    }

	/// <summary>
	/// Returns false until SetupBundles has created the main bundle downloader.
	/// </summary>
	public bool HasNewVersion()
	{
		if(_mainBundleDownloader != null)
		{
			return _mainBundleDownloader.HasNewVersion();
		}
		return false;
	}

	/// <summary>
	/// Starts the download without waiting, for callers that are not coroutines.
	/// </summary>
	public void StartDownloadMainBundle()
	{
		StartCoroutine(DownloadMainBundle());
	}

	/// <summary>
	/// Needs SetupBundles to have created the main downloader when bundles are enabled; completion
	/// is reported through the handlers wired there.
	/// </summary>
	public IEnumerator DownloadMainBundle()
    {
        if (!_disableBundles)
		{
			yield return StartCoroutine(_mainBundleDownloader.Download());
		}
    }

    public bool IsVideoWagonBundleReady()
    {
        if (_disableBundles)
            return true;

        return _videoWagonDownloader.IsReady();
    }

    public bool IsPlaygroundBundleReady()
    {
        if (_disableBundles)
            return true;

        return _playgroundDownloader.IsReady();
    }

    /// <summary>
    /// In enabled mode, a scene without a downloader reports false.
    /// </summary>
    public bool IsSceneBundleReady(SceneData.SceneCategory scene)
    {
        if (_disableBundles)
            return true;

        string sceneName = SkinManager.Instance.GetSceneName(scene);

        if (_downloaders.ContainsKey(sceneName))
        {
            return _downloaders[sceneName].IsReady();
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Assignment replaces every handler already on that downloader's NotifySuccess; for the World
    /// scene that also drops SetMainBundleReady.
    /// </summary>
    public void RegisterMinigameSuccessCallback(SceneData.SceneCategory scene, Action successCallback)
    {
        string sceneName = SkinManager.Instance.GetSceneName(scene);
        if (_downloaders.ContainsKey(sceneName))
        {
            _downloaders[sceneName].NotifySuccess = successCallback;
        }
    }

    /// <summary>
    /// Takes a scene name, which must equal the SkinManager name used as the key when registering.
    /// </summary>
    public void UnregisterMinigameSuccessCallback(string sceneName)
    {
        if (_downloaders.ContainsKey(sceneName))
        {
            _downloaders[sceneName].NotifySuccess = null;
        }
    }

    public bool IsContentBundleReady()
    {
        if (_disableBundles)
            return true;

        return _contentDownloader.IsReady();
    }

    /// <summary>
    /// Each bundle starts only after the previous one finishes, in the listed order; each lookup
    /// throws KeyNotFoundException if that scene has no downloader.
    /// </summary>
    public IEnumerator StartDownloadBundles()
	{
		if(!_disableBundles)
		{
			yield return StartCoroutine(_videoWagonDownloader.Download());

			yield return StartCoroutine(_playgroundDownloader.Download());

			yield return StartCoroutine(_downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.MemoryGame)].Download());

			yield return StartCoroutine(_downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.AnimalsGame)].Download());

            yield return StartCoroutine(_downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.ConnectDotsGame)].Download());

            yield return StartCoroutine(_downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.MagicPianoGame)].Download());

            yield return StartCoroutine(_downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.ShadowsGame)].Download());

            yield return StartCoroutine(_downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.ColoringBookGame)].Download());

            yield return StartCoroutine(_downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.PuzzlesGame)].Download());

            yield return StartCoroutine(_downloaders[SkinManager.Instance.GetSceneName(SceneData.SceneCategory.LearnToDrawGame)].Download());
		}
	}

	public IEnumerator DownloadContentBundle()
	{
		if(!_disableBundles)
		{
			yield return StartCoroutine(_contentDownloader.Download());
		}

		// The content scene is loaded additively after the download attempt, whether or not it
		// succeeded, and also in disabled mode; the async load is not awaited.
		Application.LoadLevelAdditiveAsync(ContentTextureManager.GetContentSceneName(LocationProvider.Instance.CurrentContentLocation.LocationGroup));
	}

	public IEnumerator DownloadLocalizedAudioBundle(string language, string version)
	{
		if(!_disableBundles)
		{
			// For example, language "en" gives the version folder, then "audio/", then Product
			// followed by "LocalizedAudio_en.unity3d".
			_localizedAudioBundleUrl = _mainUrl + version + "/audio/" + Product + LocalizedAudioBundleName + "_" + language + BundleExtension;
			
			// This downloader is local, so it is not in _downloaders and receives only the
			// internet error handler.
			BundleDownloader localizedAudioDownloader = new BundleDownloader(this, _localizedAudioBundleUrl, version, false, true, false);
			localizedAudioDownloader.NotifyInternetError += InternetError;
			
			yield return StartCoroutine(localizedAudioDownloader.Download());
			
			// The audio scene loads only when the downloader reports a LastVersion above zero; in
			// disabled mode it loads right away.
			if(localizedAudioDownloader.LastVersion > 0)
			{
				Application.LoadLevelAdditiveAsync(LocalizedAudioBundleName);
			}
		}
		else
		{
			Application.LoadLevelAdditiveAsync(LocalizedAudioBundleName);
		}
	}

	void InternetError()
	{
		// Private relays that forward downloader events to the public actions set by other code.
		NotifyInternetError.Fire();
	}

	void CorruptedFileError()
	{
		NotifyCorruptedFileError.Fire();
	}

	void SetProgress(float progress, int bytesRead, int totalBytes)
	{
		// Progress is forwarded only while a listener is attached.
		if (NotifyProgress != null)
			NotifyProgress(progress, bytesRead, totalBytes);
	}

	void MainJsonDownloaded()
	{
		NotifyMainJsonDownloaded.Fire();
	}
}
