/*
 * Shows a minigame button's download state through a Spine skeleton's alpha and a slider, spinner
 * and download icon, all queried from BundlesManager by scene. OnEnable caches the skeleton and
 * runs Setup, which attaches download callbacks and then derives the state in CheckState. Progress
 * callbacks fill the slider, while finish, extraction error and bundle success callbacks derive
 * the state again. A click launches ready content or starts a download; Update spins the spinner
 * only in Loading.
 */
using System;
using UnityEngine;

public class SkinnablePlaygroundGameButton : MonoBehaviour
{
	private enum PlaygroundButtonState
	{
		Unavailable,
		Loading,
		Available,
		Downloading
	}

	/// <summary>
	/// Starts at Unavailable, the enum default, until the first ChangeState; Update reads it to
	/// decide whether to spin.
	/// </summary>
	private PlaygroundButtonState _currentState;

	public SceneData.SceneCategory _minigameScene;
	private SkeletonAnimation _skeleton;
	/// <summary>
	/// With Loading's 360 * deltaTime scale this is one clockwise turn per second about Z, 6
	/// degrees a frame at 60 fps.
	/// </summary>
	private Vector3 rotationsPerSecond = new Vector3(0, 0, -1f);

	public UISprite _progressSlider;
	public GameObject _spinner;
	public GameObject _downloadIcon;

	public Action<SceneData.SceneCategory> TouchNotification;

	public SceneData.SceneCategory MinigameScene
	{
		get { return _minigameScene; }
	}

	public void OnEnable()
	{
		_skeleton = GetComponent<SkeletonAnimation> ();

		Setup();
	}

	private void Setup()
	{
		SetDownloadHandlers ();

		CheckState ();
	}

	public void Loading()
	{
		float realTime = Time.deltaTime ;
		realTime *= 360;
		Quaternion rotation = Quaternion.Euler(this.rotationsPerSecond * realTime);
		_spinner.transform.rotation *= rotation;
	}

	/// <summary>
	/// Checks run in order and the first match wins. A missing scene bundle gives Loading. A
	/// present scene bundle with missing resources and no active download either starts a download,
	/// when the cache is current, or gives Unavailable. An active download gives Downloading; not
	/// ready and uncached gives Unavailable; anything else is Available.
	/// </summary>
	private void CheckState()
	{
		if (!IsGameDownloaded())
		{
			ChangeState(PlaygroundButtonState.Loading);
		}
		else if (IsGameDownloaded() && !IsResourcesDownloaded() && !ExecutingDownload())
		{
			// Verifica se tem cache e chama para iniciar o download s habilitar a slider
			if (HasCache() && !HasNewVersion())
			{
				StartDownload();
			}
			// Verifica se nao tem cache seta indisponivel
			else
			{
				ChangeState(PlaygroundButtonState.Unavailable);
			}
		}
		else if (ExecutingDownload())
		{
			ChangeState(PlaygroundButtonState.Downloading);
		}
		else if (!IsReady() && !HasCache())
		{
			ChangeState(PlaygroundButtonState.Unavailable);
		}
		else
		{
			ChangeState(PlaygroundButtonState.Available);
		}
	}

	private void ChangeState(PlaygroundButtonState state)
	{
		switch (_currentState)
		{
			case PlaygroundButtonState.Available:
				break;
			case PlaygroundButtonState.Loading:
				break;
			case PlaygroundButtonState.Unavailable:
				break;
			case PlaygroundButtonState.Downloading:
				break;
			default: break;
		}

		// Only the alpha of the colour built from this reaches the skeleton, through
		// SetSplineRendererColor.
		Color color = gameObject.renderer.material.color;

		// Each state fixes which indicator shows: Available shows none at full alpha, Loading the
		// spinner, Downloading the slider, Unavailable the download icon. The last three dim the
		// skeleton to 0.5 and reset the fill.
		switch (state)
		{
			case PlaygroundButtonState.Available:
				if (renderer != null)
				{
					SetSplineRendererColor(new Color(color.r, color.b, color.b, 1f));
					_progressSlider.fillAmount = 0f;
					_progressSlider.gameObject.SetActiveRecursively(false);
					_spinner.SetActive(false);
					_downloadIcon.SetActive(false);
				}
				break;
			case PlaygroundButtonState.Loading:
				SetSplineRendererColor(new Color(color.r, color.b, color.b, 0.5f));
				_progressSlider.gameObject.SetActiveRecursively(false);
				_progressSlider.fillAmount = 0f;
				_spinner.SetActive(true);
				_downloadIcon.SetActive(false);
				break;
			case PlaygroundButtonState.Downloading:
				SetSplineRendererColor(new Color(color.r, color.b, color.b, 0.5f));
				_progressSlider.gameObject.SetActiveRecursively(true);
				_progressSlider.fillAmount = 0f;
				_spinner.SetActive(false);
				_downloadIcon.SetActive(false);
				break;
			case PlaygroundButtonState.Unavailable:
				SetSplineRendererColor(new Color(color.r, color.b, color.b, 0.5f));
				_progressSlider.gameObject.SetActiveRecursively(false);
				_progressSlider.fillAmount = 0f;
				_spinner.SetActive(false);
				_downloadIcon.SetActive(true);
				break;
			default: break;
		}

		_currentState = state;
	}

