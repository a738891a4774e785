using System;
using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;

public class SkinnablePlaygroundController : MonoBehaviour, IDayCycleListener, ISceneLifeCycleListener
{
	public SkinnablePlaygroundGameButton[] _minigameButtons;
	public BackButton _backButton;
	public Camera _camera;
	public Color _dayColor;
	public Color _nightColor;

	private bool _androidBackPressed;

	public SkinnablePlaygroundController()
	{
	}

	private static bool _awaked;

	private float _bgFullWidth;

	private void Awake()
	{
		SceneManager.RegisterLifeCycleListener(gameObject, this);
	}

	private void Start()
	{
#if UNITY_EDITOR
		if (!_awaked)
		{
			Initialize();
		}
#endif
	}

	private void Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKey(KeyCode.Escape) && !_androidBackPressed)
			{
				_androidBackPressed = true;
				GoToWorldHandler();
			}
		}
	}

	public void Activated(bool reuse, string lastSceneName)
	{
		if (!_awaked)
		{
			Initialize();
		}

		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.DecreaseBackgroundVolumeWithFade(0.1f);
		}

		_androidBackPressed = false;
	}

	public void Desactived()
	{
	}

	public void Destroyed()
	{
		_awaked = false;
	}

	private void GoToWorldHandler()
	{
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.Play("Back");
			AudioManager.Instance.IncreaseBackgroundVolumeWithFade(1.0f);
		}

		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu o novo VagÃ£o de Passatempos", AnalyticsManager.PRODUCT_BRAVAVO);
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Games wagon opened", AnalyticsManager.PRODUCT_MIDALIA);

		SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true);
	}

	private void OpenMiniGameHandler(SceneData.SceneCategory minigame)
	{
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.Play("Confirm");
		}

		string minigame_name = SkinManager.Instance.GetSceneName(minigame);

		Dictionary<string, string> itemInfo = new Dictionary<string, string>();
		itemInfo.Add("brincadeira", minigame_name);
		AnalyticsManager.Instance.LogEvent("Abriu Brincadeira", itemInfo, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);

		AnalyticsManager.Instance.LogFlurryTimedEvent("Abriu Brincadeira: " + minigame_name, AnalyticsManager.PRODUCT_BRAVAVO);
		AnalyticsManager.Instance.LogFlurryTimedEvent(minigame_name + " opened", AnalyticsManager.PRODUCT_MIDALIA);

		SceneManager.Instance.LoadScene(minigame, true);
	}

	private void SetupBg()
	{
	}

	private void SetupButtons()
	{
		_backButton.TouchNotification += GoToWorldHandler;

		string contentLanguage = LocationProvider.Instance.CurrentContentLocation.LocationLanguage;

		foreach (var minigameButton in _minigameButtons)
		{
			//Caso for learn to draw esconde caso o text nao esteja em portugues ou ingles
			if (minigameButton.MinigameScene != SceneData.SceneCategory.LearnToDrawGame || (contentLanguage.Equals("pt-br") || contentLanguage.Equals("en-us")))
			{
				minigameButton.TouchNotification = OpenMiniGameHandler;
			}
		}
	}

	public void Initialize()
	{
		_awaked = true;

		SetupBg();
		SetupButtons();
	}

	private void OnEnable()
	{
		DayCycleManager.RegisterWorldTimeListener(this);
	}

	private void OnDisable()
	{
		DayCycleManager.UnregisterWorldTimeListener(this);
	}

	public void HandleNight()
	{
#if UNITY_EDITOR
		Debug.LogWarning("_debug_fail_hide__custom_bg_setup__ func = " + "HandleNight");
#endif
		_camera.backgroundColor = _nightColor;
	}

	public void HandleDay()
	{
#if UNITY_EDITOR
		Debug.LogWarning("_debug_fail_hide__custom_bg_setup__ func = " + "HandleDay");
#endif
		_camera.backgroundColor = _dayColor;
	}
}
