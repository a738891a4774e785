/*
 * Plays the toy's timed animations, driven by Toy.Update calling UpdateAnimation once per frame.
 * Each animation is a bit flag in _state with its own elapsed-time counter, so several can run at
 * once, and they advance in a fixed order. An animation sets up on the first frame its counter is
 * zero and then interpolates using its curve and duration. When it finishes, it clears its flag
 * and either chains into the next animation or reports the resulting toy state through
 * AnimationEnded. Mismatching hands off to ReturningToOrigin, and Matching hands off to
 * SavingInChest.
 */
using UnityEngine;

public class ToyAnimator : MonoBehaviour
{
	/// <summary>
	/// Values are distinct powers of two so they combine in one int mask.
	/// </summary>
	public const int AnimatorStateNone = 0;
	public const int AnimatorStateEnteringInGame = 1;
	public const int AnimatorStateGrabbing = 2;
	public const int AnimatorStateMismatching = 4;
	public const int AnimatorStateReturningToOrigin = 8;
	public const int AnimatorStateMatching = 16;
	public const int AnimatorStateSavingInChest = 32;

	private int _state = ToyAnimator.AnimatorStateNone;

	public System.Action<Toy.ToyState> AnimationEnded;

	public AnimationCurve _linearCurve;
	public AnimationCurve _easeInCurve;
	public AnimationCurve _easeOutCurve;
	public AnimationCurve _grabCurve;
	public float _enterInGameTime;
	public float _grabTime;
	public float _returnToOriginTime;
	public float _matchTime;
	public float _saveInChestTime;

	private Vector3 _initialPosition = new Vector3(0, 0, 0);
	private Quaternion _initialRotation = new Quaternion(0, 0, 0, 0);

	private float _enterInGameCurrentTime;
	private float _grabCurrentTime;
	private float _mismatchCurrentTime;
	private float _returnToOriginCurrentTime;
	private float _matchCurrentTime;
	private float _saveInChestCurrentTime;

	public void ClearState()
	{
		_state = ToyAnimator.AnimatorStateNone;
		_enterInGameCurrentTime = 0;
		_grabCurrentTime = 0;
		_mismatchCurrentTime = 0;
		_returnToOriginCurrentTime = 0;
		_matchCurrentTime = 0;
		_saveInChestCurrentTime = 0;
	}

	public bool HasState(int state)
	{
		// True only if every bit of state is set; passing 0 always returns true.
		return (_state & state) == state;
	}

	private void RemoveState(int state)
	{
		// Subtraction clears the flag only if it is set; for example, 18 minus 2 leaves 16.
		_state = _state - state;
	}

	public void AddState(int state)
	{
		// Adding a flag that is already set leaves the mask unchanged but still restarts its timer
		// from zero.
		if ((_state & state) == 0)
			_state += state;
		
		if(state == AnimatorStateEnteringInGame)
			_enterInGameCurrentTime = 0;
		
		if(state == AnimatorStateGrabbing)
			_grabCurrentTime = 0;
		
		if(state == AnimatorStateMismatching)
			_mismatchCurrentTime = 0;
		
		if(state == AnimatorStateReturningToOrigin)
			_returnToOriginCurrentTime = 0;
		
		if(state == AnimatorStateMatching)
			_matchCurrentTime = 0;
		
		if(state == AnimatorStateSavingInChest)
			_saveInChestCurrentTime = 0;
	}

	public void UpdateAnimation(Toy toy)
	{
		if ((_state & AnimatorStateEnteringInGame) == AnimatorStateEnteringInGame)
			EnteringInGame(toy);

		if ((_state & AnimatorStateGrabbing) == AnimatorStateGrabbing)
			Grabbing(toy);
		
		if ((_state & AnimatorStateMismatching) == AnimatorStateMismatching)
			Mismatching(toy);
		
		if ((_state & AnimatorStateReturningToOrigin) == AnimatorStateReturningToOrigin)
			ReturningToOrigin(toy);
		
		if ((_state & AnimatorStateMatching) == AnimatorStateMatching)
			Matching(toy);
		
		if ((_state & AnimatorStateSavingInChest) == AnimatorStateSavingInChest)
			SavingInChest(toy);
	}
	
