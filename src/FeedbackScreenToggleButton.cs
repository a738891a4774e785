/*
 * A rating button built on ToggleButton. A touch can only switch it on, and it reports its
 * _identifier to its owner. It can also play a glow, driven from Update: a cross-fade from the off
 * sprite to the on sprite and back, timed by two curves. At the peak of the glow it raises
 * GlowAnimationMiddleWarning, which lets an owner start the next button's glow.
 */
using System;
using UnityEngine;

public class FeedbackScreenToggleButton : ToggleButton
{
    public enum GlowState { GlowIn, GlowOut, Glowed, None };

    public int _identifier;

    // Glow In
    public float _glowInTime;
    public AnimationCurve _glowInCurve;
    
    // Glow Out
    public float _glowOutTime;
    public AnimationCurve _glowOutCurve;

    public Action<int> TouchNotification;
    public Action GlowAnimationMiddleWarning;

    private GlowState _state = GlowState.None;
    private float     _currentTime;

    #region Unity Methods
    private void Awake()
    {
        // The base class calls this on release, after it has already flipped CurrentState.
        _touchNotification = TouchNotificationHandler;
    }

    private void Update()
    {
        switch (_state)
        {
            case GlowState.GlowIn: GlowIn(); break;
            case GlowState.GlowOut: GlowOut(); break;
        }
    }
    #endregion
    
    private void TouchNotificationHandler()
    {
        // A tap on a button that is already on flips it off in the base, so it is switched
        // straight back on and nothing is reported. A tap on an off button reports its identifier,
        // unless a glow is running.
        if (!CurrentState)
        {
            CurrentState = true;
        }
        else if( _state == GlowState.None && TouchNotification != null)
        {
            if (AudioManager.Instance != null)
                AudioManager.Instance.Play("Select");

            TouchNotification(_identifier);
        }
    }

    public bool ChangeState(GlowState state)
    {
        if (_state == GlowState.None || _state == GlowState.Glowed)
        {
            _state = state;
            _currentTime = 0;

            return true;
        }

        return false;
    }

    public void Glow()
    {
        ChangeState(GlowState.GlowIn);
    }

    private void GlowIn()
    {
        if (_currentTime >= _glowInTime)
        {
            _state = GlowState.Glowed;

            if (GlowAnimationMiddleWarning != null)
                GlowAnimationMiddleWarning();

            _disabled.gameObject.active = false;
            
            // Accepted because the state is now Glowed; this restarts the timer for the fade back.
            ChangeState( GlowState.GlowOut );
        }
        else
        {
            if(_currentTime == 0)
            {
                _enabled.gameObject.active = true;
                _enabled.alpha             = 0;
            }

            _currentTime += Time.deltaTime;

            float t           = _glowInCurve.Evaluate(_currentTime / _glowInTime);

            _enabled.alpha    = Mathf.Lerp(  0, 1,  t );
            _disabled.alpha   = Mathf.Lerp(  1, 0,  t );
        }
    }

    private void GlowOut()
    {
        if (_currentTime >= _glowOutTime)
        {
            _enabled.gameObject.active = false;
            // The on sprite is hidden with full alpha restored, so a later CurrentState change
            // shows it normally.
            _enabled.alpha             = 1;

            _state = GlowState.None;
        }
        else
        {
            if(_currentTime == 0)
            {
                _disabled.gameObject.active = true;
                _disabled.alpha             = 0;
            }

            _currentTime += Time.deltaTime;

            float t           = _glowOutCurve.Evaluate(_currentTime / _glowOutTime);

            _enabled.alpha    = Mathf.Lerp(   1, 0,   t );
            _disabled.alpha   = Mathf.Lerp(   0, 1,   t );
        }
    }
}
