/*
 * Fades a popup panel in and out, with curves evaluated each frame. Show and Hide set the state,
 * and Update advances it. After fading in, the popup waits in WaitInput until Hide is called;
 * after fading out, it closes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingPopup : AbstractPopup
{
    private float _currentTime = 0;
    private PopupState _state = PopupState.None;

    public float _fadeInTime;
    public AnimationCurve _fadeInCurve;

    public float _fadeOutTime;
    public AnimationCurve _fadeOutCurve;

    private UIPanel _panel;
    
    public enum PopupState
    {
        FadeIn,
        FadeOut,
        WaitInput,
        None
    };

    void Awake()
    {           
        _panel = gameObject.GetComponent<UIPanel>();
        // The panel starts invisible, so the first visible frame comes from the fade-in.
        _panel.alpha = 0;
    }

    void Update()
    {
        switch(_state)
        {
            case PopupState.FadeIn:
                FadeIn();
                break;
            case PopupState.FadeOut:            
                FadeOut();
                break;
            case PopupState.WaitInput:
                break;
        }
    }                    

    public override IEnumerator Init()
    {
        yield return null;
    }

    public override IEnumerator Exit()
    {       
        yield return null;
    }            
            
    public void Show()
    {
        ChangeState(PopupState.FadeIn);
    }

    public void Hide()
    {
        ChangeState(PopupState.FadeOut);
    }
    
    /// <summary>
    /// Any state is accepted and the timer restarts. Hide during a fade-in therefore begins the
    /// fade-out from full alpha.
    /// </summary>
    public void ChangeState(PopupState state)
    {
        _state = state;
        _currentTime = 0;
    }

    private void FadeIn()
    {
        if(_currentTime >= _fadeInTime)
        {       
            _state = PopupState.WaitInput;

            return;
        }

        _currentTime += Time.deltaTime;

        float percent = _fadeInCurve.Evaluate(_currentTime / _fadeInTime);

        _panel.alpha = Mathf.Lerp(0, 1, percent);
    }

    private void FadeOut()
    {
        // Once the fade-out time has elapsed, the state resets to None before Close runs, so
        // Update does nothing more.
        if(_currentTime >= _fadeOutTime)
        {       
            _state = PopupState.None;
            Close();
            
            return;
        }

        _currentTime += Time.deltaTime;

        float percent = _fadeOutCurve.Evaluate(_currentTime / _fadeOutTime);

        _panel.alpha = Mathf.Lerp(1, 0, percent);
    }    
}
