/*
 * Shows the data-use policy popup. SetupPopup fills the text, title and button labels from the
 * text asset and localisation, wires the buttons, and stores the caller's agree and disagree
 * callbacks together with the location it was opened from. Agree records consent in PlayerPrefs
 * according to that location, then closes the popup, plays the select sound and fires the agree
 * callback. ClickHere logs an analytics event and opens the policy page in the browser. SetupPopup
 * must run before any button is clicked, because the handlers use the stored callbacks and
 * location.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataUseTextPopup : AbstractPopup {
	/// <summary>
	/// PlayerPrefs key holding a counter that grows by one each time the user agrees from the video
	/// download location.
	/// </summary>
	public const string DataUseTextAgreedKey = "DataUseTextAgreed";
    /// <summary>
    /// PlayerPrefs key set to 1 once the user agrees from the intro.
    /// </summary>
    public const string DataUseTextAgreedIntroKey = "DataUseTextAgreedIntro";

	private const string MessageKey            = "WifiOffMessageKey";

	public UIPanel                        _panel;
	public SettingsScreenBackButtonController _backButtonController;
    public Clickable                          _agreeButton;
    public Clickable                          _disagreeButton;
    public Clickable                          _clickHereButton;

    public UILabel                            _text;
    public UILabel                            _title;
    public UILabel                            _agreeButtonLabel;
    public UILabel                            _disagreeButtonLabel;

	public TextAsset                       _dataUseTextMidaLia;

	private Action                            OnAgree;
	private Action                            OnDisagree;
	private DataUseHelper.DataUseLocation     _dataUseLocation;	

	public void SetupPopup(Action agreeCallback, Action disagreeCallback, DataUseHelper.DataUseLocation location) {
		OnAgree    = agreeCallback;
		OnDisagree = disagreeCallback;
		_dataUseLocation = location;

		// The body text comes straight from this asset; unlike the title and the button labels, it
		// is not looked up through LocationProvider.
		_text.text = _dataUseTextMidaLia.text;

		_backButtonController.SetAlpha(1);
        _backButtonController.SetTouchNotification(this.Close);

        if(location == DataUseHelper.DataUseLocation.Intro)
        {
            _backButtonController.SetAlpha(0);
        }

		_title.text = LocationProvider.Instance.GetString ("SettingsMenuItemDataPolicy");
		
		_agreeButtonLabel.text    = LocationProvider.Instance.GetString("LegalTextAgreementAccept");
		_disagreeButtonLabel.text = LocationProvider.Instance.GetString("LegalTextAgreementDecline");

		_agreeButton.AddMethodToCallOnClick(Agree);
		_disagreeButton.AddMethodToCallOnClick(Disagree);
		// Only the agree button stays active, so the popup can be left by agreeing or, when it is
		// on, by the back button.
		_disagreeButton.gameObject.SetActiveRecursively(false);

        // For any location other than None the back button object is switched off as well, so only
        // popups opened with None can be left through it.
        if (location != DataUseHelper.DataUseLocation.None)
        { 
            _backButtonController.gameObject.SetActiveRecursively(false);
        }
        
        _clickHereButton.AddMethodToCallOnClick(ClickHere);
	}

	#region Implemented Methods
	public override IEnumerator Init()
	{
		 yield return(null);
	}
	
	public override IEnumerator Exit()
	{
		 yield return(null);
	}
    #endregion

	public void Disagree ()
	{
		this.Close();

		if (AudioManager.Instance != null)
			AudioManager.Instance.Play("Select");
		
		OnDisagree.Fire();
	}
	
	public void Agree ()
	{
        // Intro stores a fixed flag and DownloadVideo counts agreements; any other location stores
        // nothing before closing.
        if(_dataUseLocation == DataUseHelper.DataUseLocation.Intro)
        {
            UnityEngine.PlayerPrefs.SetInt(DataUseTextAgreedIntroKey, 1);
            UnityEngine.PlayerPrefs.Save();
        }
        else if(_dataUseLocation == DataUseHelper.DataUseLocation.DownloadVideo)
        {
			int textAgreed = UnityEngine.PlayerPrefs.GetInt(DataUseTextAgreedKey, 0);

			UnityEngine.PlayerPrefs.SetInt(DataUseTextAgreedKey, ++textAgreed);
			UnityEngine.PlayerPrefs.Save();
		}

		this.Close();
		
		if (AudioManager.Instance != null)
			AudioManager.Instance.Play("Select");
		
		OnAgree.Fire();
	}

    public void ClickHere()
    {
        AnalyticsManager.Instance.LogEvent("Aqui link clicked in Data Usage popup", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
        
        Application.OpenURL("http://m.mx.example/data_policy_kids_mx");
    }
}
