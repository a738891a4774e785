/*
 * Fills the white popup's title, messages and restore text from a ShowWhiteSubscriptionPopupAction
 * and adds two extra links. The terms link opens the legal text popup without closing this one,
 * and the no-show-again link, wired only when the popup was opened from "Init", stores a
 * PlayerPrefs flag and closes through the normal close handler.
 */
using System;
using Syvelix.BravaVo;
using UnityEngine;

public class SubscriptionPopupWhite : SubscriptionPopup
{
    public WhiteTemplateComponents _layoutComponents;
    public Clickable _termsAndConditions;
    public Clickable _noShowAgain;

    public UILabel _textNoShow;


    #region implemented abstract members of SubscriptionPopup

    protected override void SetupTexts() {

        var action = _showSubscriptionPopupAction as ShowWhiteSubscriptionPopupAction;

        var subtitle = action.Message1;

        Debug.Log ("Message1:" + action.Message1 + "subtitle:" + subtitle);

        Debug.Log ("Message2:" + (string.IsNullOrEmpty(action.Message2) ? string.Empty : "\n" + action.Message2));

        _layoutComponents.Title.text = action.Title;
        _layoutComponents.Text01.text = action.Message1;

        // Text02 is optional in the layout; without it Message2 is not shown.
        if(_layoutComponents.Text02 != null) {
            _layoutComponents.Text02.text = action.Message2;
        }

        _layoutComponents.RestoreText.text = action.RestoreButtonText;

        Debug.Log ("SubscriptionUtils.Origin: " + SubscriptionUtils.Origin);
    }

    protected override void SetupImages() {
        _layoutComponents.SetupContentImage();
    }

    protected override void SetupCustomButtons() {
        if (_termsAndConditions != null) {
            _termsAndConditions.AddMethodToCallOnClick(TermsAndConditionsCallback);
        }

        if (_noShowAgain != null) {
            // Outside the Init origin the link gets no handler and its label is cleared, so it
            // cannot be used.
            if (SubscriptionUtils.Origin.Equals ("Init")) {
                _noShowAgain.AddMethodToCallOnClick (NoShowAgainCallback);
            } else {
                _textNoShow.text = string.Empty;
            }
        }
    }

    protected void TermsAndConditionsCallback() {
        // Acts only while waiting for input; the sound plays only when an AudioManager instance
        // exists.
        if(_state == ScreenState.WaitInput) {
            AnalyticsManager.Instance.LogEvent("Already terms and conditions on popup link clicked");

            if(AudioManager.Instance != null) {
                AudioManager.Instance.Play("Select");
            }

            // Open the legal text popup
            WindowsManager.Instance.ShowLegalTextInformationPopup();
        }
    }

    protected void NoShowAgainCallback() {

        if(_textNoShow != null) {
            _textNoShow.color = Color.red;
        }

        // Stores 1 under the NoShowAgain key before the animated close.
        PlayerPrefs.SetInt ("NoShowAgain", 1);
        ClosePopupHandler();
    }
    #endregion
}

/// <summary>
/// Serializable so the label and image references can be assigned in the inspector.
/// </summary>
[Serializable]
public class WhiteTemplateComponents
{
    public UILabel _title;
    public UILabel _text01;
    public UILabel _text02;
    public UILabel _restoreText;

    public GameObject _imageAnchor;
    public UISprite _image02;

    public UILabel Title { get { return _title; } }
    public UILabel Text01 { get { return _text01; } }
    public UILabel Text02 { get { return _text02; } }
    public UILabel RestoreText { get { return _restoreText; } }

    public void SetupContentImage()
    {
        UISprite texture = ContentTextureManager.GetWhiteSubscriptionPopupContentTexture();
    }
}
