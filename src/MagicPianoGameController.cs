/*
 * Runs the magic piano scene. It installs itself as the carousel's mode-change handler and shows
 * one mode object at a time, each with a matching camera background. Each activation marks the
 * piano object as current, and a reused scene also resets the mode and the carousel rotation. The
 * back button or the Android back key plays a sound, ends two timed analytics events and returns
 * to the playground.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class MagicPianoGameController : MonoBehaviour, ISceneLifeCycleListener
{
	public Camera _camera;
	public CarouselController _carouselController;

	public MagicPianoGameModeController _animalsGame;
	public MagicPianoGameModeController _colorsGame;
	public MagicPianoGameModeController _leavesGame;
	public MagicPianoGameModeController _numbersGame;
	public MagicPianoGameModeController _pianoGame;
	public MagicPianoGameModeController _starsGame;
	
	public BackButton _backButton;

	private Color _blue = new Color(0.15f, 0.66f, 0.88f, 1.0f);
	private Color _green = new Color(0.22f, 0.70f, 0.29f, 1.0f);
	private Color _orange = new Color(0.98f, 0.69f, 0.25f, 1.0f);
	private Color _purple = new Color(0.57f, 0.15f, 0.56f, 1.0f);
	private Color _red = new Color(0.92f, 0.10f, 0.14f, 1.0f);
	
	public enum MagicPianoMode { ANIMALS, COLORS, LEAVES, NUMBERS, PIANO, STARS };
	
	private bool _androidBackPressed;
	
	/// <summary>
	/// Tracks the visible mode object so that PerformModeChange can hide it; InitializeGame sets it
	/// without changing any visibility.
	/// </summary>
	private MagicPianoGameModeController _currentGame;

	private void Awake()
	{
		SceneManager.RegisterLifeCycleListener(this.gameObject, this);
	}

	private void Update()
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			if (Input.GetKey(KeyCode.Escape))
			{
				if (!_androidBackPressed)
				{
					_androidBackPressed = true;
					GoToPlaygroundHandler();
				}
			}
		}
	}

	public void Activated(bool reuse, string lastSceneName)
	{
		InitializeGame();
		if (reuse) {
			Reset();
		}
	}
	
	public void Desactived()
	{		
	}
	
	public void Destroyed()
	{	
	}

	public void InitializeGame()
	{
		_carouselController.PerformModeChange = PerformModeChange;

		_currentGame = _pianoGame;
	
		SetupButtons();
		
		_androidBackPressed = false;
	}
	
	private void SetupButtons()
	{
		// Assigned rather than added, so repeated activations keep a single handler.
		_backButton.TouchNotification = GoToPlaygroundHandler;
	}
	
	private void GoToPlaygroundHandler()
	{
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.Play("Back");
		}
		
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: MagicPianoGame", AnalyticsManager.PRODUCT_BRAVAVO);
		
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("MagicPianoGame opened", AnalyticsManager.PRODUCT_MIDALIA);
		
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
	}

	private void PerformModeChange(MagicPianoMode magicPianoMode)
	{
		// Piano is the fallback; NUMBERS is the only mode with a white background.
		MagicPianoGameModeController newGameMode = _pianoGame;

		switch (magicPianoMode)
		{
			case MagicPianoMode.ANIMALS:
				newGameMode = _animalsGame;
				_camera.backgroundColor = _green;
				break;
			case MagicPianoMode.COLORS:
				newGameMode = _colorsGame;
				_camera.backgroundColor = _purple;
				break;
			case MagicPianoMode.LEAVES:
				newGameMode = _leavesGame;
				_camera.backgroundColor = _orange;
				break;
			case MagicPianoMode.NUMBERS:
				newGameMode = _numbersGame;
				_camera.backgroundColor = Color.white;
				break;
			case MagicPianoMode.PIANO:
				newGameMode = _pianoGame;
				_camera.backgroundColor = _red;
				break;
			case MagicPianoMode.STARS:
				newGameMode = _starsGame;
				_camera.backgroundColor = _blue;
				break;
		}

		// For the same mode only the camera colour is set again. Otherwise the new object and its
		// children are enabled before the old one is hidden.
		if (_currentGame != newGameMode)
		{
			newGameMode.gameObject.SetActiveRecursively(true);
			_currentGame.gameObject.SetActiveRecursively(false);
			
			_currentGame = newGameMode;
		}
	}

	private void Reset()
	{
		// InitializeGame has just marked piano as current, so this call only sets the red
		// background before the carousel's rotation is zeroed.
		PerformModeChange(MagicPianoMode.PIANO);
		_carouselController.Reset();
	}
}
