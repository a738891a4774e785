/*
 * Scene controller for the puzzle minigame, built around a hub of eight buttons. Each button fades
 * in the game panel, shows that puzzle's board, loads its pieces prefab from an asset bundle and
 * instantiates it. The controller listens to the spawned PuzzleController. On board fade it blocks
 * input and clears the board, and on end it destroys the puzzle and moves straight on to the next
 * free puzzle. The back button dispatches through BackAction, which leaves the scene while on the
 * hub and calls ReturnToHub while a puzzle is open. An input blocker object covers the
 * transitions.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class PuzzlesGameController : MonoBehaviour, ISceneLifeCycleListener
{
    /// <summary>
    /// Inspector record per puzzle: the bundle asset name of its pieces prefab, its board object
    /// and the piece count passed to the ant spawner.
    /// </summary>
    [System.Serializable]
    public class PuzzleInfo
    {
        public string _name;
        public GameObject _board;
        public int _numberOfPieces;

        public string Name { get { return _name; } }
        public GameObject Board { get { return _board; } }
        public int NumberOfPieces { get { return _numberOfPieces; } }
    }



    public BackButton _backButton;
    public GameObject _listParent;
    public UILabel _title;

    private bool _androidBackPressed;

    public GameObject _board3Pieces;
    public GameObject _board4Pieces;
    public GameObject _board6Pieces;
    public GameObject _board9Pieces;

    public PuzzleInfo[] _puzzlesInfo;

    public UIPanel _puzzleGame;
    public UIPanel _puzzleHub;

    public PuzzlesButton[] _puzzleButtons;
    public GameObject _inputBlocker;

    public AntPoolController _antPoolController;

    private GameObject _currentPuzzle;
    private int _currentPuzzleIndex;
    System.Action BackAction;

    #region ISceneLifeCycle implementation

    /// <summary>
    /// Static, so it survives scene reuse; InitializeGame runs on the first activation and again
    /// only after Destroyed clears it.
    /// </summary>
    private static bool _awaked = false;

    void Awake()
    {
        SceneManager.RegisterLifeCycleListener(gameObject, this);

        // Needs at least eight buttons; button i opens puzzle i, and the same index is used into
        // _puzzlesInfo.
        _puzzleButtons[0].GoToMinigame = () => { InitPuzzle(0); };
        _puzzleButtons[1].GoToMinigame = () => { InitPuzzle(1); };
        _puzzleButtons[2].GoToMinigame = () => { InitPuzzle(2); };
        _puzzleButtons[3].GoToMinigame = () => { InitPuzzle(3); };
        _puzzleButtons[4].GoToMinigame = () => { InitPuzzle(4); };
        _puzzleButtons[5].GoToMinigame = () => { InitPuzzle(5); };
        _puzzleButtons[6].GoToMinigame = () => { InitPuzzle(6); };
        _puzzleButtons[7].GoToMinigame = () => { InitPuzzle(7); };

        _backButton.TouchNotification += GoBack;
    }

	// Use this for initialization
	void Start () {
       
    }

	// Update is called once per frame
	void Update () {
        // The flag makes a held Escape trigger the exit once; Activated clears it.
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
        
        EnableInput();
        _androidBackPressed = false;

        // Each activation starts from the hub, with all boards and the game panel hidden.
        _board3Pieces.SetActive(false);
        _board4Pieces.SetActive(false);
        _board6Pieces.SetActive(false);
        _board9Pieces.SetActive(false);

        _puzzleGame.gameObject.SetActive(false);

        _antPoolController.Init();
    }

    public void Desactived()
    {
        
    }

    public void Destroyed()
    {
        _awaked = false;
    }

    void OnDisable()
    {
        DestroyPuzzle();
    }

    #endregion

    #region Private methods
    void GoToPlaygroundHandler()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Back");
        }

        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: PuzzlesGame", AnalyticsManager.PRODUCT_BRAVAVO);
        AnalyticsManager.Instance.LogFlurryEndTimedEvent("PuzzlesGame opened", AnalyticsManager.PRODUCT_MIDALIA);
        SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
    }


    void SetupListParent()
    {
        _listParent.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, ScreenUtils.Instance.BaseWidth, ScreenUtils.Instance.BaseHeight);
        _listParent.GetComponent<UIScrollView>().ResetPosition();
    }

    void SetupButtons()
    {
        BackAction = GoToPlaygroundHandler;
    }
    #endregion

    public void InitializeGame()
    {
        _awaked = true;

        if (LocationProvider.Instance != null)
            _title.text = LocationProvider.Instance.GetString("PuzzlesGameTitleKey");

        SetupListParent();
        SetupButtons();

    }

    void DisableInput()
    {
        _inputBlocker.SetActive(true);
    }

    void EnableInput()
    {
        _inputBlocker.SetActive(false);
    }

    IEnumerator StartPuzzle(int index)
    {
        DisableInput();

        // From here on, the back button leaves the puzzle rather than the scene.
        BackAction = ReturnToHub;

        _puzzleGame.gameObject.SetActive(true);
        yield return StartCoroutine(_puzzleGame.AlphaFade(0f, 1f, 1f));
        // The hub is hidden only after the game panel has fully faded in over it.
        _puzzleHub.gameObject.SetActive(false);
        yield return StartCoroutine(SetupPuzzle(index));

        
    }

    IEnumerator SetupPuzzle(int index)
    {

        //Board
        _puzzlesInfo[index].Board.SetActive(true);
        UIPanel puzzlePanel = _puzzlesInfo[index].Board.GetComponent<UIPanel>();

        //Fade in
        yield return StartCoroutine(puzzlePanel.AlphaFade(0f, 1f, 1f));


        //Instantiate puzzle pieces
        _antPoolController.StartSpawning(_puzzlesInfo[index].NumberOfPieces);

        GameObject prefab = BundlesManager.Instance.PuzzlesResource.Bundle.Load(_puzzlesInfo[index].Name) as GameObject;

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("PiecePop");
        }

        // Parented without keeping world position, so the prefab's local layout applies inside the
        // game panel.
        _currentPuzzle = Instantiate(prefab) as GameObject;
        _currentPuzzle.transform.SetParent(_puzzleGame.transform, false);


        PuzzleController puzzleController = _currentPuzzle.GetComponent<PuzzleController>();
        puzzleController.NotifyFadeBoard = () =>
        {
            DisableInput();

            _antPoolController.FadeOutAllAnts();
            _puzzlesInfo[index].Board.SetActive(false);

            // Unhooks itself after its first call.
            puzzleController.NotifyFadeBoard = null;
        };

        puzzleController.NotifyEnd = () =>
        {
            DestroyPuzzle();

            var current = index;

            // Steps forward with wraparound until it finds a free puzzle. For example, with eight
            // buttons, index 7 checks 0 next. Starting from 2 with 3 and 4 not free, it lands on
            // 5.
            do
            {
                current = (current+1) % _puzzleButtons.Length;
            } while (!_puzzleButtons[current].Free);

            // Skips StartPuzzle, so the game panel stays up and BackAction stays ReturnToHub;
            // SetupPuzzle's final EnableInput lifts the block set on board fade.
            ReinitPuzzle(current);
        };

        EnableInput();
    }

    public void ReinitPuzzle(int index)
    {
        _currentPuzzleIndex = index;
        StartCoroutine(SetupPuzzle(index));
    }

    public void InitPuzzle(int index)
    {
        _currentPuzzleIndex = index;
        StartCoroutine(StartPuzzle(index));
    }

    public void DestroyPuzzle()
    {
        if (_currentPuzzle != null)
        {
            Destroy(_currentPuzzle);
            _currentPuzzle = null;

            // Releases assets no longer referenced now that the instantiated puzzle is gone.
            Resources.UnloadUnusedAssets();
        }
    }

    public IEnumerator ExitPuzzle()
    {
        DisableInput();

        if (_currentPuzzle != null)
        {
            PuzzleController puzzleController = _currentPuzzle.GetComponent<PuzzleController>();
            // The pieces and board fades run at the same time and are not awaited; only the
            // one-second game panel fade is waited for before teardown.
            StartCoroutine(puzzleController.FadeOutPieces());

            UIPanel puzzlePanel = _puzzlesInfo[_currentPuzzleIndex].Board.GetComponent<UIPanel>();
            StartCoroutine(puzzlePanel.AlphaFade(1f, 0f, 1f));
        }

        _antPoolController.FadeOutAllAnts();

        yield return StartCoroutine(_puzzleGame.AlphaFade(1f, 0f, 1f));

        _puzzleGame.gameObject.SetActive(false);
        DestroyPuzzle();

        BackAction = GoToPlaygroundHandler;

        EnableInput();
    }

    public void ReturnToHub()
    {
        // The hub is shown first so it sits behind the game panel while that fades out.
        _puzzleHub.gameObject.SetActive(true);

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Back");
        }

        StartCoroutine(ExitPuzzle());

    }

    void GoBack()
    {
        // SetupButtons sets BackAction to GoToPlaygroundHandler, StartPuzzle switches it to
        // ReturnToHub and ExitPuzzle restores it.
        Extensions.Fire(BackAction);
    }

}
