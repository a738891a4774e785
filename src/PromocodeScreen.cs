/*
 * Popup for entering and redeeming a promo code, animated by a state machine driven from Update.
 * ChangeState starts a fade only from None or WaitInput and resets the timer. FadeIn advances the
 * timer each frame, evaluates its curve at elapsed time over duration, and applies that percent to
 * the back button, content panels, title and divider before settling in WaitInput. FadeOut mirrors
 * it and ends in None and Close. The redeem item's touch either shows an invalid-code alert or
 * shows a loading popup and sends the code for redemption.
 */
using UnityEngine;
using System.Collections;

public class PromocodeScreen : AbstractPopup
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

    public PromocodeScreenBackButtonController _backButtonController;
    public PromocodeScreenContentController _contentController;

    public UILabel _titleLabel;
    public UISprite _divisor;

    public ListItemPromocode _promocodeItem;
    public ListItemRedeemCode _redeemCodeItem;
	
    private void Awake()
    {
        _backButtonController = _backButtonController.GetComponent<PromocodeScreenBackButtonController>();
        _backButtonController.TouchNotification = CloseScreenHandler;
		
		_contentController = _contentController.GetComponent<PromocodeScreenContentController>();

        // The title and divider start transparent so the first FadeIn frame animates them up from
        // zero.
        _titleLabel.alpha = 0f;
        _divisor.alpha = 0f;

        if (LocationProvider.Instance != null)
        {
            _titleLabel.text = LocationProvider.Instance.GetString("PromocodeMenuTitle"); 
        }

        _redeemCodeItem.TouchNotification = RedeemCodeHandler;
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
	
    void CloseScreenHandler()
    {
        ChangeState(ScreenState.FadeOut);
    }

    void RedeemCodeHandler()
    {
        // A code that fails either check, not valid or empty, gets the same invalid-code alert.
        if (!_promocodeItem.IsValidCode() || !_promocodeItem.HasCode())
        {
            WindowsManager.Instance.ShowAlertPopupOneButton("PromocodeInvalidCodeTitle", 
                                                            "PromocodeInvalidCodeMsg", 
                                                            "OK",
                                                            null);
        }
        else
        {
            WindowsManager.Instance.ShowLoadingPopup();
            PromocodeUtils.RedeemCode(_promocodeItem.GetCodeText());
        }
    }
		
	/// <summary>
	/// Requests made during a fade are refused and return false, so a second close press mid-fade
	/// has no effect.
	/// </summary>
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
		// The completion check runs before deltaTime is added, so the last animated frame can pass
		// the duration. For example, at 0.45 s with a 0.15 s frame and a 0.5 s fade, the curve is
		// evaluated at 1.2; the next frame switches to WaitInput.
		if (_currentTime >= _fadeInTime)
		{
			_state = ScreenState.WaitInput;
		}
		else
		{			
			_currentTime += Time.deltaTime;
			float percent = _fadeInCurve.Evaluate(_currentTime / _fadeInTime);

            _backButtonController.FadeIn(percent);
            _contentController.FadeIn(percent);

            _titleLabel.alpha = Mathf.Lerp(0f, 1f, percent);
            _divisor.alpha = Mathf.Lerp(0f, 1f, percent);
		}
	}

    private void FadeOut()
    {
        if (_currentTime >= _fadeOutTime)
        {
			// The state returns to None before Close, so ChangeState would accept a new transition
			// afterwards.
			_state = ScreenState.None;
			Close();
        }
        else
        {
			_currentTime += Time.deltaTime;			
			float percent = _fadeOutCurve.Evaluate(_currentTime / _fadeOutTime);
			
			_backButtonController.FadeOut(percent);
			_contentController.FadeOut(percent);
			
			_titleLabel.alpha = Mathf.Lerp(1f, 0f, percent);
			_divisor.alpha = Mathf.Lerp(1f, 0f, percent);
        }
    }	
}
