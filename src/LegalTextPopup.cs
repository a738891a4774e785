/*
 * Shows a legal or privacy text, chosen by _type, in a ScrollableText. One SetupPopup overload
 * takes agree and disagree callbacks and offers Accept and Decline buttons. The other overload has
 * no callbacks, shows a single OK button and lets the back button close the popup. Agree stores a
 * per-type counter in PlayerPrefs, then closes the popup, plays the select sound and fires the
 * callback.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LegalTextPopup : AbstractPopup
{
    public enum LegalTextType {Legal, LegalFortumoFr, Privacy};

	/// <summary>
	/// PlayerPrefs counters, each increased by one on every agreement to the legal text or the
	/// privacy text.
	/// </summary>
	public const string LegalTextAgreedKey = "LegalTextAgreed";
	public const string PrivacyTextAgreedKey = "PrivacyTextAgreed";

	public UIPanel                        _panel;
	public SettingsScreenBackButtonController _backButtonController;
	public Clickable                          _agreeButton;
	public Clickable                          _disagreeButton;

	public ScrollableText                     _scrollableText;

	public UILabel                            _agreeButtonLabel;
	public UILabel                            _disagreeButtonLabel;

	public TextAsset                       _legalTextFortumoFr;
	public TextAsset                       _legalTextMidaLia;
	public TextAsset                       _privactTextMidaLia;

	public LegalTextType                   _type;

	private Action                            OnAgree;
	private Action                            OnDisagree;

	public void SetupPopup(Action agreeCallback, Action disagreeCallback) {
		OnAgree    = agreeCallback;
		OnDisagree = disagreeCallback;

		// Each type maps to its own asset; the other overload repeats the same mapping.
		switch (_type) {
		
		case LegalTextType.Privacy:
			_scrollableText.Setup (_privactTextMidaLia);
			break;
		case LegalTextType.Legal:
			_scrollableText.Setup (_legalTextMidaLia);
			break;
		case LegalTextType.LegalFortumoFr:
			_scrollableText.Setup (_legalTextFortumoFr);
			break;

		}

		// For the remaining text type the labels and click handlers are left as they are.
		if (_type != LegalTextType.LegalFortumoFr) {
			_agreeButtonLabel.text    = LocationProvider.Instance.GetString("LegalTextAgreementAccept");
			_disagreeButtonLabel.text = LocationProvider.Instance.GetString("LegalTextAgreementDecline");

			_agreeButton.AddMethodToCallOnClick(Agree);
			_disagreeButton.AddMethodToCallOnClick(Disagree);
		}
	}

	public void SetupPopup() {
		OnAgree	   = null;
		OnDisagree = null;

		switch (_type) {
		
		case LegalTextType.Privacy:
			_scrollableText.Setup (_privactTextMidaLia);
			break;
		case LegalTextType.Legal:
			_scrollableText.Setup (_legalTextMidaLia);
			break;
		case LegalTextType.LegalFortumoFr:
			_scrollableText.Setup (_legalTextFortumoFr);
			break;
			
		}

		// Only this overload makes the back button visible and wires it to close; the callback
		// overload leaves it untouched.
		_backButtonController.SetAlpha(1);
		_backButtonController.SetTouchNotification (this.Close);
		
		if (_type != LegalTextType.LegalFortumoFr) {
			_agreeButtonLabel.text = LocationProvider.Instance.GetString("LegalTextAgreementOK");
		
			_agreeButton.AddMethodToCallOnClick(Agree);
			_disagreeButton.AddMethodToCallOnClick(Disagree);
			// The OK button reuses the agree button and its handler, so pressing OK also counts as
			// an agreement.
			_disagreeButton.gameObject.SetActiveRecursively(false);
		}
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
		string textKey = string.Empty;

		switch (_type) {
		
		case LegalTextType.Privacy:
			textKey = PrivacyTextAgreedKey;
			break;
		case LegalTextType.Legal:
			textKey = LegalTextAgreedKey;
			break;
			
		}

		// A stored 2 becomes 3; an absent key reads as 0, so the first agreement stores 1.
		int textAgreed = UnityEngine.PlayerPrefs.GetInt(textKey, 0);

		UnityEngine.PlayerPrefs.SetInt(textKey, ++textAgreed);
		UnityEngine.PlayerPrefs.Save();

		this.Close();
		
		if (AudioManager.Instance != null)
			AudioManager.Instance.Play("Select");
		
		OnAgree.Fire();
	}
}
