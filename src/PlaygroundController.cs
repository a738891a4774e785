/*
 * Drives the scrolling minigame menu scene. Buttons laid out in a grid open their minigame scenes,
 * and the back button or the Android Escape key returns to the world scene. The scene manager
 * calls Activated on each activation; the first call runs Initialize, guarded by a static flag
 * that Destroyed clears, and then the background music fades to 0.1. Initialize starts the
 * background coroutine before wiring the buttons. GoToWorldHandler fades the music back to 1 and
 * closes the timed analytics events opened for this scene.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;
using System.Collections.Generic;

public class PlaygroundController : MonoBehaviour, ISceneLifeCycleListener 
{
	public PlaygroundGameButton[] _minigameButtons;
	public BackButton _backButton;

	public UIScrollView _draggablePanel;
	
	public UIGrid _gridPosition;
	public UITexture _leftPanel;
	public UITexture _rightPanel;
	public UISprite _centerImage;

	private bool _androidBackPressed;
	
	void Awake()
	{
		SceneManager.RegisterLifeCycleListener (this.gameObject, this);
	}
	
	void Start()
	{
	}
	
	void Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKey(KeyCode.Escape))
			{
				if (!_androidBackPressed) 
				{
					_androidBackPressed = true;
					
					GoToWorldHandler();
				}
			}
		} 
	}
	
	#region ISceneLifeCycleListener	

	public void Activated (bool reuse, string lastSceneName)
	{
		if (!_awaked) 
		{
			Initialize ();
		}

		if (AudioManager.Instance != null)
        {
			AudioManager.Instance.DecreaseBackgroundVolumeWithFade(0.1f);
        }

		_androidBackPressed = false;
	}

	public void Desactived ()
	{
	}

	public void Destroyed ()
	{
		_awaked = false;
	}

	#endregion
	#region Button Handlers

	private void GoToWorldHandler()
	{
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Back");
			AudioManager.Instance.IncreaseBackgroundVolumeWithFade(1.0f);
        }

		AnalyticsManager.Instance.LogFlurryEndTimedEvent ("Abriu Vagão de Passatempos", AnalyticsManager.PRODUCT_BRAVAVO);
		AnalyticsManager.Instance.LogFlurryEndTimedEvent ("Games wagon opened", AnalyticsManager.PRODUCT_MIDALIA);

		SceneManager.Instance.LoadScene (SceneData.SceneCategory.World, true);
	}

	private void OpenMiniGameHandler ( SceneData.SceneCategory minigame ) 
	{

		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.Play("Confirm");
		}

		string sceneName = SkinManager.Instance.GetSceneName (minigame);
		
		Dictionary<string, string> eventParams = new Dictionary<string, string> ();
		eventParams.Add ("brincadeira", sceneName);
		AnalyticsManager.Instance.LogEvent ("Abriu Brincadeira", eventParams, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
		
		AnalyticsManager.Instance.LogFlurryTimedEvent ("Abriu Brincadeira: " + sceneName, AnalyticsManager.PRODUCT_BRAVAVO);

		AnalyticsManager.Instance.LogFlurryTimedEvent (sceneName + " opened", AnalyticsManager.PRODUCT_MIDALIA);
		
		SceneManager.Instance.LoadScene (minigame, true);
	}
	
	#endregion

	/// <summary>
	/// Sizes the centre strip so that the left panel plus the centre span one grid cell per button.
	/// For example, 6 buttons with 200 px cells, a 300 px left panel and a centre scale of 1 give a
	/// centre width of (1200 - 300) / 1 = 900.
	/// </summary>
	IEnumerator SetupBg ()
	{
		_gridPosition.Reposition ();

		float sizeOfBGInPixels = _gridPosition.cellWidth * _minigameButtons.Length;

		_centerImage.width = (int)((sizeOfBGInPixels - _leftPanel.width) / _centerImage.transform.localScale.x);
		
		// Waits one frame so the resized widgets are laid out before the scroll view resets its
		// position.
		yield return null;
		_draggablePanel.ResetPosition ();
	}
	
	private void SetupButtons ()
	{
		_backButton.TouchNotification += GoToWorldHandler;
		
		List<PlaygroundGameButton> buttons = new List<PlaygroundGameButton> ();
		
		foreach (PlaygroundGameButton btn in _minigameButtons)
			buttons.Add (btn);
		
		foreach (PlaygroundGameButton btn in buttons) {
			// Assignment replaces any earlier handler on the button.
			btn.TouchNotification = OpenMiniGameHandler;
			
			btn.Setup ();
		}
	}

	private static bool _awaked = false;

	public void Initialize ()
	{
		_awaked = true;

		StartCoroutine (SetupBg ());
		SetupButtons ();
	}
}
