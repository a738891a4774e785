/*
 * A note that drops straight down in local space while its live speed is non-zero, and reports its
 * pitch when clicked. It stays still until GameResumed copies SongVelocity into the live speed,
 * and GamePaused zeroes that speed and freezes its tweens, so the controller can stop and restart
 * every note at once.
 */
using UnityEngine;
using System;

public class FallingNote : MonoBehaviour {

    public TweenAlpha _alphaAnimation;
    public TweenScale _scaleAnimation;

    private float _songVelocity;
    public float SongVelocity
    {
        get { return _songVelocity; }
        set { _songVelocity = value; }
    }

    private float _distanceToFall;
    public float DistanceToFall
    {
        get { return _distanceToFall; }
        set { _distanceToFall = value; }
    }

    private PianoHeroNote.SongPitch _pitch;
    public PianoHeroNote.SongPitch Pitch
    {
        get { return _pitch; }
        set { _pitch = value; }
    }

    public Action<PianoHeroNote.SongPitch> NotePlayed;

    private float _currentGameVelocity;

    public void OnClick()
    {
        if( NotePlayed != null )
        {
            NotePlayed( _pitch );
        }
    }

    public void GamePaused()
    {
        _currentGameVelocity = 0;
        
        // Tweens are toggled only when both are assigned; if either is missing, neither is
        // touched.
        if( _alphaAnimation != null && _scaleAnimation != null )
        {
            _alphaAnimation.enabled = false;
            _scaleAnimation.enabled = false;
        }
    }

    public void GameResumed()
    {
        _currentGameVelocity = _songVelocity;

        if (_alphaAnimation != null && _scaleAnimation != null)
        {
            _alphaAnimation.enabled = true;
            _scaleAnimation.enabled = true;
        }
    }

	private void Start () {

        _alphaAnimation.ResetToBeginning();
        _alphaAnimation.Play( true );
	}
	
	private void Update () {

        // Speed scales with the fall distance, so a note covers DistanceToFall in 1/SongVelocity
        // seconds: distance 400 and velocity 5 move 40 units in a 0.02 s frame and take 0.2 s in
        // all.
        transform.localPosition -= new Vector3( 0.0f, _distanceToFall * Time.deltaTime * _currentGameVelocity, 0.0f ); 
	}
}
