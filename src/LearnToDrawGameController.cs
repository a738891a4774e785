/*
 * Controls the drawing-lesson list scene. Awake registers with the scene lifecycle, reads
 * learn_to_draw.json from persistent storage and gives each button the array entry at its index.
 * The first activation sets the localized title, clip range and back button. Leaving by either
 * back route plays a sound, ends two timed analytics events and loads the playground.
 */
using UnityEngine;
using System.Collections.Generic;

using MiniJSON;
using Syvelix.BravaVo;

public class LearnToDrawGameController : MonoBehaviour, ISceneLifeCycleListener
{
	public BackButton _backButton;
	public GameObject _listParent;

	public UILabel _title;
	
	public LearnToDrawButton[] _learnToDrawButtonArray;

	public float _marginSize = 300.0f;
	
	/// <summary>
	/// Static, so its value outlives this instance; Destroyed clears it so the next instance
	/// initializes again, while reactivating skips InitializeGame and never adds the back handler
	/// twice.
	/// </summary>
	private static bool _awaked = false;
	private bool _androidBackPressed;

	private void Awake()
	{
		SceneManager.RegisterLifeCycleListener(this.gameObject, this);

		// File content
		string fileContent = IOUtils.GetFileContent(Application.persistentDataPath + "/MiniGames/LearnToDraw/learn_to_draw.json");

		List<object> learnToDrawArray = MiniJSON.Json.Deserialize(fileContent) as List<object>;

		// Buttons get data only when both arrays are non-empty and the same length; any mismatch
		// leaves every button without info.
		if (_learnToDrawButtonArray != null && _learnToDrawButtonArray.Length > 0 &&
		   learnToDrawArray != null && learnToDrawArray.Count > 0 &&
		   _learnToDrawButtonArray.Length == learnToDrawArray.Count)
		{
			for (int i = 0; i < _learnToDrawButtonArray.Length; i++) 
			{
				Dictionary<string, object> dictionariedData = learnToDrawArray[i] as Dictionary<string, object>;

				_learnToDrawButtonArray[i].SetLearnToDrawInfo(LearnToDrawButtonInfo.FromDictionary(dictionariedData));
			}
		}
	}

	private void Update()
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			if (Input.GetKey(KeyCode.Escape))
			{
				// Makes a held key trigger only one exit; Activated clears the flag.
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
		if (!_awaked)
		{
			InitializeGame();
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
	
	private void GoToPlaygroundHandler()
	{
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.Play("Back");
		}
		
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: LearnToDrawGame", AnalyticsManager.PRODUCT_BRAVAVO);
		
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("LearnToDrawGame opened", AnalyticsManager.PRODUCT_MIDALIA);
		
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
	}

	private void SetupListParent()
	{
		_listParent.GetComponent<UIPanel>().clipRange = new Vector4(0.0f, 
		                                                            0.0f, 
		                                                            ScreenUtils.Instance.BaseWidth - _marginSize, 
		                                                            ScreenUtils.Instance.BaseHeight);
		
		_listParent.GetComponent<UIScrollView>().ResetPosition();
	}

	private void SetupButtons()
	{
		_backButton.TouchNotification += GoToPlaygroundHandler;
	}

	public void InitializeGame()
	{
		_awaked = true;

		if (LocationProvider.Instance != null) 
		{
			_title.text = LocationProvider.Instance.GetString("LearnToDrawGameTitleKey");
		}

		// Setup List parent
		SetupListParent();

		// Setup buttons
		SetupButtons();
	}
}