	private void SetSplineRendererColor(Color color)
	{
		_skeleton.skeleton.A = color.a;
	}

	private bool IsGameDownloaded()
	{
		return BundlesManager.Instance.IsSceneBundleReady(_minigameScene);
	}

	private bool IsResourcesDownloaded()
	{
		return BundlesManager.Instance.IsResourcesBundleReady(_minigameScene);
	}

	private bool IsReady()
	{
		bool bundleManagerScene = BundlesManager.Instance.IsSceneBundleReady(_minigameScene);
		bool bundleManagerResources = BundlesManager.Instance.IsResourcesBundleReady(_minigameScene);

		return (bundleManagerScene && bundleManagerResources);
	}

	private bool HasCache()
	{
		return BundlesManager.Instance.HasCache(_minigameScene);
	}

	private bool HasNewVersion()
	{
		return BundlesManager.Instance.HasNewVersion(_minigameScene);
	}

	private bool ExecutingDownload()
	{
		return BundlesManager.Instance.ExecutingDownload(_minigameScene);
	}


	/// <summary>
	/// Without a TouchNotification listener clicks do nothing. Ready content is logged and
	/// launched; otherwise a download starts, unless one is already running, in which case only a
	/// voice line plays.
	/// </summary>
	public void OnClick()
	{
		if (TouchNotification != null)
		{
			if (IsReady())
			{
				string minigame = SkinManager.Instance.GetSceneName(_minigameScene);

				AnalyticsManager.Instance.LogEvent("play_a_game", MixpanelTool.BuildPlayAGameEvent(minigame), AnalyticsManager.TYPE_MIXPANEL, AnalyticsManager.PRODUCT_BRAVAVO, true);

				TouchNotification(_minigameScene);
			}
			else if (!ExecutingDownload())
			{
				if (AudioManager.Instance != null)
				{
					AudioManager.Instance.Play("Select");
				}

				StartDownload();
			}
			else
			{
				AudioManager.Instance.PlayIfUnique("LupiSpeak07");
			}
		}
	}

	/// <summary>
	/// Shows an empty slider before loading, so progress callbacks have a visible target, then
	/// marks the button Downloading.
	/// </summary>
	private void StartDownload()
	{
		_progressSlider.gameObject.SetActive(true);
		_progressSlider.fillAmount = 0f;

		BundlesManager.Instance.Load(_minigameScene);

		ChangeState(PlaygroundButtonState.Downloading);
	}

	/// <summary>
	/// The success callback is registered only while the scene bundle is missing. A resource bundle
	/// manager takes priority; the zip manager is looked up only when there is none, and only it
	/// gets the extraction error handler.
	/// </summary>
	private void SetDownloadHandlers()
	{
		if (!BundlesManager.Instance.IsSceneBundleReady(_minigameScene))
		{
			if (_minigameScene == SceneData.SceneCategory.MemoryGame)
			{
				_progressSlider.fillAmount = 0f;
			}

			BundlesManager.Instance.RegisterMinigameSuccessCallback(this._minigameScene, DonwloadBundleSuccessHandler);
		}

		ResourceBundleManager resource = null;
		ResourceZipManager resourceZip = null;

		resource = BundlesManager.Instance.GetResourceBundleManager(_minigameScene);
		if (resource == null)
			resourceZip = BundlesManager.Instance.GetResourceZipManager(_minigameScene);

		if (resource != null)
		{
			resource.NotifyJsonDownloaded = DownloadJsonHandler;
			resource.NotifyDownloadProgress = DownloadProgressHandler;
			resource.NotifyDownloadFinished = DownloadFinishedHandler;
		}
		else if (resourceZip != null)
		{
			resourceZip.NotifyJsonDownloaded = DownloadJsonHandler;
			resourceZip.NotifyDownloadProgress = DownloadProgressHandler;
			resourceZip.NotifyDownloadFinished = DownloadFinishedHandler;
			resourceZip.NotifyExtractError = ExtractErrorHandler;
		}
	}

	private void DownloadJsonHandler()
	{
		if (HasCache() && !HasNewVersion())
		{

		}
	}

	private void DownloadProgressHandler(float progress, int bytesRead, int totalBytes)
	{
		_progressSlider.fillAmount = progress;
	}

	/// <summary>
	/// On failure plays a voice line; either way hides the spinner and lets CheckState pick the new
	/// state from the managers.
	/// </summary>
	private void DownloadFinishedHandler(bool finished)
	{
		if (!finished)
		{
			if (AudioManager.Instance != null)
			{
				AudioManager.Instance.PlayIfDifferent("LupiSpeak05");
			}
		}

		_spinner.SetActive (false);
		CheckState();
	}

	private void ExtractErrorHandler()
	{
		// After the low-memory popup, shown for 10 seconds, the state is derived again.
		WindowsManager.Instance.ShowInformationPopup(LocationProvider.Instance.GetString("LowMemoryMessageKey"), 10.0f);

		CheckState();
	}

	private void DonwloadBundleSuccessHandler()
	{
		// Reruns Setup, reattaching callbacks and recomputing the state.
		Debug.Log("DownloadBundleSuccess");

		Setup();
	}

	void Update()
	{
		if (_currentState == PlaygroundButtonState.Loading)
		{
			Loading();
		}
	}
}
