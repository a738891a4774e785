/*
 * Settings popup faded with the same state machine: Update runs FadeIn or FadeOut according to the
 * state, and ChangeState accepts a new state only from None or WaitInput. The back button's
 * callback requests FadeOut and, only if that request is accepted, tells the window manager to
 * hide the settings screen. The whole screen fades through one panel's alpha, and FadeOut ends by
 * returning to None and calling Close.
 */
using UnityEngine;
using System.Collections;

public class SettingsScreen : AbstractPopup
{
    public enum ScreenState
    {
        FadeIn,
        FadeOut,
        WaitInput,
        None
    }
	
	private ScreenState _state = ScreenState.None;
	
	private float _currentTime = 0.0f;

    public float _fadeInTime = 0.5f;
    public AnimationCurve _fadeInCurve;
		
	public float _fadeOutTime = 0.5f;
    public AnimationCurve _fadeOutCurve;

    public SettingsScreenBackButtonController _backButtonController;
    public SettingsScreenContentController _contentController;

    public UILabel _titleLabel;
    public UIPanel _panel;

    private void Awake()
    {
        _backButtonController = _backButtonController.GetComponent<SettingsScreenBackButtonController>();
        _backButtonController.SetTouchNotification(CloseSettingsHandler);

        _contentController = _contentController.GetComponent<SettingsScreenContentController>();

        if (LocationProvider.Instance != null)
        {
            _titleLabel.text = LocationProvider.Instance.GetString("SettingsMenuItemMenuTitle");
        }
    }

    private void Update()
    {
		switch (_state)
        {
			case ScreenState.FadeIn:				
				FadeIn();
				break;
				
			case ScreenState.FadeOut:				
				FadeOut();
				break;
				
			case ScreenState.WaitInput:
				break;
        }
    }
	
	public override IEnumerator Init ()
	{
		yield return null;
	}
	
    public override IEnumerator Exit()
	{
		yield return null;
	}
	
    void CloseSettingsHandler ()
    {
        // A close request during a fade is refused, so the hide call goes out at most once per
        // accepted close.
        if (ChangeState(ScreenState.FadeOut))
        {
            WindowsManager.Instance.HideSettingsScreen();
        }
    }
	
	public bool ChangeState (ScreenState state)
    {
		if (_state == ScreenState.None || _state == ScreenState.WaitInput)
		{
			_state = state;
			_currentTime = 0.0f;
			return true;
		}
		return false;
	}
	
	private void FadeIn ()
    {
		if (_currentTime >= _fadeInTime)
		{
			_state = ScreenState.WaitInput;
		}
		else
		{
            // _currentTime is exactly zero only on the first FadeIn frame after ChangeState, so
            // the list's scroll position is reset once per fade-in.
            if (_currentTime == 0.0f)
            {
                _contentController.ResetListDraggablePanelPosition();
            }

			_currentTime += Time.deltaTime;
			float percent = _fadeInCurve.Evaluate(_currentTime / _fadeInTime);
			
            _panel.alpha = Mathf.Lerp(0f, 1f, percent);
		}
	}

    private void FadeOut()
    {
        if (_currentTime >= _fadeOutTime)
        {
			_state = ScreenState.None;
			Close();
        }
        else
        {
			_currentTime += Time.deltaTime;			
			float percent = _fadeOutCurve.Evaluate(_currentTime / _fadeOutTime);
			
			_panel.alpha = Mathf.Lerp(1f, 0f, percent);
        }
    }	
}
