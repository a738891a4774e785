/*
 * Shows a language-specific popup once the world has started. Portuguese system languages get the
 * BR controller and others the EN one, and showing a popup writes a PlayerPrefs flag. Awake reads
 * that flag into _showPopup and then sets it to false. Start waits six seconds and reads a terms
 * counter.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Syvelix.BravaVo;

public class PopupManager : MonoBehaviour {
	
	public PopupController _popupcontrollerBR;
	public PopupController _popupcontrollerEN;
	
	public GameObject termsDialog;
	
	public int maxTermsOfService = 3;
	
	private bool _showPopup = false;
	
	// Use this for initialization
	void Awake () {
	
		_showPopup = PlayerPrefs.GetInt("PopupShown", 0) == 0;
		_showPopup = false;
	}
	
	// Use this for initialization
	IEnumerator Start () {
		
		yield return new WaitForSeconds(6.0f);
		
			int timesShown = PlayerPrefs.GetInt("TermsOfServiceOK", 0);
			if (timesShown < maxTermsOfService)
			{
			}
	}
	
	// Update is called once per frame
	void Update () {
		if (_showPopup && WorldManager.WorldStarted()) {
			// Cleared first so the popup shows at most once per run.
			_showPopup = false;
			string language = Application.systemLanguage.ToString();
			if(!string.IsNullOrEmpty(language))
				{
					// The language comes from the SystemLanguage enum name, so the substring test
					// matches its Portuguese entry.
					if(language.Contains("Portuguese"))
					{
						Show(false);
					}
				else{
					Show(true);
				}
				}
		}
	}
	
	
	public void Show(bool en)
	{
		if(en)
		{
			_popupcontrollerEN.gameObject.SetActiveRecursively(true);
		}
		else
		{
			_popupcontrollerBR.gameObject.SetActiveRecursively(true);
		}
		PlayerPrefs.SetInt("PopupShown", 1);
		PlayerPrefs.Save();
	}
}
