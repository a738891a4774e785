/*
 * Drives one card's moves frame by frame for MemoryCard, which calls UpdateAnimation while its
 * state is Animating. ChangeState rewinds the timer to zero, and each move treats a zero timer as
 * its first frame. The curve moves capture the starting transform and then interpolate over a
 * fixed time. The flips and the mismatch start a named Legacy animation with a sound and wait for
 * it to stop. A finished move reports the resulting card state through AnimationEnded, except a
 * mismatch, which chains into a flip down.
 */
using System;
using UnityEngine;

public class MemoryCardAnimator : MonoBehaviour
{
	public enum AnimatorState
	{
		EnteringInGame,
		FlippingDown,
		FlippingUp,
		Mismatching,
		PickingUp,
		None
	}
	
	private AnimatorState _state = AnimatorState.None;
	public AnimatorState State
	{
		get { return _state; }
	}
	
	/// <summary>
	/// Zero means the current move has not had its first frame yet; ChangeState sets it back to
	/// zero.
	/// </summary>
	private float _currentTime = 0;
	
	public float _enterInGameTime = 0;
	public AnimationCurve _enterInGameCurve;
	
	public float _pickUpTime;
	public AnimationCurve _pickUpCurve;
	
	private Vector3 _initialPosition = new Vector3(0, 0, 0);
	private Quaternion _initialRotation = new Quaternion(0, 0, 0, 0);
	
	public Action< MemoryCard.CardState > AnimationEnded;
	
	public void ChangeState( AnimatorState state )
	{
		_currentTime = 0;
		_state = state;
	}
	
	public void UpdateAnimation( MemoryCard card )
	{
		switch( _state )
		{
		case AnimatorState.EnteringInGame:
			EnterInGame( card.InGamePosition );
			break;
		case AnimatorState.FlippingUp:
			FlipUp();
			break;
		case AnimatorState.FlippingDown:
			FlipDown();
			break;
		case AnimatorState.Mismatching:
			Mismatch();
			break;
		case AnimatorState.PickingUp:
			PickUp( card.OriginalPosition );
			break;
		}
	}
	
	public void EnterInGame( Vector3 inGamePosition)
	{
		// The end is detected on the frame after the time runs out; with _enterInGameTime at 0,
		// the move ends on its first call without moving.
		if( _currentTime >= _enterInGameTime )
		{
			AnimationEnded( MemoryCard.CardState.FaceDown );
		}
		else
		{
			if( _currentTime == 0 	)
			{
				_initialPosition = gameObject.transform.position;
				_initialRotation = gameObject.transform.rotation;
			}
		
			_currentTime += Time.deltaTime;
			
			// Example: with a time of 0.5 s, the frame at 0.25 s samples the curve at 0.5 to blend
			// from the captured transform toward the in-game position and identity rotation.
			float value = _enterInGameCurve.Evaluate( _currentTime / _enterInGameTime );
			
			gameObject.transform.rotation = Quaternion.Slerp( _initialRotation, Quaternion.identity, value );
			gameObject.transform.position = Vector3.Lerp( _initialPosition, inGamePosition, value );
		}
	}
	
	private void FlipUp()
	{
		// The timer check skips the first frame, before Play has been called, so isPlaying is only
		// trusted once the animation has started.
		if(_currentTime != 0 && !gameObject.animation.isPlaying)
		{
			AnimationEnded( MemoryCard.CardState.FaceUp );
		}
		else
		{
			if(_currentTime == 0)
			{
				if( AudioManager.Instance != null ) AudioManager.Instance.Play("Flip");
				gameObject.animation.Play("FlipUp");
			}
			_currentTime += Time.deltaTime;
		}
	}
	
	private void FlipDown()
	{
		if(_currentTime != 0 && !gameObject.animation.isPlaying)
		{
			AnimationEnded( MemoryCard.CardState.FaceDown );
		}
		else
		{
			if(_currentTime == 0)
			{
				if( AudioManager.Instance != null ) AudioManager.Instance.Play("Flip");
				gameObject.animation.Play("FlipDown");
			}
			_currentTime += Time.deltaTime;
		}
	}
	
	private void Mismatch()
	{
		if(_currentTime != 0 && !gameObject.animation.isPlaying)
		{
			// Switches to FlippingDown instead of reporting, so the card stays Animating and flips
			// face down from the next frame.
			ChangeState( AnimatorState.FlippingDown );
		}
		else
		{
			if(_currentTime == 0)
			{
				if( AudioManager.Instance != null ) AudioManager.Instance.Play( "Wrong" );
				gameObject.animation.Play("Mismatch");
			}
			_currentTime += Time.deltaTime;
		}
	}
	
	private void PickUp(Vector3 originalPosition)
	{
		if( _currentTime >= _pickUpTime )
		{
			// None makes MemoryCard reset itself to its stored home position and rotation.
			AnimationEnded( MemoryCard.CardState.None );
		}
		else
		{
			if( _currentTime == 0 )
			{
				_initialPosition = gameObject.transform.position;
			}
			
			_currentTime += Time.deltaTime;
			
			float value = _pickUpCurve.Evaluate( _currentTime / _pickUpTime );
			
			gameObject.transform.position = Vector3.Lerp( _initialPosition, originalPosition, value );
		}
	}
}
