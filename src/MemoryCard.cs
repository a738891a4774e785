/*
 * A matching-game card that tracks its own face state and hands each move to a MemoryCardAnimator
 * on the same object. Pressing a face-down card, when CanFlipCard allows it, raises
 * TouchNotification and starts the flip up. While the state is Animating, Update drives the
 * animator each frame. The animator reports back through AnimationEnded, which stores the new face
 * state, raises FlipNotification after a flip up and resets the card after a pick-up. Cards match
 * when their identifiers, set with SetSprite, are equal.
 */
using Syvelix.BravaVo;
using System;
using UnityEngine;

public class MemoryCard : MonoBehaviour
{	
	public enum CardState
	{
		FaceUp,
		FaceDown,
		Animating,
		None
	}
	
	public GameObject _textureHolder;
	public SpriteRenderer _frontTexture;
	
	private CardState _state = CardState.None;
	public CardState State
	{
		get { return _state; }
	}

    private float _width = 580f;

    public float Width
    {
        get
        {
            return _width;
        }
    }

    private float _height = 580f;

    public float Height
    {
        get
        {
            return _height;
        }
    }

	private int _identifier;
	public int Identifier
	{
		get { return _identifier; }
	}
	
	private Vector3 _originalPosition;
	public Vector3 OriginalPosition
	{
		get { return _originalPosition; }
	}
	
	private Vector3 _inGamePosition = new Vector3(0, 0, 0);
	public Vector3 InGamePosition
	{
		get { return _inGamePosition; }
		set { _inGamePosition = value; }
	}
	
	private Quaternion _originalRotation;
	private MemoryCardAnimator _animator;
	
	private void Awake()
	{		
		_animator = GetComponent< MemoryCardAnimator >();
		_animator.AnimationEnded = AnimationEnded;
				
		// The home position keeps the scaled x and z of the scene placement but uses the negated,
		// scaled base height for y, so Reset puts the card there rather than where it was
		// authored.
		_originalPosition = new Vector3((gameObject.transform.position.x * ScreenUtils.MINIGAME_SCALE), 
                                        (-ScreenUtils.Instance.BaseHeight * ScreenUtils.MINIGAME_SCALE), 
                                        (gameObject.transform.position.z * ScreenUtils.MINIGAME_SCALE));
		_originalRotation = gameObject.transform.rotation;
	}
	
	public Action TouchNotification;
	public Func< bool > CanFlipCard;
	public Action< MemoryCard > FlipNotification;

	private void OnPress( bool isDown )
	{
		// CanFlipCard and TouchNotification are called with no null checks, so both must be
		// assigned before the card can be pressed.
		if( isDown && CanFlipCard() && _state == CardState.FaceDown )
		{
			TouchNotification();

			StartAnimation( MemoryCardAnimator.AnimatorState.FlippingUp );
		}
	}

	private void Update()
	{
		switch (_state)
		{
		// Only the Animating state needs per-frame work; face up, face down and None do nothing
		// here.
		case CardState.Animating:
			_animator.UpdateAnimation( this );
			break;
		}
	}
	
	public void Reset()
	{
		_state = CardState.None;
		
		_animator.ChangeState( MemoryCardAnimator.AnimatorState.None );
		
		gameObject.transform.position = _originalPosition;
		gameObject.transform.rotation = _originalRotation;
		
		_textureHolder.transform.rotation = _originalRotation;
		
		SetScale( 1 );
	}
	
	public bool IsEqualTo(MemoryCard card)
	{
		return _identifier == card.Identifier;
	}

	public void SetSprite( int identifier, Sprite sprite)
	{
		_identifier = identifier;
		_frontTexture.sprite = sprite;
	}

    public void SetScale(float scale)
    {
        gameObject.transform.localScale = new Vector3(scale, scale, 1);
    }
	
	public void StartAnimation(MemoryCardAnimator.AnimatorState state)
	{
		_state = CardState.Animating;
		_animator.ChangeState( state );
	}
	
	public void AnimationEnded( CardState state )
	{
		_state = state;
		
		// The animator's state is read before it is set to None at the end, because that state is
		// what tells a finished flip up from the other endings.
		if( state == CardState.None )
		{
			Reset();
		}
		else if( _animator.State == MemoryCardAnimator.AnimatorState.FlippingUp )
		{
			FlipNotification( this );
		}
		
		_animator.ChangeState(MemoryCardAnimator.AnimatorState.None);
	}
	
	public bool ExecutingEnterInGameAnimation()
	{
		return _animator.State == MemoryCardAnimator.AnimatorState.EnteringInGame;
	}
	
	public bool ExecutingMismatchingAnimation()
	{
		// Both states count because a mismatch goes straight on into a flip down.
		return _animator.State == MemoryCardAnimator.AnimatorState.Mismatching ||
			_animator.State == MemoryCardAnimator.AnimatorState.FlippingDown;
	}
}
