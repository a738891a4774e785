/*
 * Runs the shadows minigame as a state machine advanced in Update. It shows all playable toys and
 * waits for their entry, then shows the initial shadows and waits for theirs, then plays. During
 * play, progress comes only from toy callbacks: a toy saved in the chest counts toward the level
 * and brings in the next shadow. When all toys are saved, a five-second victory raises the level
 * and restarts the cycle. Reactivating the scene resets every toy and shadow instead of
 * reinitializing.
 */
using UnityEngine;
using Syvelix.BravaVo;


public class ShadowsGameController : MonoBehaviour,
                                     ISceneLifeCycleListener
{
    public enum GameState
    {
        ShowAllToys,
        ShowingAllToys,
        ShowInitialShadows,
        ShowingInitialShadows,
        Playing,
        PlayingVictory,
        None,
    }

    public BackButton _backButton;
	public ShadowsGameLevelController _levelController;

	public Toy[] _toyList;

    private bool _androidBackPressed;
    private float _currentTime;
    /// <summary>
    /// Starts at None, so nothing runs until Activated moves it to ShowAllToys.
    /// </summary>
    private GameState _state = GameState.None;

    private const string _shadowsIntroSound = "MatchShadowsIntro"; 

    #region ISceneLifeCycle implementation

    /// <summary>
    /// Static, so the callbacks and back button hook are added once; Destroyed clears it for the
    /// next load.
    /// </summary>
    private static bool _awaked = false;
    
    void Awake()
    {
        SceneManager.RegisterLifeCycleListener(gameObject, this);
    }

    void OnEnable()
    {
        // The intro sound lasts while this object is enabled.
        AudioManager.Instance.Play(_shadowsIntroSound);
    }

    void OnDisable()
    {
        AudioManager.Instance.Stop(_shadowsIntroSound);
    }

	// Use this for initialization
	void Start () 
    {
       
    }
	
	// Update is called once per frame
	void Update () 
    {
        switch (_state)
        {
            case GameState.ShowAllToys:
                ShowAllToys();
                break;
            case GameState.ShowingAllToys:
                ShowingAllToys();
                break;
            case GameState.ShowInitialShadows:
                ShowInitialShadows();
                break;
            case GameState.ShowingInitialShadows:
                ShowingInitialShadows();
                break;
            case GameState.PlayingVictory:
                PlayingVictory();
                break;

        }
        
        
        // Same once-per-activation guard as in the puzzle scene; Activated clears the flag.
        if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape) && !_androidBackPressed)
        {
            _androidBackPressed = true;
            GoToPlaygroundHandler();
        }
    }

    public void Activated(bool reuse, string lastSceneName)
    {
        if (!_awaked)
        {
            InitializeGame();
        }
        else
        {
            ResetGame();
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

    #endregion

	#region Private Methods

	void GoToPlaygroundHandler()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Back");
        }

        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: ShadowsGame", AnalyticsManager.PRODUCT_BRAVAVO);
        AnalyticsManager.Instance.LogFlurryEndTimedEvent("ShadowsGame opened", AnalyticsManager.PRODUCT_MIDALIA);
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
	}

    void SaveInChestNotificationHandler(Toy toy)
    {
        _levelController.IncrementToysSaved();
        // The saved toy's shadow slot is reused for the next shadow while any remain.
        if (_levelController.HasNextShadow())
        {
            _levelController.PopNextShadow(toy.Shadow);
        }
        else if (_levelController.AllToysSaved())
        {
            _currentTime = 0;
            _state = GameState.PlayingVictory;
        }
    }

    void ShadowMismatchedNotificationHandler(Toy toy)
    {
        // The level controller decides whether this mismatch plays the mismatch animation or just
        // sends the toy back.
        if (_levelController.ShadowMismatched(toy))
        {
            toy.StartAnimation(ToyAnimator.AnimatorStateMismatching);
        }
        else
        {
            toy.StartAnimation(ToyAnimator.AnimatorStateReturningToOrigin);
        }
    }

	#endregion

	#region Initialization

    void SetupButtons()
	{
        // Reached once per scene load through the static flag, so the handler is added once.
        _backButton.TouchNotification += GoToPlaygroundHandler;
	}

	void SetupToysAndShadows()
	{
        foreach (Toy toy in _toyList)
		{
			toy.SaveInChestNotification = SaveInChestNotificationHandler;
            toy.ShadowMismatchedNotification = ShadowMismatchedNotificationHandler;
		}
	}

	public void InitializeGame()
	{
        _awaked = true;

		SetupButtons();
        SetupToysAndShadows();

        _state = GameState.ShowAllToys;
       
	}

    public void ResetGame()
    {
        // Reset all toys and shadows
        foreach(Toy toy in _toyList)
        {
            // Puts each toy and its shadow back to their start states before the cycle runs again.
            toy.Reset();
            toy.Shadow.Reset();
        }

        _state = GameState.ShowAllToys;
    }

	#endregion

    /// <summary>
    /// One-frame state: sets up the level's toys, starts their entry and moves on to waiting.
    /// </summary>
    void ShowAllToys()
    {
        // Initialize playable toys on level
        _levelController.InitializePlayableToys(_toyList);

        // Enter all playable toys in the game
        for (int i = 0; i < _levelController.NumberOfPlayableToys; i++)
        {
            _levelController.PlayableToys[i].StartAnimation(ToyAnimator.AnimatorStateEnteringInGame);
        }

        _state = GameState.ShowingAllToys;
    }

    void ShowingAllToys()
    {
        // Check if all toys finished theys enter in game animation
        bool anyToyEnteringInGame = false;
        for (int i = 0; i < _levelController.NumberOfPlayableToys; i++)
        {
            // The results are OR-ed together, so a single toy still entering keeps the state
            // waiting.
            anyToyEnteringInGame |= _levelController.PlayableToys[i].ExecutingEnterInGameAnimation();
        }

        if (!anyToyEnteringInGame)
        {
            _state = GameState.ShowInitialShadows;
        }
    }

    /// <summary>
    /// One-frame state like ShowAllToys, this time for the level's shadows.
    /// </summary>
    void ShowInitialShadows()
    {
        
        Debug.Log("showing shadows");
        // Initialize playable shadows on level
        _levelController.InitializePlayableShadows();

        // Show initial shadows
        for (int i = 0; i < _levelController.NumberOfPlayableShadows; i++)
        {
            _levelController.PlayableShadows[i].StartAnimation(ShadowAnimator.AnimatorState.EnteringInGame);
        }

        _state = GameState.ShowingInitialShadows;
    }

    void ShowingInitialShadows()
    {
        // Check if all shadows finished theys enter in game animation
        bool anyShadowEnteringInGame = false;
        for (int i = 0; i < _levelController.NumberOfPlayableShadows; i++)
        {
            anyShadowEnteringInGame |= _levelController.PlayableShadows[i].ExecutingEnterInGameAnimation();
        }

        if (!anyShadowEnteringInGame)
        {
            // Playing has no Update case, so the game now waits for toy callbacks.
            _state = GameState.Playing;
        }
    }

    void PlayingVictory()
    {
        // Victory lasts five seconds of accumulated deltaTime, then ShowAllToys starts the next
        // level.
        if (_currentTime >= 5)
        {
            _state = GameState.ShowAllToys;
        }
        else
        {
            // _currentTime is zeroed when victory starts, so the sound and IncreaseLevel run on
            // its first frame.
            if (_currentTime == 0)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.Play("Victory");
                }

                _levelController.IncreaseLevel();
            }

            _currentTime += Time.deltaTime;
        }
    }
}
