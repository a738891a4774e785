/*
 * Runs a pairs-matching card game as a state machine stepped from Update. Cards are dealt, flipped
 * two at a time, then picked up and redealt after a win or a level-button press. Forty cards are
 * created once with sprite index i/2, and the level controller chooses and lays out the playable
 * subset for each deal. Cards report back through three delegates that share a touch count and two
 * flipped-card slots, which Playing reads to decide match or mismatch. Scene activation decides
 * whether everything is built or only reset.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class MemoryGameController : MonoBehaviour, ISceneLifeCycleListener {
	public enum GameState {
		DealCards,
		DealingCards,
		PickingUpCards,
		Playing,
		MatchingCards,
		PlayingVictory,
		None
	}

	public const int NUMBER_OF_CARDS = 40;

	public Sprite[] _sprites;
	public MemoryCard _prefabCard;
	public BackButton _backButton;
	public MemoryGameLevelController _levelController;
	public UILabel _title;
    
    private GameState _state = GameState.None;
	private bool _androidBackPressed = false;

	private const string _memoryIntroSound = "MemoryIntro";

	private MemoryCard[] _cardList = new MemoryCard[NUMBER_OF_CARDS];
	private MemoryCard[] _playableCards;
    
	/// <summary>
	/// First and second face-up card of the current turn; null means not yet flipped.
	/// </summary>
	private MemoryCard[] _cardsFlipped = new MemoryCard[2];
	/// <summary>
	/// Touches in the current turn. CanFlipCardHandler refuses a third, and only ClearCardsPressed
	/// resets it, so cards stay locked during mismatch animations.
	/// </summary>
	private int _cardsTouched = 0;

	private int _numberOfLevelCompleted = 0;

	private float _currentTime = 0;
	
	/// <summary>
	/// Static, so it outlives this instance; Destroyed clears it so the next activation initializes
	/// again.
	/// </summary>
	private static bool _awaked = false;
    private void Awake()
    {
		SceneManager.RegisterLifeCycleListener(gameObject, this);
    }
	
	private void OnEnable () {
		AudioManager.Instance.Play(_memoryIntroSound);
    }

    private void OnDisable()
    {
        AudioManager.Instance.Stop(_memoryIntroSound);
    }

    private void Start () {
    }
	
	private void Update () {
		switch (_state) {
			case GameState.DealCards:
				DealCards();
				break;
			case GameState.DealingCards:
				DealingCards();
				break;
			case GameState.Playing:
				Playing();
				break;
			case GameState.MatchingCards:
				MatchingCards();
				break;
			case GameState.PickingUpCards:
				PickingUpCards();
				break;
			case GameState.PlayingVictory:
				PlayingVictory();
				break;
			default:
				break;
		}
        
        // The flag latches on the first frame the key is held, so the scene load is requested
        // once; Activated clears it.
        if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape) && !_androidBackPressed)
        {
            _androidBackPressed = true;
            this.GoToPlaygroundHandler();
        }
	}

    public void Activated(bool reuse, string lastSceneName)
    {
		// The first activation creates cards and wires buttons; later ones only reset the cards
		// and redeal, so no second set of 40 cards or repeated back-button handler is added.
		if (!_awaked) {
			InitializeGame();
		} else {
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

	private bool CanFlipCardHandler() {
		return _cardsTouched < 2;
	}

	private void TouchNotificationHandler() {
		_cardsTouched++;
	}

	/// <summary>
	/// Fills the first empty slot; a flip while both slots are full is ignored.
	/// </summary>
	private void FlipNotificationHandler(MemoryCard card) {
		if (!FirstCardPressed()) {
			_cardsFlipped[0] = card;
		} else if (!SecondCardPressed()) {
			_cardsFlipped[1] = card;
		}
	}

    private void GoToPlaygroundHandler()
    {
        if(AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Back");
        }
        
        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: MemoryGame", AnalyticsManager.PRODUCT_BRAVAVO);
        AnalyticsManager.Instance.LogFlurryEndTimedEvent("MemoryGame opened", AnalyticsManager.PRODUCT_MIDALIA);

        SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
    }

	private void SetupButtons() {
		_backButton.TouchNotification += GoToPlaygroundHandler;
        
        _levelController = _levelController.GetComponent<MemoryGameLevelController>();
        _levelController.ActionExecutedNotification = this.ChangeLevel;
        
        // The saved card count defaults to 4, and Setup clamps it to 4..20.
        _levelController.Setup(PlayerPrefs.GetInt("NumberOfPlayableCards", 4));
	}

	private void SetupCards() {
		for (int i = 0; i < NUMBER_OF_CARDS; i++) {
			GameObject card = Instantiate(_prefabCard.gameObject) as GameObject;
			card.transform.parent = transform;
			
			_cardList[i] = card.GetComponent<MemoryCard>();
			
			_cardList[i].CanFlipCard = CanFlipCardHandler;
			_cardList[i].TouchNotification = TouchNotificationHandler;
			_cardList[i].FlipNotification = FlipNotificationHandler;
			// i/2 pairs the cards: 0 and 1 get sprite 0, 38 and 39 get sprite 19, so _sprites
			// needs 20 entries.
			_cardList[i].SetSprite(i/2, _sprites[i/2]);

			// Cards start at a y of minus the base height, scaled, ahead of their entering
			// animation; x and z keep the prefab values with the same scale.
			card.transform.position = new Vector3(card.transform.position.x * ScreenUtils.MINIGAME_SCALE, -ScreenUtils.Instance.BaseHeight * ScreenUtils.MINIGAME_SCALE,  card.transform.position.z * ScreenUtils.MINIGAME_SCALE );
			card.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
	
	public void InitializeGame() {
        _awaked = true;

        if(LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("MemoryTitleKey");
        }
        
		SetupButtons();
		SetupCards();
		_state = GameState.DealCards;
	}

	public void ResetGame() {
		foreach (MemoryCard card in _cardList) {
			card.Reset();
		}
		_state = GameState.DealCards;
	}

	private void DealCards() {
		// Runs for one frame only: it lays out the cards, starts each entering animation, then
		// moves straight to DealingCards.
		_playableCards = _levelController.SetupCardsPlayMode(_cardList);
		for (int i = 0; i < _levelController.NumberOfPlayableCards; i++) {
			_playableCards[i].StartAnimation(MemoryCardAnimator.AnimatorState.EnteringInGame);
		}

		_state = GameState.DealingCards;

		if(AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Handing");
        }
	}

	private void DealingCards() {

		bool isExecutingEnterInGameAnimation = false;
		for (int i = 0; i < _levelController.NumberOfPlayableCards; i++) {
			// While any card is still entering, the state holds. After that, the level buttons
			// open and touches made during the deal are discarded.
			isExecutingEnterInGameAnimation |= _playableCards[i].ExecutingEnterInGameAnimation();
		}

		if (!isExecutingEnterInGameAnimation) {
			_state = GameState.Playing;
			_levelController.EnableActions();
			ClearCardsPressed();
		}
	}
	
	private void Playing() {
		if (FirstCardPressed() && SecondCardPressed()) {
            
			if (_cardsFlipped[0].IsEqualTo(_cardsFlipped[1])) {
				
				ClearCardsPressed();
				
				// When every playable card is face up, a level value is saved, the victory sound
				// plays and the 5 s victory wait starts from zero.
				if (GameFinished()) {
					PlayerPrefs.SetInt("NumberOfPlayableCards", _levelController.PreviousLevel());
					PlayerPrefs.Save();

					if(AudioManager.Instance != null)
                    {
                        AudioManager.Instance.Play("Victory");
                    }

					_currentTime = 0f;
					_state = GameState.PlayingVictory;
				} else {
					
					if(AudioManager.Instance != null)
                    {
                        AudioManager.Instance.Play("Right");
                    }

					_state = GameState.Playing;
				}
			} else {
				// A mismatch keeps the touch count at 2 until both animations end in
				// MatchingCards, so no third card can flip meanwhile.
				_cardsFlipped[0].StartAnimation(MemoryCardAnimator.AnimatorState.Mismatching);
				_cardsFlipped[1].StartAnimation(MemoryCardAnimator.AnimatorState.Mismatching);
				
				_state = GameState.MatchingCards;
			}
		}
	}

	private void MatchingCards() {
		if (!_cardsFlipped[0].ExecutingMismatchingAnimation() && !_cardsFlipped[1].ExecutingMismatchingAnimation()) {
			ClearCardsPressed();
			_state = GameState.Playing;
		}
	}

	private void PickingUpCards() {

		// Waits until every playable card reports None. A pending button action moves the level
		// one step; otherwise every second completed round raises it, e.g. 6 cards become 8 after
		// two wins.
		if (AllCardsPickedUp()) {
			
			if (_levelController.DecrementingLevel()) {
				_numberOfLevelCompleted = 0;
				_levelController.DecreaseLevel();
			} else if (_levelController.IncrementingLevel()) {
				_numberOfLevelCompleted = 0;
				_levelController.IncreaseLevel();
			} else {
				_numberOfLevelCompleted++;
				if (_numberOfLevelCompleted >= 2) {
					_numberOfLevelCompleted = 0;
					_levelController.IncreaseLevel();
				}
			}

			_state = GameState.DealCards;
		}
	}

	private void PlayingVictory() {
		if (_currentTime >= 5.0f) {
			StartPickingUpCards();
		} else {
			_currentTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// True only if every playable card is face up; AllCardsPickedUp applies the same test for
	/// None.
	/// </summary>
	private bool GameFinished() {
		bool ret = true;
		foreach (MemoryCard card in _playableCards) {
			ret &= (card.State == MemoryCard.CardState.FaceUp);
		}
		
		return ret;
	}

	private bool AllCardsPickedUp() {
		bool ret = true;
		foreach (MemoryCard card in _playableCards) {
			ret &= (card.State == MemoryCard.CardState.None);
		}
		
		return ret;
	}

	/// <summary>
	/// Called by the level controller after a press is accepted. Outside Playing, the request is
	/// dropped and the pending action cleared so another press can be accepted.
	/// </summary>
	private void ChangeLevel() {
		if (_state == GameState.Playing) {
			StartPickingUpCards();
		} else {
			_levelController.ClearAction();
		}
	}

	private void StartPickingUpCards() {
		_state = GameState.PickingUpCards;
		// Disabling actions here is what lets DecrementingLevel and IncrementingLevel report the
		// pending press once PickingUpCards finishes.
		_levelController.DisableActions();

		if(AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Withdraw");
        }

		for (int i = 0; i < _levelController.NumberOfPlayableCards; i++) {
			_playableCards[i].StartAnimation(MemoryCardAnimator.AnimatorState.PickingUp);
		}
	}

	private void ClearCardsPressed() {
		_cardsTouched = 0;
		_cardsFlipped[0] = null;
		_cardsFlipped[1] = null;
	}

	private bool FirstCardPressed() {
		return _cardsFlipped[0] != null;
	}


	private bool SecondCardPressed() {
		return _cardsFlipped[1] != null;
	}
}
