/*
 * Runs the feedback form: two rating items, an email and comment item, and a send button, on a
 * panel that Update fades in and out through a small state machine. ChangeState accepts a new
 * state only while the screen is idle or waiting for input, so a fade runs to its end before
 * another can start, and the fade-out ends by closing the popup. Sending requires both ratings
 * and, when a comment was typed, a valid email; it then submits the fields and may ask for a store
 * rating. Closing with the X button submits whatever was filled in.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FeedbackScreen : AbstractPopup
{
    private const string RatingURL     = "https://play.google.com/store/apps/details?id=com.syvelix.ideiaskids";

    public enum ScreenState     { FadeIn, FadeOut, WaitInput, None };

	public float _fadeInTime;
	public AnimationCurve _fadeInCurve;
    public float _fadeOutTime;
	public AnimationCurve _fadeOutCurve;

    public FeedbackScreenBackButtonController _backButtonController;
    public FeedbackScreenContentController    _contentController;

    public UILabel _titleLabel;
    public UIScrollView _contentList;

    public ListItemAvaliation     _likeAppItem;
    public ListItemAvaliation     _recommendUsItem;

    public ListItemEmail          _emailItem;
    public ListItemSendFeedback   _sendItem;

    public UIPanel  _panel;

    private ScreenState _state = ScreenState.None;
    private float       _currentTime;

    private void Awake()
    {
        _backButtonController   = _backButtonController.GetComponent<FeedbackScreenBackButtonController>();
        _backButtonController.TouchNotification = CloseScreenHandler;

        _contentController = _contentController.GetComponent<FeedbackScreenContentController>();

        _panel.alpha = 0;

        if (LocationProvider.Instance != null)
        {
            _titleLabel.text = LocationProvider.Instance.GetString("FeedbackMenuTitle");
        }

        // When the like-app item's buttons finish glowing, the recommend item's buttons glow next
        // if that item still has no rating.
        _likeAppItem.GlowButtonsEnded       = GlowRecommendButtonsHandler;
        _sendItem.TouchNotification         = SendFeedbackToSyvelixHandler;
    }

    private void Update()
	{
		// Do state operation
		switch(_state)
		{
            case ScreenState.FadeIn:        FadeIn();        break;
            case ScreenState.FadeOut:       FadeOut();       break;
		}
    }

    public override IEnumerator Init()
    {
        yield return null;
    }

    public override IEnumerator Exit()
    {
        yield return(null);
    }

    private void CloseScreenHandler()
    {
        this.SendFeedbackToSyvelix("From_X_Button");
        ChangeState(ScreenState.FadeOut);
    }

    private void SendFeedbackToSyvelixHandler()
    {
        // Both ratings are required. The list scrolls back to its start so the items are visible,
        // and only the first unrated item glows; if that is the like-app item, the recommend item
        // follows through GlowButtonsEnded.
        if (!_likeAppItem.HasAvaliation() || !_recommendUsItem.HasAvaliation())
        {
            _contentList.ResetPosition();

            if (LocationProvider.Instance != null)
            {
                WindowsManager.Instance.ShowInformationPopup(LocationProvider.Instance.GetString("FeedbackWarningFields"), 2, true);
            }

            if (!_likeAppItem.HasAvaliation())
            {
                _likeAppItem.GlowButtons();
            }
            else if(!_recommendUsItem.HasAvaliation())
            {
                _recommendUsItem.GlowButtons();
            }
        }
        else if(_emailItem.HasComment() && (! _emailItem.IsValidEmail()))
        {
            // The email is checked only when a comment was written. The callbacks are passed in
            // the same order as the No and Yes labels: No sends anyway, while Yes puts focus on
            // the email field so it can be corrected.
            WindowsManager.Instance.ShowAlertPopup(AlertPopup.PopupSize.Big, "FeedbackInvalidEmailTitle", "FeedbackInvalidEmailMsg", "No",  "Yes", CloseAndAskForRate, InvalidEmailYesAction);
        }
        else
        {
            CloseAndAskForRate();
        }
    }

    private void GlowRecommendButtonsHandler()
    {
        if(! _recommendUsItem.HasAvaliation())
        {
            _recommendUsItem.GlowButtons();
        }
    }

    public bool ChangeState(ScreenState state)
	{
		// Always ignore changes when there is some work to do
		// Not interrupting nothing to do until we change the 
		// code to handle the state dependence control
		if(_state == ScreenState.None || _state == ScreenState.WaitInput)
		{
			_state       = state;
			_currentTime = 0;

		    return true;
		}

		return false;
	}

	private void FadeIn()
	{
		// t runs from 0 to 1 over _fadeInTime. For example, with _fadeInTime 0.5 and 0.1 s frames,
		// the second frame evaluates the curve at 0.4. On the first frame, while _currentTime is
		// still 0, the list is also reset to its start position.
		if(_currentTime >= _fadeInTime) {
			_state = ScreenState.WaitInput;
		}
		else {
            if ( _currentTime == 0 )
            {
                _contentController.ResetListDraggablePanelPosition();
            }

            _currentTime += Time.deltaTime;

			float t = _fadeInCurve.Evaluate(_currentTime / _fadeInTime);
			_panel.alpha = Mathf.Lerp(0, 1, t);
		}
	}

    private void FadeOut()
	{
		// The state returns to None before Close, so the screen is idle again and a later
		// ChangeState is accepted.
		if(_currentTime >= _fadeOutTime) {
			_state = ScreenState.None;

            Close();
		}
		else {
			_currentTime += Time.deltaTime;

			float t = _fadeOutCurve.Evaluate(_currentTime / _fadeOutTime);
			_panel.alpha = Mathf.Lerp(1, 0, t);
		}
	}

    private void SendFeedbackToSyvelix(string extraInfo)
    {
        // Nothing is sent while every field is unrated or still shows its placeholder, as when an
        // untouched form is closed.
        if(AnyFieldHasContent())
        {
            Debug.Log(" **** Sending this FEEDBACK to Syvelix: " + extraInfo);
            Feedback.Send(_likeAppItem.Avaliation, _recommendUsItem.Avaliation, _emailItem.GetEmailText(), _emailItem.GetCommentText(), extraInfo);
        }
    }

    private void CloseAndAskForRate()
    {
        this.SendFeedbackToSyvelix("From_Send_Button");
        ChangeState(ScreenState.FadeOut);

        // The prompt needs a rating sum of at least 9: 5 and 4 asks, but 4 and 4 does not. It
        // keeps appearing until the user declines it once.
        int ratingSum = _likeAppItem.Avaliation + _recommendUsItem.Avaliation;

        if (ratingSum >= 9 && PlayerPrefs.GetInt("NeverShowRateAgain", 0) == 0)
        {
            WindowsManager.Instance.ShowAlertPopup(AlertPopup.PopupSize.Bigger, "RatingTitle", "RatingMsg", "RatingNo", "RatingYes", RatingNoAction, RatingYesAction);
        }
    }

    private void InvalidEmailYesAction()
    {
        _emailItem.SetFocus();
    }
    
    /// <summary>
    /// Accepting opens the store page but stores nothing, so the prompt can appear again after
    /// later high ratings; only declining stops it.
    /// </summary>
    private void RatingYesAction()
    {
        Application.OpenURL(RatingURL);
    }
    
    private void RatingNoAction()
    {
        this.NeverShowRateAgain();
    }

    private void NeverShowRateAgain()
    {
        PlayerPrefs.SetInt("NeverShowRateAgain", 1);
        PlayerPrefs.Save();
    }

    private bool AnyFieldHasContent()
    {
        return (_likeAppItem.HasAvaliation() ||
                _recommendUsItem.HasAvaliation() ||
                _emailItem.HasComment() ||
                _emailItem.HasEmail());
    }
}
