/*
 * Holds the level as a playable-card count (4, 6, 8, 12, 16 or 20), drives the two level buttons
 * and lays out each deal. A press is accepted only while actions are enabled; it is stored as one
 * pending action and reported through ActionExecutedNotification. The game controller then
 * disables actions, and after the pick-up it reads the pending action through DecrementingLevel or
 * IncrementingLevel and applies it. SetupCardsPlayMode chooses a grid for the count, picks random
 * pairs from the full card list and assigns each chosen card an in-game position.
 */
using UnityEngine;

using Syvelix.BravaVo;

public class MemoryGameLevelController : MonoBehaviour {

	public MemoryGameLevelButton _decLevelButton;
	public MemoryGameLevelButton _incLevelButton;
    
	public System.Action ActionExecutedNotification;
    
    /// <summary>
    /// Pair numbers 0..19, shuffled for each deal to choose which pairs play.
    /// </summary>
    private int[] _indices = new int[20];
    
    private enum ActionExecuted {
    	Increment,
		Decrement,
		None
	}
	
	private ActionExecuted _actionExecuted = ActionExecuted.None;

	private bool _enable = false;

	private int _numberOfPlayableCards = 0;
	public int NumberOfPlayableCards { get {return _numberOfPlayableCards; } }
	
	private float _verticalMargin = 240.0f;
	private float _horizontalMargin = 40.0f;

	public void Setup(int numberOfPlayableCards) {
		for (int c = 0; c < _indices.Length; c++)
			_indices[c] = c;
        
		// Clamps the saved value, e.g. 30 becomes 20 and 0 becomes 4.
		if (numberOfPlayableCards < 4) {
			_numberOfPlayableCards = 4;
		} else if (numberOfPlayableCards > 20) {
			_numberOfPlayableCards = 20;
		} else {
			_numberOfPlayableCards = numberOfPlayableCards;
		}
		
		_decLevelButton = _decLevelButton.GetComponent<MemoryGameLevelButton>();
		_decLevelButton.TouchNotification = this.DecrementLevel;
		_decLevelButton.Setup();
		
		_incLevelButton = _incLevelButton.GetComponent<MemoryGameLevelButton>();
		_incLevelButton.TouchNotification = this.IncrementLevel;
		_incLevelButton.Setup();
		
		DisableActions();
	}

	private void DecrementLevel() {
		// One accepted press per enabled period: the pending action blocks further presses until
		// EnableActions or ClearAction resets it.
		if (_enable && _actionExecuted == ActionExecuted.None && CanDecrementLevel()) {
			_actionExecuted = ActionExecuted.Decrement;
			ActionExecutedNotification();
		}
	}
	
	private void IncrementLevel() {
		if (_enable && _actionExecuted == ActionExecuted.None && CanIncrementLevel()) {
			_actionExecuted = ActionExecuted.Increment;
			ActionExecutedNotification();
		}
	}

	public void DisableActions() {
		_enable = false;
		_decLevelButton.Disable();
		_incLevelButton.Disable();
	}
	
	public void EnableActions() {
		_enable = true;
		// A button at its limit keeps its disabled look, e.g. decrement at 4 cards.
		if (CanDecrementLevel()) {
			_decLevelButton.Enable();
		}
		if (CanIncrementLevel()) {
			_incLevelButton.Enable();
		}
		_actionExecuted = ActionExecuted.None;
	}

	public bool DecrementingLevel() {
		// True only after actions were disabled with a decrement pending, i.e. between
		// StartPickingUpCards and the next deal.
		return !_enable && _actionExecuted == ActionExecuted.Decrement;
	}

	public bool IncrementingLevel() {
		return !_enable && _actionExecuted == ActionExecuted.Increment;
	}
	
	public void ClearAction() {
		_actionExecuted = ActionExecuted.None;
	}

	private bool CanDecrementLevel() {
		return _numberOfPlayableCards > 4;
	}

	private bool CanIncrementLevel() {
		return _numberOfPlayableCards < 20;
	}

	public void IncreaseLevel() {
		_numberOfPlayableCards = NextLevel();
	}
	
	public void DecreaseLevel() {
		_numberOfPlayableCards = PreviousLevel();
	}

	/// <summary>
	/// Steps through 4, 6, 8, 12, 16, 20; 20 or any other count gives 20.
	/// </summary>
	public int NextLevel() {
		int nextLevel = 20;

		if (_numberOfPlayableCards == 4) {
			nextLevel = 6;
		} else if (_numberOfPlayableCards == 6) {
			nextLevel = 8;
		} else if (_numberOfPlayableCards == 8) {
			nextLevel = 12;
		} else if (_numberOfPlayableCards == 12) {
			nextLevel = 16;
		} else if (_numberOfPlayableCards == 16) {
			nextLevel = 20;
		}

		return nextLevel;
	}

	/// <summary>
	/// Mirror of NextLevel; 4 or any other count gives 4.
	/// </summary>
	public int PreviousLevel() {
		int previousLevel = 4;

		if (_numberOfPlayableCards == 20) {
			previousLevel = 16;
		} else if (_numberOfPlayableCards == 16) {
			previousLevel = 12;
		} else if (_numberOfPlayableCards == 12) {
			previousLevel = 8;
		} else if (_numberOfPlayableCards == 8) {
			previousLevel = 6;
		} else if (_numberOfPlayableCards == 6) {
			previousLevel = 4;
		}

		return previousLevel;
	}
	
