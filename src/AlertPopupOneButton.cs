/*
 * One-button version of the alert. It uses the same fade-in, wait, fade-out machine driven from
 * Update. SetupPopup fills the title, message and button label, stores one callback and requests
 * FadeIn. The button handler runs that callback only if the popup accepts the move to FadeOut.
 */
using UnityEngine;

public class AlertPopupOneButton : AbstractPopup {
	public enum PopupState
	{
		FadeIn,
		FadeOut,
		WaitInput,
		None
	}
	
	// Members
	private PopupState _state = PopupState.None;
	private float _currentTime;
	
	// Editable
	public float _fadeInTime;
	public AnimationCurve _fadeInCurve;
	public float _fadeOutTime;
	public AnimationCurve _fadeOutCurve;
	public UILabel _title;
	public UILabel _message;
	public AlertButton _button;
	public UILabel _buttonText;
	private System.Action _buttonAction;
	
	// Cache References
	private UIPanel _panel;
		
	void Awake()
	{
		_panel = gameObject.GetComponent<UIPanel>();
		_panel.alpha = 0f;
		_button.GetComponent<AlertButton>().TouchNotification = ButtonHandler;
	}
		
	void Update()
	{
		switch (_state)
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
	
	public override System.Collections.IEnumerator Init () 
	{
		yield return null;
	}	
	
	public override System.Collections.IEnumerator Exit () 
	{
		yield return null;
	}
	
	private void ButtonHandler()
	{
		// The action runs only when ChangeState accepts the move, so a press during a fade is
		// ignored.
		if (ChangeState(PopupState.FadeOut) && _buttonAction != null)
		{
			_buttonAction();
		}
	}
	
	public void SetupPopup(string title, string message, string buttonText, System.Action action)	
	{
		_title.text = title;
		_message.text = message;
		_buttonAction = action;
		_buttonText.text = buttonText;
		// Refused if a fade is already in progress; the labels still update.
		ChangeState(PopupState.FadeIn);
	}
	
	public bool ChangeState(PopupState state)
	{
		if (_state == PopupState.None || _state == PopupState.WaitInput)
		{
			_state = state;
			_currentTime = 0f;
			return true;
		}
		return false;
	}

	private void FadeIn()
	{
		// The popup becomes WaitInput one frame after the elapsed time reaches the fade-in
		// duration.
		if (_currentTime >= _fadeInTime)
		{
			_state = PopupState.WaitInput;
		}
		else
		{
			_currentTime += Time.deltaTime;
			float percent = _fadeInCurve.Evaluate(_currentTime/_fadeInTime);
			_panel.alpha = Mathf.Lerp(0f, 1f, percent);
		}
	}
	
	private void FadeOut()
	{
		if (_currentTime >= _fadeOutTime)
		{
			// State is reset to None before Close, so the popup can be set up and faded in again.
			_state = PopupState.None;
			Close();
		}
		else
		{
			_currentTime += Time.deltaTime;
			float percent = _fadeOutCurve.Evaluate(_currentTime/_fadeOutTime);
			_panel.alpha = Mathf.Lerp(1f, 0f, percent);
		}
	}
	
}
