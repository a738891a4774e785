/*
 * Runs a two-button alert that fades its NGUI panel in, waits for a press, then fades out and
 * closes. SetupPopup fills the labels, stores both callbacks, sets the background width and asks
 * for FadeIn. Update then advances whichever fade the state names on each frame. ChangeState only
 * accepts a move from None or WaitInput, so a request made during a fade is refused. The button
 * handlers use its result to decide whether to run their action. When fade-out finishes, state
 * goes back to None and the base Close is called.
 */
using UnityEngine;

public class AlertPopup : AbstractPopup 
{	
	public enum PopupState
	{
		FadeIn,
		FadeOut,
		WaitInput,
		None
	}
	
	public enum PopupSize
	{
		Base = 0,
		Big,
		Bigger
	}
	
	// Members
	private PopupState _state = PopupState.None;
	/// <summary>
	/// Last size applied; it starts at Base (0), so a first request for Base leaves the sprite
	/// width as set in the scene.
	/// </summary>
	private PopupSize _size;
	/// <summary>
	/// Seconds elapsed in the current fade; every accepted ChangeState resets it to zero.
	/// </summary>
	private float _currentTime;
	
	// Editable
	public float _fadeInTime;
	public AnimationCurve _fadeInCurve;
	public float _fadeOutTime;
	public AnimationCurve _fadeOutCurve;
	public UILabel _title;
	public UILabel _message;
	public AlertButton _leftButton;
	public AlertButton _rightButton;
	public UILabel _leftButtonText;
	public UILabel _rightButtonText;
	public Transform _backgroundAnchorTransform;
	public Transform _backgroundTransform;
	public Transform _leftButtonTransform;
	public Transform _rightButtonTransform;
	private System.Action _leftButtonAction;
	private System.Action _rightButtonAction;
	
	// Cache References
	private UIPanel _panel;
		
	void Awake()
	{
		_panel = gameObject.GetComponent<UIPanel>();
		// Alpha 0 keeps the popup invisible until the fade-in starts raising it.
		_panel.alpha = 0f;
		// Each assignment replaces any earlier handler on that button.
		_leftButton.GetComponent<AlertButton>().TouchNotification = LeftButtonHandler;
		_rightButton.GetComponent<AlertButton>().TouchNotification = RightButtonHandler;
	}
		
	void Update()
	{
		switch (_state)
		{
		// WaitInput and None do no per-frame work; only the two fades are driven by time.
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
	
	/// <summary>
	/// Init and Exit finish after one frame and do nothing else.
	/// </summary>
	public override System.Collections.IEnumerator Init () 
	{
		yield return null;
	}	
	
	public override System.Collections.IEnumerator Exit () 
	{
		yield return null;
	}
	
	private void LeftButtonHandler()	
	{
		// The action runs only if the state change is accepted, so a press during a fade does
		// nothing; the fade-out starts before the action is called.
		if (ChangeState(PopupState.FadeOut) && _leftButtonAction != null)
		{
			_leftButtonAction();
		}
	}
	
	private void RightButtonHandler()
	{
		if (ChangeState(PopupState.FadeOut) && _rightButtonAction != null)
		{
			_rightButtonAction();
		}
	}
	
	public void SetupPopup(string title, string message, string leftButtonText, string rightButtonText, System.Action leftAction, System.Action rightAction)	
	{
		// Same as the full overload with PopupSize.Base.
		SetupPopup(PopupSize.Base, title, message, leftButtonText, rightButtonText, leftAction, rightAction);
	}

	public void SetupPopup(PopupSize size, string title, string message, string leftButtonText, string rightButtonText, System.Action leftAction, System.Action rightAction)	
	{
		ConfigureSize(size);
		_title.text = title;
		_message.text = message;
		_leftButtonAction = leftAction;
		_rightButtonAction = rightAction;
		_leftButtonText.text = leftButtonText;
		_rightButtonText.text = rightButtonText;
		// If a fade is still running this is refused: the new texts show, but the fade is not
		// restarted.
		ChangeState(PopupState.FadeIn);
	}
	
	/// <summary>
	/// Any target is accepted from None or WaitInput, and the timer is reset; otherwise it returns
	/// false and leaves state and timer untouched.
	/// </summary>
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
		// The check comes before the increment, so the switch to WaitInput happens one frame after
		// the time passes the duration.
		if (_currentTime >= _fadeInTime)
		{
			_state = PopupState.WaitInput;
		}
		else
		{
			_currentTime += Time.deltaTime;
			// On the last step the fraction can pass 1 (for example 0.35/0.3), but Mathf.Lerp
			// clamps its t, so alpha stays within 0 to 1.
			float percent = _fadeInCurve.Evaluate(_currentTime/_fadeInTime);
			_panel.alpha = Mathf.Lerp(0f, 1f, percent);
		}
	}
	
	private void FadeOut()
	{
		if (_currentTime >= _fadeOutTime)
		{
			_state = PopupState.None;
			// State is already None when Close runs, so a later SetupPopup can start a new
			// fade-in.
			Close();
		}
		else
		{
			_currentTime += Time.deltaTime;
			float percent = _fadeOutCurve.Evaluate(_currentTime/_fadeOutTime);
			_panel.alpha = Mathf.Lerp(1f, 0f, percent);
		}
	}
	
	private void ConfigureSize(PopupSize size)
	{
		// Nothing happens when the size is unchanged; widths are sprite pixel widths.
		if (_size != size)
		{
			_size = size;
			switch(size)
			{
			case PopupSize.Base:
				_backgroundTransform.gameObject.GetComponent<UISprite>().width = 892;
				break;
			case PopupSize.Big:
				_backgroundTransform.gameObject.GetComponent<UISprite>().width = 1030;
				break;
			case PopupSize.Bigger:
				_backgroundTransform.gameObject.GetComponent<UISprite>().width = 1091;
				break;
			}
		}
	} 
}