	public MemoryCard[] SetupCardsPlayMode(MemoryCard[] cardList) {
		
		MemoryCard[] playableCards;
		
		if (_numberOfPlayableCards == 4) {	// 2x2
			playableCards = SetupBasicLevel(2, 2, cardList);
		} else if (_numberOfPlayableCards == 6) {	// 2x3
			playableCards = SetupBasicLevel(2, 3, cardList);
		} else if (_numberOfPlayableCards == 8) {	// 2x4
			playableCards = SetupBasicLevel(2, 4, cardList);
		} else if (_numberOfPlayableCards == 12) {	// 3x4
			playableCards = SetupBasicLevel(3, 4, cardList);
		} else if (_numberOfPlayableCards == 16) {	// 4x4
			playableCards = SetupBasicLevel(4, 4, cardList);
		} else if (_numberOfPlayableCards == 20) {	// 4x5
			playableCards = SetupBasicLevel(4, 5, cardList);
		} else if (_numberOfPlayableCards == 30) {	// 5x6
			playableCards = SetupBasicLevel(5, 6, cardList);
		} else {									// 5x8
			playableCards = SetupBasicLevel(5, 8, cardList);
		}

		foreach(MemoryCard card in playableCards)
		{
			// Scales positions in x and y only, keeping each card's z.
			card.InGamePosition = new Vector3(card.InGamePosition.x * ScreenUtils.MINIGAME_SCALE, card.InGamePosition.y * ScreenUtils.MINIGAME_SCALE, card.InGamePosition.z);
		}
		
		return playableCards;
	}

	private float CalculateCardsScale(int numberOfRows, int numberOfColumns, MemoryCard card) {
		bool isScaleCorrect = false;
		// Starting one step above 1 makes 1.0 the first size tried. The scale then shrinks by
		// 0.005 until the grid fits the base size less 40 across and less 240 down, e.g. 200-wide
		// cards in 5 columns on a 1024 base must stay under 984, giving about 0.98.
		float scale = 1.005f;

		while (!isScaleCorrect) {

			scale -= 0.005f;
			float newWidth = card.Width * scale * numberOfColumns;
			if (newWidth < ScreenUtils.Instance.BaseWidth - _horizontalMargin) {
				float newHeight = card.Height * scale * numberOfRows;
				if (newHeight < ScreenUtils.Instance.BaseHeight - _verticalMargin) {
					isScaleCorrect = true;
				}
			}
		}

		return scale;
	}

	private MemoryCard[] SetupBasicLevel(int numberOfRows, int numberOfColumns, MemoryCard[] cardList) {
	
		_indices = ArrayUtils.Shuffle(_indices);

		MemoryCard[] playableCards = new MemoryCard[_numberOfPlayableCards];
		
		float cardScale = CalculateCardsScale(numberOfRows, numberOfColumns, cardList[0]);

		for (int i = 0; i < _numberOfPlayableCards; i++) {
			
			// Consecutive i share a pair, so _indices[0] = 7 gives cards 14 and 15; N cards use
			// the first N/2 shuffled pairs.
			int index = _indices[i/2] * 2 + i%2;
			playableCards[i] = cardList[index];
			playableCards[i].SetScale(cardScale);
		}
		
			
		// The second shuffle scatters the chosen cards so partners are not placed side by side;
		// positions are then given row by row.
		playableCards = ArrayUtils.Shuffle(playableCards);
		
		MemoryCard playableCard = playableCards[0];
		float totalHorizontalSpace = ScreenUtils.Instance.BaseWidth - numberOfColumns * (playableCard.Width * cardScale);
		// Leftover width is split into columns + 3 gaps: one between neighbouring columns and two
		// at each side, since the half-space value is twice a gap. Base 1024, scaled width 200, 4
		// columns: 224 left over, gap 32, side 64, centres at -348, -116, 116, 348.
		float horizontalSpace = totalHorizontalSpace / (numberOfColumns + 3);
		float horizontalHalfSpace = horizontalSpace * 2.0f;

		// Vertical gaps are sized from the height less the 240 margin, while rows start from the
		// full-height edge, so that margin remains past the last row.
		float totalVerticalSpace = ScreenUtils.Instance.BaseHeight - _verticalMargin - numberOfRows * (playableCard.Height * cardScale);
		float verticalSpace = totalVerticalSpace / (numberOfRows + 3);
		float verticalHalfSpace = verticalSpace * 2.0f;	
		
		// X of a card centre placed flush against the left edge of a base-width area centred on 0;
		// the Y value is the same for the bottom edge.
		float cardHalfWidth = -(ScreenUtils.Instance.BaseWidth - playableCard.Width * cardScale) / 2;
		float cardHalfHeight = -(ScreenUtils.Instance.BaseHeight -  playableCard.Height * cardScale) / 2;
		float cardZ = playableCard.transform.position.z;
		for (int r = 0; r < numberOfRows; r++) {
		
			float inGameYPosition = cardHalfHeight + verticalHalfSpace + playableCard.Height * cardScale * r + verticalSpace * r;
		
			for (int c = 0; c < numberOfColumns; c++) {
				float inGameXPosition = cardHalfWidth + horizontalHalfSpace + playableCard.Width * cardScale * c + horizontalSpace * c;

				playableCards[(r * numberOfColumns + c)].InGamePosition = new Vector3(inGameXPosition, inGameYPosition, cardZ);
			}
		}
		
		return playableCards;
	}
	
}
