/*
 * Drives the app's startup loading screen. One coroutine runs the steps in a fixed order:
 * geo-location, location code, the world-rise animation, character JSON, characters, bundles and
 * zip. It then marks videos ready and loads the World scene. Analytics timed events frame each
 * step, and a random localized message is shown between steps. Bundle events subscribed in Awake,
 * and removed in OnDestroy, route internet and corrupted-file errors to the error label and
 * download progress to the loading controller.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;
using System.Threading;

public class LoaderManager : MonoBehaviour 
{
	public UILabel _errorLabel;
	public LoadingController _loadingController;
	public GameObject _syvelixLogo;
	public GameObject _spinner;
	public GameObject _progressBar;
	public Camera _camera;
	
	/// <summary>
	/// Static, so other code can set it before this scene loads. Awake applies it to the camera
	/// background.
	/// </summary>
	public static Color _background = Color.white;
	
	private LocationProvider _locationProvider;
	
	private int _initialIndex;
	/// <summary>
	/// Message numbers appended to the "LoadingMessage" key. SetLoadingRandomMessage shuffles them
	/// in place.
	/// </summary>
	private int[] _loadingMessagesIndex= new int[] {1, 2, 3, 4, 5, 6, 7};
	
	private void Awake()
	{
		_camera.backgroundColor = _background;
		// Cached here for ShowError's string lookups.
		_locationProvider = LocationProvider.Instance;
		
		//BundlesManager events
		if (BundlesManager.Instance != null)
		{
			BundlesManager.Instance.NotifyInternetError += ShowInternetNotFoundError;
			BundlesManager.Instance.NotifyCorruptedFileError += ShowCorruptedFileError;
			BundlesManager.Instance.NotifyProgress += MainBundleProgressHandler;
			BundlesManager.Instance.NotifyMainJsonDownloaded += MainJsonDownloadedHandler;
		}
		_syvelixLogo.SetActive(false);
	}
	
	private void Start() 
	{
		AudioManager.Instance.Play("Vignette");
		PortabilityConstraints.SendDeviceInformation();
		
		Debug.Log("[LoaderManager] Loading initial data.");
		StartCoroutine(Load());
	}
	
	void OnDestroy()
	{
		StopAllCoroutines();
		
		//BundlesManager events
		if (BundlesManager.Instance != null)
		{
			BundlesManager.Instance.NotifyInternetError -= ShowInternetNotFoundError;
			BundlesManager.Instance.NotifyCorruptedFileError -= ShowCorruptedFileError;
			BundlesManager.Instance.NotifyProgress -= MainBundleProgressHandler;
			BundlesManager.Instance.NotifyMainJsonDownloaded -= MainJsonDownloadedHandler;
		}
	}
	
	private void MainJsonDownloadedHandler()
	{
		// The spinner is hidden only when the bundle manager reports a newer version.
		if (BundlesManager.Instance.HasNewVersion())
		{
			_spinner.active = false;
		}
	}
	
	private void MainBundleProgressHandler(float percent, int bytesRead, int totalBytes)
	{
		if (_progressBar != null)
		{
			_loadingController.SetProgress(percent);
			
			// The progress bar is revealed only once the total size is known and positive. The
			// percentage label updates regardless.
			if (totalBytes > 0)
			{
				_progressBar.SetActiveRecursively(true);
			}
		}
	}
	
	private void SetLoadingRandomMessage()
	{
		try
		{
			// Partial shuffle. With _initialIndex 0, Random.Range(0, 7) picks a slot from 0 to 6,
			// for example 4, which holds 5. Slots 0 and 4 swap, giving {5,2,3,4,1,6,7},
			// "LoadingMessage5" is shown, and the next pick comes only from slots 1 to 6. No
			// message repeats until the index wraps after seven calls.
			int chosenIndex = Random.Range(_initialIndex, _loadingMessagesIndex.Length);
			int chosenMessage = _loadingMessagesIndex[chosenIndex];
			int initialMessage = _loadingMessagesIndex[_initialIndex];

			_loadingMessagesIndex[_initialIndex] = chosenMessage;
			_loadingMessagesIndex[chosenIndex] = initialMessage;
			
			_initialIndex = (_initialIndex + 1) % _loadingMessagesIndex.Length;
			
			_loadingController.SetMesage(LocationProvider.Instance.GetString("LoadingMessage" + chosenMessage));
		}
		catch (System.Exception)
		{
		}
	}

	private IEnumerator Load()
	{
		BadgeManager.ReadBadgeInfo();
		AnalyticsManager.Instance.LogFlurryTimedEvent("Loader - Step 1 (GeoIp)", AnalyticsManager.PRODUCT_BRAVAVO);
		
		// The two callbacks show the no-internet and server errors. The loop then sleeps 500 ms at
		// a time until the location is resolved.
		yield return StartCoroutine(LoadDataManager.Instance.LoadGeoIpModule(() => ShowInternetNotFoundError(), () => ShowServerError()));
		while (!LocationProvider.Instance.ContentLocationResolved)
		{
			Debug.Log("[ContentLocationResolved] no");
			Thread.Sleep(500);
		}
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Loader - Step 1 (GeoIp)", AnalyticsManager.PRODUCT_BRAVAVO);
		
		AnalyticsManager.Instance.LogFlurryTimedEvent("Loader - Step 2 (MainJson)", AnalyticsManager.PRODUCT_BRAVAVO);
		// Clears any error shown during the geo step before continuing.
		HideError();
		
		CarrierIAB.SetLocationCode();
		
		yield return StartCoroutine(_loadingController.RiseLittleWorld());
		SetLoadingRandomMessage();
		
		// No server-error callback is passed here, so only the no-internet message can appear
		// during this step.
		yield return StartCoroutine(LoadDataManager.Instance.LoadCharacterJson(() => ShowInternetNotFoundError(), null));
		SetLoadingRandomMessage();
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Loader - Step 2 (MainJson)", AnalyticsManager.PRODUCT_BRAVAVO);
		AnalyticsManager.Instance.LogFlurryTimedEvent("Loader - Step 3 (CharacterJson)", AnalyticsManager.PRODUCT_BRAVAVO);
		
		yield return StartCoroutine(LoadDataManager.Instance.LoadCharacters());
		SetLoadingRandomMessage();
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Loader - Step 3 (CharacterJson)", AnalyticsManager.PRODUCT_BRAVAVO);
		AnalyticsManager.Instance.LogFlurryTimedEvent("Loader - Step 4 (AudioLanguage)", AnalyticsManager.PRODUCT_BRAVAVO);
		HideError();
		
		yield return StartCoroutine(BundlesManager.Instance.SetupBundles());
		
		yield return StartCoroutine(ZipManager.Instance.SetupZip());
		
		VideoManager.Instance.VideoManagerReady = true;
		// This color is the same blue that LoadingController fades the background to.
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true, new Color(0.35f, 0.86f, 0.9f, 1f), true);
	}
	
	private void ShowInternetNotFoundError()
	{
		AnalyticsManager.Instance.LogEvent("No internet message showed", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
		ShowError("InternetNotFoundKey");
	}
	
	private void ShowServerError()
	{
		ShowError("ServerErrorKey");
	}
	
	private void ShowCorruptedFileError()
	{
		ShowError ("CorruptedFileErrorKey");
	}
	
	private void ShowError(string errorKey)
	{
		// The label is activated before its text is set from the localization key.
		_errorLabel.gameObject.SetActiveRecursively(true);
		_errorLabel.text = _locationProvider.GetString(errorKey);
	}
	
	private void HideError()
	{
		_errorLabel.gameObject.SetActiveRecursively(false);
		_errorLabel.text = string.Empty;
	}
	
	private void QuitApplication()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			Application.Quit();
		}
	}
}
