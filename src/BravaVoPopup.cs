/*
 * Popup that fades an NGUI panel in, waits for the back or store button, and fades out before
 * closing. Update runs the fade that matches the state, and ChangeState selects that state;
 * nothing here starts the fade-in, so a caller sets FadeIn.
 */
using System.Collections;

using UnityEngine;

public class BravaVoPopup : AbstractPopup
{
    public enum ScreenState
    {
        FadeIn,
        FadeOut,
        WaitInput,
        None,
    }

    #region Private variables
    private ScreenState _state = ScreenState.None;
    private float _currentTime;
    #endregion

    #region Public properties
    public float _fadeInTime;
    public AnimationCurve _fadeInCurve;

    public float _fadeOutTime;
    public AnimationCurve _fadeOutCurve;

    public Clickable _backButton;
    public Clickable _goToBravaVoButton;

    public UIPanel _panel;
    #endregion

    void Awake()
    {
        this._backButton.AddMethodToCallOnClick(this.ClosePopupHandler);
        this._goToBravaVoButton.AddMethodToCallOnClick(this.GoToBravaVo);
    }

    private void Update()
    {
        switch (this._state)
        {
            case ScreenState.FadeIn:
                FadeIn();
                break;
            case ScreenState.FadeOut:
                FadeOut();
                break;
            case ScreenState.WaitInput:
                // do nothing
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

    private void ClosePopupHandler()
    {
        ChangeState(ScreenState.FadeOut);
    }

    private void GoToBravaVo()
    {
        Application.OpenURL("market://details?id=com.example.kidsapp");
    }

    public bool ChangeState(ScreenState state) 
    {
        // Changes are accepted only when idle or waiting, so a back press during a fade is
        // rejected and returns false.
        if (_state == ScreenState.None || _state == ScreenState.WaitInput)
        {
            _state = state;
            _currentTime = 0;
            return true;
        }

        return false;        
    }

    #region Fade functions
    private void FadeIn()
    {
        // A zero fade time ends at once without dividing; otherwise e.g. fadeInTime 0.5 after 0.25
        // s evaluates the curve at 0.5. Mathf.Lerp clamps its factor, so even an overshooting last
        // frame gives an alpha between 0 and 1.
        if (_currentTime >= _fadeInTime)
        {
            _state = ScreenState.WaitInput;
            return;
        }

        _currentTime += Time.deltaTime;
        float alphaValue = _fadeInCurve.Evaluate(_currentTime / _fadeInTime);
        _panel.alpha = Mathf.Lerp(0f, 1f, alphaValue);
    }

    private void FadeOut()
    {
        if (_currentTime >= _fadeOutTime)
        {
            // The state returns to None before Close, so a later ChangeState is accepted again.
            _state = ScreenState.None;
            Close();
            return;
        }

        _currentTime += Time.deltaTime;
        float alphaValue = _fadeOutCurve.Evaluate(_currentTime / _fadeOutTime);
        _panel.alpha = Mathf.Lerp(1f, 0f, alphaValue);
    }
    #endregion
}
