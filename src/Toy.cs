/*
 * A draggable toy in the shadows minigame that the player drops onto its matching shadow. Touch
 * callbacks move it between Ready, Grabbed and Animating. The companion ToyAnimator plays timed
 * animations on each Update and reports back through AnimationEndedHandler. Dropping the toy
 * inside its own ready shadow starts the match animation on both toy and shadow; any other drop
 * raises ShadowMismatchedNotification for the owner to handle. When the save-in-chest animation
 * ends, the toy resets to its hidden start and raises SaveInChestNotification.
 */
using UnityEngine;
using System;

public class Toy : MonoBehaviour
{
	public enum ToyState
	{
		Ready, 
		Grabbed, 
		Animating,
		None
	}

	private ToyAnimator _animator;
	private ToyState _state = ToyState.None; 

	public Shadow _shadow;
	
	public Action<Toy> SaveInChestNotification;
	public Action<Toy> ShadowMismatchedNotification;

	private Vector3 _originalPosition;
	private Quaternion _originalRotation;
	private Vector3 _playablePosition;

	private UISprite _uiSprite;
	private int _depth = 6;
	
	public ToyState State
	{
		get { return _state; }
	}

	public Shadow Shadow
	{
		get { return _shadow; }
	}

	public int Depth
	{
		get
		{
			return _depth;
		}

		set
		{
			_depth = value;
			_uiSprite.depth = value;
		}
	}

	public Vector3 OriginalPosition
	{
		get { return _originalPosition; }
	}

	public Vector3 PlayablePosition
	{
		get { return _playablePosition; }

		set
		{
			_playablePosition = value;
			this.gameObject.transform.localPosition = value;
		}
	}

	public UISprite UISprite
	{
		get { return _uiSprite; }
	}

	void Awake()
	{
		_animator = this.GetComponent<ToyAnimator>();
		_animator.AnimationEnded = AnimationEndedHandler;
		
		// The start position sits one base-screen height below, scaled by the minigame scale, and
		// keeps the toy's own x and z.
		_originalPosition = new Vector3(this.gameObject.transform.localPosition.x, 
		                                -ScreenUtils.Instance.BaseHeight * ScreenUtils.MINIGAME_SCALE, 
		                                this.gameObject.transform.localPosition.z);
		
		Debug.Log("Original pos: " + _originalPosition.x.ToString() + _originalPosition.y.ToString());
		
		_originalRotation = this.gameObject.transform.localRotation;
		_uiSprite = GetComponentInChildren<UISprite>();
		// The sprite starts invisible; the enter-in-game animation fades it in.
		_uiSprite.alpha = 0;
	}

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			if (_state == ToyState.Ready)
			{
				BringToFront();
				StartAnimation(ToyState.Grabbed, ToyAnimator.AnimatorStateGrabbing);
			}
		}
		else
		{

			if (_state == ToyState.Grabbed)
			{
				if (ShadowMatched())
				{
					StartAnimation(ToyAnimator.AnimatorStateMatching);
					_shadow.StartAnimation(ShadowAnimator.AnimatorState.Matching);
				}
				else if(ShadowMismatchedNotification != null)
				{
						ShadowMismatchedNotification(this);
				}
			}
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (_state == ToyState.Grabbed)
		{
			// Converts the screen-pixel drag delta by dividing by the screen-to-base size ratio
			// and scaling by MINIGAME_SCALE. For example, a 10 px drag on a 2048-wide screen with
			// base width 1024 moves the toy 5 × MINIGAME_SCALE along x.
			this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x + delta.x * ScreenUtils.MINIGAME_SCALE / (Screen.width / ScreenUtils.Instance.BaseWidth),
			                                                 this.gameObject.transform.position.y + delta.y * ScreenUtils.MINIGAME_SCALE /(Screen.height / ScreenUtils.Instance.BaseHeight),
			                                                 this.gameObject.transform.position.z);
		}
	}

	void Update()
	{
		_animator.UpdateAnimation(this);
	}

	public void AnimationEndedHandler(ToyState state)
	{
		// The animator's result becomes the new state; None means the toy was saved, so it is
		// reset before listeners are told.
		_state = state;

		if(state == ToyState.None)
		{
			Reset();

			if(SaveInChestNotification != null)
			{
				SaveInChestNotification(this);
			}
		}
		else if(state == ToyState.Ready)
		{
			ResetZPosition();
		}
	}

	public void Reset()
	{
		_state = ToyState.None;
		_animator.ClearState();
		this.gameObject.transform.localPosition = _originalPosition;
		this.gameObject.transform.localRotation = _originalRotation;
		SetScale(1.0f);
		_uiSprite.alpha = 0;
	}

	public void SetScale(float scale)
	{
		this.gameObject.transform.localScale = new Vector3(scale, scale, 1);	
	}

	public void StartAnimation(int animState)
	{
		StartAnimation(ToyState.Animating, animState);
	}

	private void StartAnimation(ToyState state, int animState)
	{
		_state = state;
		_animator.AddState(animState);
	}

	public bool ExecutingEnterInGameAnimation()
	{
		return _animator.HasState(ToyAnimator.AnimatorStateEnteringInGame);
	}

	/// <summary>
	/// Only the toy's x and y are tested; z is replaced by the shadow's, so depth never blocks a
	/// hit.
	/// </summary>
	public bool ShadowMatched()
	{
		if (_shadow.State == Shadow.ShadowState.Ready)
		{
			Bounds shadowBounds = _shadow.GetComponent<BoxCollider>().bounds;
			return shadowBounds.Contains(new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, _shadow.transform.position.z));
		}
		return false;
	}

	public void BringToBack()
	{
		// Depths 3 and 6 equal the level controller's default in-box and out-of-box depths.
		_uiSprite.depth = 3;
	}

	private void BringToFront()
	{
		_uiSprite.depth = 6;
	}

	public void ResetZPosition()
	{
		_uiSprite.depth = 6;
	}
}
