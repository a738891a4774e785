/*
 * Drives one minigame button through download and launch, animating NGUI alphas with a state
 * machine. A click either launches the scene through TouchNotification, or attaches callbacks to
 * the scene's download manager and starts a download, entering ShowingLoading. Update fades the
 * download panel in and runs the slider step once the JSON callback sets _showSlider. It then
 * moves to Loading, spinning the spinner throughout. Finish, extraction error and bundle success
 * callbacks choose _finalTextureAlpha and request HidingLoading, which fades the panel out and
 * returns to None. AnimalsGame, ColoringBookGame, PuzzlesGame and LearnToDrawGame have their own
 * resource managers; the rest use only the scene bundle.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class PlaygroundGameButton : MonoBehaviour
{
	public enum AnimatorState
	{
		ShowingLoading,
		Loading,
		HidingLoading,
		None
	}

	public SceneData.SceneCategory _scene;

	public UISprite[] _texturePanel;
	/// <summary>
	/// Texture alpha captured when the slider step starts, so the dimming lerps from wherever it
	/// was.
	/// </summary>
	private float _initialTextureAlpha;
	/// <summary>
	/// Alpha the texture panel snaps to when hiding starts: 1 after a successful finish, 0.5 after
	/// a failure or extraction error, and 0.5 for the four resource-backed scenes on bundle
	/// success.
	/// </summary>
	private float _finalTextureAlpha;


	public UITexture[] _arrowPanel;
	/// <summary>
	/// Arrow alpha captured on the first frame of the panel fade-in.
	/// </summary>
	private float _initialArrowPanelAlpha;


	public UISprite[] _downloadPanel;
	public UITexture[] _downloadSpinner;
	public GameObject _spinner;
	public UISlider _progressSlider;
	/// <summary>
	/// Set when the JSON arrives for a cached resource with no newer version; HidingLoading then
	/// launches the scene without a second click.
	/// </summary>
	private bool _quickOpen;
	/// <summary>
	/// Gates ShowSlider. ChangeState clears it, so it is set after any state change that should
	/// show the slider.
	/// </summary>
	private bool _showSlider;


	/// <summary>
	/// Separate timers: this one for hiding, _currentSpinnerTime for the panel fade-in,
	/// _currentSliderTime for the slider step; ChangeState zeroes all three.
	/// </summary>
	private float _currentTime;
	private float _currentSpinnerTime;
	private float _currentSliderTime;
	public float _showingTime;
	public AnimationCurve _showingCurve;
	public float _hidingTime;
	public AnimationCurve _hidingCurve;

	public Action<SceneData.SceneCategory> TouchNotification;

	private AnimatorState _state = AnimatorState.None;
	/// <summary>
	/// Loading scales this by 360 * deltaTime: one clockwise turn per second about Z, about 6
	/// degrees a frame at 60 fps.
	/// </summary>
	private Vector3 rotationsPerSecond = new Vector3(0, 0, -1f);

	public SceneData.SceneCategory Scene
	{
		get { return _scene; }
	}


	private void ApplyAlphaOnNodes(UISprite[] nodes, float alpha)
	{
		foreach (UISprite node in nodes)
		{
			node.alpha = alpha;
		}
	}

	private void ApplyAlphaOnNodes(UITexture[] nodes, float alpha)
	{
		foreach (UITexture node in nodes)
		{
			node.alpha = alpha;
		}
	}


	/// <summary>
	/// Starting look: full texture, with the download panel, spinner and arrow hidden.
	/// </summary>
	private void Awake()
	{
		ApplyAlphaOnNodes(_texturePanel, 1f);
		ApplyAlphaOnNodes(_downloadPanel, 0f);
		ApplyAlphaOnNodes(_downloadSpinner, 0f);
		ApplyAlphaOnNodes(_arrowPanel, 0f);
	}

	/// <summary>
	/// Ignored without a TouchNotification listener. Ready content is logged and launched;
	/// otherwise a download starts, unless one is already running, in which case only a voice line
	/// plays.
	/// </summary>
	private void OnClick()
	{
		if (TouchNotification != null)
		{
			if (IsReady())
			{
				string minigame = SkinManager.Instance.GetSceneName(_scene);
				AnalyticsManager.Instance.LogEvent("play_a_game", MixpanelTool.BuildPlayAGameEvent(minigame), AnalyticsManager.TYPE_MIXPANEL, AnalyticsManager.PRODUCT_BRAVAVO, true);
				TouchNotification(_scene);
			}
			else if (!ExecutingDownloading())
			{
				if (AudioManager.Instance != null)
				{
					AudioManager.Instance.Play("Select");
				}
				SetDownloadHandlers();
				StartDownload();
			}
			else
			{
				AudioManager.Instance.PlayIfUnique("LupiSpeak07");
			}
		}
	}

	private void Update()
	{
		// ShowingLoading runs the fade-in, slider step and spinner each frame; HidingLoading runs
		// the fade-out and spinner; Loading runs only the spinner; None does nothing.
		switch (this._state)
		{
			case AnimatorState.ShowingLoading:
				ShowDownladPanel();
				ShowSlider();
				Loading();
				break;
			case AnimatorState.HidingLoading:
				HidingLoading();
				Loading();
				break;
			case AnimatorState.Loading:
				Loading();
				break;
			default:
				break;
		}
	}

	public void Setup()
	{
		// HasCache is true for every scene outside the four resource-backed ones, so only those
		// four can be dimmed here with the download arrow shown.
		if (!IsReady() && !HasCache())
		{
			ApplyAlphaOnNodes(_texturePanel, 0.5f);
			ApplyAlphaOnNodes(_arrowPanel, 1f);
		}

		// Reattaches to a download that is already running; _showSlider is set after ChangeState
		// because ChangeState clears it.
		if (ExecutingDownloading())
		{
			SetDownloadHandlers();
			ChangeState(AnimatorState.ShowingLoading);
			_showSlider = true;
		}
	}

	/// <summary>
	/// Resource manager callback once its JSON is in: enables the slider step, and marks a quick
	/// open when a cache exists with no newer version.
	/// </summary>
	private void DownloadJsonHandler()
	{
		_showSlider = true;
		if (HasCache() && !HasNewVersion())
		{
			_quickOpen = true;
		}
	}

	private void DownloadProgressHandler(float progress, int bytesRead, int totalBytes)
	{
		_progressSlider.sliderValue = progress;
	}

	private void DownloadFinishedHandler(bool finished)
	{
		_finalTextureAlpha = 1f;

		if (!finished)
		{
			if (AudioManager.Instance != null)
			{
				AudioManager.Instance.PlayIfDifferent("LupiSpeak05");
			}
			_finalTextureAlpha = 0.5f;
		}

		ChangeState(AnimatorState.HidingLoading);
	}

	private void ExtractErrorHandler()
	{
		WindowsManager.Instance.ShowInformationPopup(LocationProvider.Instance.GetString("LowMemoryMessageKey"), 10.0f);

		_finalTextureAlpha = 0.5f;

		ChangeState(AnimatorState.HidingLoading);
	}

	private void DonwloadBundleSuccessHandler()
	{
		Debug.Log("DownloadBundleSuccess");
		// Fills the slider, picks the final alpha and reruns Setup to refresh dimming and reattach
		// to any running download. It then requests HidingLoading, which replaces a ShowingLoading
		// that Setup may have just entered.
		DownloadProgressHandler(100f, 0, 0);

		if (_scene == SceneData.SceneCategory.AnimalsGame ||
		    _scene == SceneData.SceneCategory.ColoringBookGame ||
		    _scene == SceneData.SceneCategory.LearnToDrawGame ||
		    _scene == SceneData.SceneCategory.PuzzlesGame)
		{
			_finalTextureAlpha = 0.5f;
		}
		else
		{
			_finalTextureAlpha = 1f;
		}

		Setup();

		ChangeState(AnimatorState.HidingLoading);
	}

	public void ChangeState(AnimatorState state)
	{
		// Requests are ignored while HidingLoading runs; HidingLoading leaves that state itself by
		// setting None once its fade ends. Accepted changes zero all timers and clear _showSlider.
		if (this._state != AnimatorState.HidingLoading)
		{
			this._state = state;
			this._currentTime = 0f;
			this._currentSpinnerTime = 0f;
			this._currentSliderTime = 0f;

			_showSlider = false;
		}
	}

	public void ShowDownladPanel()
	{
		if (this._currentSpinnerTime >= this._showingTime)
		{
			return;
		}

		if (this._currentSpinnerTime == 0)
		{
			this._initialArrowPanelAlpha = this._arrowPanel[0].alpha;
		}

		this._currentSpinnerTime += Time.deltaTime;

		// Example: with _showingTime 0.5, after 0.25 s the curve is sampled at 0.5. Panel and
		// spinner fade in as the arrow fades out from its captured alpha.
		float evaluatedTime = this._showingCurve.Evaluate(this._currentSpinnerTime/this._showingTime);
		ApplyAlphaOnNodes(_downloadPanel, Mathf.Lerp(0f, 1f, evaluatedTime));
		ApplyAlphaOnNodes(_downloadSpinner, Mathf.Lerp(0f, 1f, evaluatedTime));
		ApplyAlphaOnNodes(_arrowPanel, Mathf.Lerp(this._initialArrowPanelAlpha, 0f, evaluatedTime));
	}

	public void ShowSlider()
	{
		if (_showSlider == true)
		{
			if (this._currentSliderTime >= this._showingTime)
			{
				// After _showingTime seconds of the slider step, Loading takes over and clears
				// _showSlider, leaving only the spinner animating.
				ChangeState(AnimatorState.Loading);
			}
			else
			{
				if (this._currentSliderTime == 0)
				{
					this._initialTextureAlpha = this._texturePanel[0].alpha;
				}

				this._currentSliderTime += Time.deltaTime;

				float evaluatedTime = this._showingCurve.Evaluate(this._currentSliderTime/this._showingTime);
				// The texture dims toward 0.5 only when a newer version is being fetched.
				if (HasNewVersion())
				{
					ApplyAlphaOnNodes(_texturePanel, Mathf.Lerp(this._initialTextureAlpha, 0.5f, evaluatedTime));
				}
			}
		}
	}

	public void HidingLoading()
	{
		// After _hidingTime the state goes straight to None, bypassing ChangeState; a pending
		// quick open then launches the scene.
		if (this._currentTime >= this._hidingTime)
		{
			this._state = AnimatorState.None;
			if (_quickOpen)
			{
				_quickOpen = false;
				TouchNotification(_scene);
			}
		}
		else
		{
			if (this._currentTime == 0)
			{
				// The first frame snaps the texture panel to the alpha the handler chose.
				ApplyAlphaOnNodes(_texturePanel, _finalTextureAlpha);
			}

			this._currentTime += Time.deltaTime;

			float evaluatedTime = this._hidingCurve.Evaluate(this._currentTime/this._hidingTime);
			ApplyAlphaOnNodes(_downloadPanel, Mathf.Lerp(1f, 0f, evaluatedTime));
			ApplyAlphaOnNodes(_downloadSpinner, Mathf.Lerp(1f, 0f, evaluatedTime));

			// The arrow fades back in only when nothing is cached.
			if (!HasCache())
			{
				ApplyAlphaOnNodes(_arrowPanel, Mathf.Lerp(0f, 1f, evaluatedTime));
			}
		}
	}

	public void Loading()
	{
		float realTime = Time.deltaTime;
		realTime *= 360;
		Quaternion rotation = Quaternion.Euler(this.rotationsPerSecond * realTime);
		_spinner.transform.rotation *= rotation;
	}

	/// <summary>
	/// For the four resource-backed scenes both flags are overwritten, so the answer is their
	/// resource manager's IsReady alone; for other scenes it is whether the scene bundle is ready.
	/// </summary>
	private bool IsReady()
	{
		bool bundleManagerScene = false;
		bool bundleManagerResources = false;

		bundleManagerScene = BundlesManager.Instance.IsSceneBundleReady(_scene);
		bundleManagerResources = bundleManagerScene;

		if (_scene == SceneData.SceneCategory.AnimalsGame)
		{
			bundleManagerResources = true;
			if (BundlesManager.Instance != null && BundlesManager.Instance.AnimalsResource.IsReady())
			{
				bundleManagerScene = true;
			}
			else
			{
				bundleManagerScene = false;
			}
		}

		if (_scene == SceneData.SceneCategory.ColoringBookGame)
		{
			bundleManagerResources = true;
			if (BundlesManager.Instance != null && BundlesManager.Instance.ColoringBookResource.IsReady())
			{
				bundleManagerScene = true;
			}
			else
			{
				bundleManagerScene = false;
			}
		}

		if (_scene == SceneData.SceneCategory.PuzzlesGame)
		{
			bundleManagerResources = true;
			if (BundlesManager.Instance != null && BundlesManager.Instance.PuzzlesResource.IsReady())
			{
				bundleManagerScene = true;
			}
			else
			{
				bundleManagerScene = false;
			}
		}

		if (_scene == SceneData.SceneCategory.LearnToDrawGame)
		{
			bundleManagerResources = true;
			if (ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.IsReady())
			{
				bundleManagerScene = true;
			}
			else
			{
				bundleManagerScene = false;
			}
		}

		return (bundleManagerScene && bundleManagerResources);
	}

	/// <summary>
	/// Scenes outside the four count as cached.
	/// </summary>
	private bool HasCache()
	{
		if (_scene == SceneData.SceneCategory.AnimalsGame)
		{
			if (BundlesManager.Instance != null && BundlesManager.Instance.AnimalsResource.HasCache())
			{
				return true;
			}
		}
		else if (_scene == SceneData.SceneCategory.ColoringBookGame)
		{
			if (BundlesManager.Instance != null && BundlesManager.Instance.ColoringBookResource.HasCache())
			{
				return true;
			}
		}
		else if (_scene == SceneData.SceneCategory.LearnToDrawGame)
		{
			if (ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.HasCache())
			{
				return true;
			}
		}
		else if (_scene == SceneData.SceneCategory.PuzzlesGame)
		{
			if (BundlesManager.Instance != null && BundlesManager.Instance.PuzzlesResource.HasCache())
			{
				return true;
			}
		}
		else
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// LearnToDrawGame and scenes outside the listed three report false.
	/// </summary>
	private bool HasNewVersion()
	{
		if (_scene == SceneData.SceneCategory.AnimalsGame)
		{
			if (BundlesManager.Instance != null && BundlesManager.Instance.AnimalsResource.HasNewVersion())
			{
				return true;
			}
		}
		else if (_scene == SceneData.SceneCategory.ColoringBookGame)
		{
			if (BundlesManager.Instance != null && BundlesManager.Instance.ColoringBookResource.HasNewVersion())
			{
				return true;
			}
		}
		else if (_scene == SceneData.SceneCategory.PuzzlesGame)
		{
			if (BundlesManager.Instance != null && BundlesManager.Instance.PuzzlesResource.HasNewVersion())
			{
				return true;
			}
		}
		else
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Scenes outside the four return false. For the four, an active resource download returns
	/// true; otherwise the fall-through reports true whenever the scene bundle is not yet ready.
	/// </summary>
	private bool ExecutingDownloading()
	{
		if (_scene == SceneData.SceneCategory.AnimalsGame)
		{
			if (BundlesManager.Instance != null && BundlesManager.Instance.AnimalsResource.ExecutingDownloading)
			{
				return true;
			}
		}
		else if (_scene == SceneData.SceneCategory.ColoringBookGame)
		{
			if (BundlesManager.Instance != null && BundlesManager.Instance.ColoringBookResource.ExecutingDownloading)
			{
				return true;
			}
		}
		else if (_scene == SceneData.SceneCategory.LearnToDrawGame)
		{
			if (ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.ExecutingDownloading)
			{
				return true;
			}
		}
		else if (_scene == SceneData.SceneCategory.PuzzlesGame)
		{
			if (BundlesManager.Instance != null && BundlesManager.Instance.PuzzlesResource.ExecutingDownloading)
			{
				return true;
			}
		}
		else
		{
			return false;
		}

		return !BundlesManager.Instance.IsSceneBundleReady(_scene);
	}

	/// <summary>
	/// Scenes outside the four start no Load here but still enter ShowingLoading.
	/// </summary>
	private void StartDownload()
	{
		_progressSlider.sliderValue = 0f;

		if (_scene == SceneData.SceneCategory.AnimalsGame)
		{
			BundlesManager.Instance.AnimalsResource.Load();
		}
		if (_scene == SceneData.SceneCategory.ColoringBookGame)
		{
			BundlesManager.Instance.ColoringBookResource.Load();
		}
		if (_scene == SceneData.SceneCategory.PuzzlesGame)
		{
			BundlesManager.Instance.PuzzlesResource.Load();
		}
		if (_scene == SceneData.SceneCategory.LearnToDrawGame)
		{
			ZipManager.Instance.LearnToDrawResource.Load();
		}

		ChangeState(AnimatorState.ShowingLoading);
	}

	/// <summary>
	/// Registers the success callback only while the scene bundle is missing. Handlers are assigned
	/// rather than added with +=, and only the LearnToDraw zip resource also reports extraction
	/// errors.
	/// </summary>
	private void SetDownloadHandlers()
	{
		if (!BundlesManager.Instance.IsSceneBundleReady(_scene))
		{
			if (_scene == SceneData.SceneCategory.MemoryGame)
			{
				DownloadProgressHandler(0, 0, 0);
			}

			BundlesManager.Instance.RegisterMinigameSuccessCallback(this._scene, DonwloadBundleSuccessHandler);
		}

		if (_scene == SceneData.SceneCategory.AnimalsGame)
		{
			BundlesManager.Instance.AnimalsResource.NotifyJsonDownloaded = DownloadJsonHandler;
			BundlesManager.Instance.AnimalsResource.NotifyDownloadProgress = DownloadProgressHandler;
			BundlesManager.Instance.AnimalsResource.NotifyDownloadFinished = DownloadFinishedHandler;
		}
		if (_scene == SceneData.SceneCategory.ColoringBookGame)
		{
			BundlesManager.Instance.ColoringBookResource.NotifyJsonDownloaded = DownloadJsonHandler;
			BundlesManager.Instance.ColoringBookResource.NotifyDownloadProgress = DownloadProgressHandler;
			BundlesManager.Instance.ColoringBookResource.NotifyDownloadFinished = DownloadFinishedHandler;
		}
		if (_scene == SceneData.SceneCategory.LearnToDrawGame)
		{
			ZipManager.Instance.LearnToDrawResource.NotifyJsonDownloaded = DownloadJsonHandler;
			ZipManager.Instance.LearnToDrawResource.NotifyDownloadProgress = DownloadProgressHandler;
			ZipManager.Instance.LearnToDrawResource.NotifyDownloadFinished = DownloadFinishedHandler;
			ZipManager.Instance.LearnToDrawResource.NotifyExtractError = ExtractErrorHandler;
		}
		if (_scene == SceneData.SceneCategory.PuzzlesGame)
		{
			BundlesManager.Instance.PuzzlesResource.NotifyJsonDownloaded = DownloadJsonHandler;
			BundlesManager.Instance.PuzzlesResource.NotifyDownloadProgress = DownloadProgressHandler;
			BundlesManager.Instance.PuzzlesResource.NotifyDownloadFinished = DownloadFinishedHandler;
		}
	}
}