	public void EnteringInGame(Toy toy)
	{
		if(_enterInGameCurrentTime >= _enterInGameTime)
		{
			RemoveState(AnimatorStateEnteringInGame);
			// Reporting Ready lets the toy respond to presses again.
			AnimationEnded(Toy.ToyState.Ready);
		}
		else
		{
			// Zero elapsed time marks the first frame, which sets start values before the counter
			// advances.
			if (_enterInGameCurrentTime == 0) {
				toy.UISprite.alpha = 0;
			}
			
			_enterInGameCurrentTime += Time.deltaTime;
			
			// Elapsed time over duration gives the curve input; for example, 0.5 s into a 2 s fade
			// evaluates the curve at 0.25.
			float t = _linearCurve.Evaluate(_enterInGameCurrentTime / _enterInGameTime);
			
			toy.UISprite.alpha = Mathf.Lerp(0, 1, t);
		}
	}
	
	public void Grabbing(Toy toy)
	{
		if(_grabCurrentTime >= _grabTime)
		{
			RemoveState(AnimatorStateGrabbing);
			toy.SetScale(1.0f);
		}
		else
		{
			if(_grabCurrentTime == 0)
			{
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.Play("GrabToy");
                }
				toy.SetScale(1.0f);
			}
			
			_grabCurrentTime += Time.deltaTime;
			
			float t = _grabCurve.Evaluate(_grabCurrentTime / _grabTime);
			
			// Scale runs from 1.2 down to 0.8 along the grab curve, then snaps to 1 once the grab
			// time is reached.
			toy.SetScale(Mathf.Lerp(1.2f, 0.8f, t));
		}
	}

	public void ReturningToOrigin(Toy toy)
	{
		if(_returnToOriginCurrentTime >= _returnToOriginTime)
		{
			RemoveState(AnimatorStateReturningToOrigin);
			AnimationEnded(Toy.ToyState.Ready);
		}
		else
		{
			if(_returnToOriginCurrentTime == 0)
			{
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.Play("ReturnToOrigin");
                }
				// The start point is captured once, so the lerp runs from where the toy was
				// dropped to its playable position.
				_initialPosition = this.gameObject.transform.localPosition;
			}

			_returnToOriginCurrentTime += Time.deltaTime;

			float t = _easeOutCurve.Evaluate(_returnToOriginCurrentTime / _returnToOriginTime);

			this.gameObject.transform.localPosition = Vector3.Lerp(_initialPosition, toy.PlayablePosition, t);
		}
	}

	public void Mismatching(Toy toy)
	{
		// This phase ends when the legacy UnmatchToy clip stops, not after a set time; the counter
		// only records that the clip was started.
		if(_mismatchCurrentTime != 0 && !this.gameObject.animation.isPlaying)
		{
			RemoveState(AnimatorStateMismatching);
			AddState(AnimatorStateReturningToOrigin);
		}
		else
		{
			if(_mismatchCurrentTime == 0)
			{
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.Play("UnmatchToy");
                }
				this.gameObject.animation.Play("UnmatchToy");	
			}

			_mismatchCurrentTime += Time.deltaTime;
		}
	}

	public void Matching(Toy toy)
	{
		if(_matchCurrentTime >= _matchTime)
		{
			RemoveState(AnimatorStateMatching);
			AddState(AnimatorStateSavingInChest);
			// After matching, the sprite drops to back depth before flying into the chest.
			toy.BringToBack();
		}
		else
		{
			if(_matchCurrentTime == 0)
			{
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.Play("MatchToy");
                }
				toy.ResetZPosition();
				_initialPosition = this.gameObject.transform.localPosition;
			}
			
			_matchCurrentTime += Time.deltaTime;
			
			float t = _easeOutCurve.Evaluate(_matchCurrentTime / _matchTime);
			
			this.gameObject.transform.localPosition = Vector3.Lerp(_initialPosition, toy.Shadow.PlayablePosition, t);
		}
	}

	public void SavingInChest(Toy toy)
	{
		if(_saveInChestCurrentTime >= _saveInChestTime)
		{
			RemoveState(AnimatorStateSavingInChest);
			AnimationEnded(Toy.ToyState.None);
		}
		else
		{
			if(_saveInChestCurrentTime == 0)
			{
				_initialPosition = this.gameObject.transform.localPosition;
				_initialRotation = this.gameObject.transform.localRotation;
				toy.SetScale(1.0f);
			}
			
			_saveInChestCurrentTime += Time.deltaTime;
			
			float t = _easeInCurve.Evaluate(_saveInChestCurrentTime / _saveInChestTime);
			
			// Position eases toward the shadow's hidden point while the rotation straightens and
			// the scale halves; for example, t of 0.5 gives a scale of 0.75.
			this.gameObject.transform.localPosition = Vector3.Lerp(_initialPosition, toy.Shadow.HiddenPosition, t);
			this.gameObject.transform.localRotation = Quaternion.Slerp(_initialRotation, Quaternion.identity, t);
			toy.SetScale(Mathf.Lerp(1.0f, 0.5f, t));
		}
	}
}
