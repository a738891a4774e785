/*
 * Creates popups and screens in front of the camera and keeps a stack of the ones that block
 * input. Each public Show or Create method picks a prefab, often blue or orange by the flow
 * template, and passes it to ShowPopup. It then configures the popup that comes back. ShowPopup
 * instantiates a WindowWrapper, places it relative to the current top of the stack and parents a
 * fresh popup inside it. Blocking popups go on _windowsList, turn off dragging in WorldManager and
 * WagonManager, and are opened with ClosePopup as their callback; dragging comes back once
 * ClosePopup empties the list. The loading, settings and promocode screens are kept in fields so
 * their Hide methods can reach them later.
 */
using UnityEngine;
using System.Collections.Generic;
using Syvelix.BravaVo;

public class WindowsManager : MonoBehaviour
{
    /// <summary>
    /// Camera that window placement is measured from; its orthographicSize also scales every
    /// wrapper, so it must be assigned before any popup is shown.
    /// </summary>
    public Camera _camera;
    /// <summary>
    /// Container prefab instantiated once per popup; it must carry a WindowWrapper component with a
    /// WindowHolder, which becomes the parent of the popup's own instance.
    /// </summary>
    public WindowWrapper _windowWrapperPrefab;

    /// <summary>
    /// The popup prefab fields below are instantiated through ShowPopup, and each must carry the
    /// component type that its Show or Create method asks for with GetComponent, or the call fails
    /// before anything is shown.
    /// </summary>
    public GameObject _subscriptionPopupWhitePrefab;
    public GameObject _subscriptionPopupPurplePrefab;
    public GameObject _subscriptionPopupOrangePrefab;
    public GameObject _subscriptionPopupOrangeGooglePlayPrefab;
    public GameObject _subscriptionPopupOrangeFortumoPrefab;

    public GameObject _informationPopupPrefab;
    public GameObject _informationTimerPopupPrefab;
    public GameObject _alertPopupPrefab;
    public GameObject _alertPopupOneButtonPrefab;
    public GameObject _loadingPopupPrefab;
    public GameObject _settingsScreenPrefab;
    public GameObject _feedbackScreenPrefab;
    public GameObject _promocodeScreenPrefab;
    public GameObject _loadNewDataScreenPrefab;
    public GameObject _legalTextPopupPrefab;
    public GameObject _dataUseTextPopupPrefab;
    public GameObject _carrierBillingStartPopupPrefab;

    /// <summary>
    /// Unlike the other prefab fields, the blue phone input entry is read as a
    /// ProductPrefabLinkTool, and the popup that gets shown is the one that tool links to.
    /// </summary>
    public GameObject _carrierBillingPhoneInputBluePopupPrefab;
    public GameObject _carrierBillingPhoneInputOrangePopupPrefab;
    public GameObject _carrierBillingPinInputBluePopupPrefab;
    public GameObject _carrierBillingPinInputOrangePopupPrefab;
    public GameObject _carrierBillingPinNotReceivedOrangePopup;
    public GameObject _carrierBillingSuccessBluePopupPrefab;
    public GameObject _carrierBillingSuccessOrangePopupPrefab;

    public GameObject _blueAlertPopupOneButtonPrefab;
    public GameObject _orangeAlertPopupOneButtonPrefab;

    public GameObject _waitingBluePopupPrefab;
    public GameObject _waitingOrangePopupPrefab;

    public GameObject _optInBluePopupPrefab;
    public GameObject _optInOrangePopupPrefab;

    public GameObject _messagePopupPrefab;
    public GameObject _subscriptionConfirmationBluePopup;
    public GameObject _subscriptionConfirmationOrangePopup;

    public GameObject _parentalGateBluePopupPrefab;

    public GameObject _fortumoFRSuccessBluePopupPrefab;
    public GameObject _fortumoFRInfoServicePrefab;
    public GameObject _fortumoFRCancelInfoPrefab;
	public GameObject _fortumoFRSettingsScreenPrefab;

    public GameObject _bravaVoPopupPrefab;
    public GameObject _bravaVoCoPopupPrefab;

    /// <summary>
    /// Live loading popup, or null when none is shown; ShowLoadingPopup uses it to allow only one
    /// at a time, and HideLoadingPopup clears it.
    /// </summary>
    private LoadingPopup _loadingPopupInstance = null;
    /// <summary>
    /// Most recently shown settings screen, kept so HideSettingsScreen can fade it out; a second
    /// ShowSettingsScreen call overwrites it without hiding the first.
    /// </summary>
    private SettingsScreen _settingsScreenInstance = null;
    /// <summary>
    /// Most recently shown promocode screen, tracked the same way as the settings screen for
    /// HidePromocodeScreen.
    /// </summary>
    private PromocodeScreen _promocodeScreenInstance = null;
    /// <summary>
    /// Stack of wrappers for blocking popups only, oldest first; the last entry is the top used for
    /// placing new windows. It is created in Awake, so stack calls made before Awake find it null.
    /// </summary>
    private List<WindowWrapper> _windowsList = null;

    /// <summary>
    /// Z step between a new window and the current top of the stack; with the default 1, stacked
    /// windows sit at z, z-1, z-2 and so on.
    /// </summary>
    public float _distanceBetweenWindows = 1;
    /// <summary>
    /// Z distance added to the camera position for the first window; with the default 10 and a
    /// camera at z -10, the first wrapper lands at z 0. As public fields, both values can be
    /// changed in the Inspector.
    /// </summary>
    public float _offset = 10;

    #region Properties
    /// <summary>
    /// The properties in this region only read and write the matching serialized fields, with no
    /// checks or side effects, so setting one swaps the prefab used by later Show calls.
    /// </summary>
    public Camera Cam
    {
        get { return _camera; }
        set { _camera = value; }
    }
    
    public WindowWrapper WindowWrapperPrefab
    {
        get { return _windowWrapperPrefab; }
        set { _windowWrapperPrefab = value; }
    }
    
    public GameObject SubscriptionPopupWhitePrefab
    {
        get { return _subscriptionPopupWhitePrefab; }
        set { _subscriptionPopupWhitePrefab = value; }
    }
    
    public GameObject SubscriptionPopupPurplePrefab
    {
        get { return _subscriptionPopupPurplePrefab; }
        set { _subscriptionPopupPurplePrefab = value; }
    }
    
    public GameObject SubscriptionPopupOrangePrefab
    {
        get { return _subscriptionPopupOrangePrefab; }
        set { _subscriptionPopupOrangePrefab = value; }
    }
    
    public GameObject SubscriptionPopupOrangeGooglePlayPrefab
    {
        get { return _subscriptionPopupOrangeGooglePlayPrefab; }
        set { _subscriptionPopupOrangeGooglePlayPrefab = value; }
    }
    
    public GameObject SubscriptionPopupOrangeFortumoPrefab
    {
        get { return _subscriptionPopupOrangeFortumoPrefab; }
        set { _subscriptionPopupOrangeFortumoPrefab = value; }
    }
    
    public GameObject InformationPopupPrefab
    {
        get { return _informationPopupPrefab; }
        set { _informationPopupPrefab = value; }
    }
    
    public GameObject InformationTimerPopupPrefab
    {
        get { return _informationTimerPopupPrefab; }
        set { _informationTimerPopupPrefab = value; }
    }
    
    public GameObject AlertPopupPrefab
    {
        get { return _alertPopupPrefab; }
        set {_alertPopupPrefab = value; }
    }
    
    public GameObject AlertPopupOneButtonPrefab
    {
        get { return _alertPopupOneButtonPrefab; }
        set { _alertPopupOneButtonPrefab = value; }
    }
    
    public GameObject LoadingPopupPrefab
    {
        get { return _loadingPopupPrefab; }
        set { _loadingPopupPrefab = value; }
    }
    
    public GameObject SettingsScreenPrefab
    {
        get { return _settingsScreenPrefab; }
        set { _settingsScreenPrefab = value; }
    }
    
    public GameObject FeedbackScreenPrefab
    {
        get { return _feedbackScreenPrefab; }
        set { _feedbackScreenPrefab = value; }
    }

	public GameObject PromocodeScreenPrefab
	{
		get { return _promocodeScreenPrefab; }
		set { _promocodeScreenPrefab = value; }
	}
    
    public GameObject LoadNewDataScreenPrefab
    {
        get { return _loadNewDataScreenPrefab; }
        set { _loadNewDataScreenPrefab = value; }
    }
    
    public GameObject LegalTextPopupPrefab
    {
        get { return _legalTextPopupPrefab; }
        set { _legalTextPopupPrefab = value; }
    }
    
    public GameObject DataUseTextPopupPrefab
    {
        get { return _dataUseTextPopupPrefab; }
        set { _dataUseTextPopupPrefab = value; }
    }
    
    public GameObject CarrierBillingStartPopupPrefab
    {
        get { return _carrierBillingStartPopupPrefab; }
        set { _carrierBillingStartPopupPrefab = value; }
    }
    
    public GameObject CarrierBillingPhoneInputBluePopupPrefab
    {
        get { return _carrierBillingPhoneInputBluePopupPrefab; }
        set { _carrierBillingPhoneInputBluePopupPrefab = value; }
    }
    
    public GameObject CarrierBillingPhoneInputOrangePopupPrefab
    {
        get { return _carrierBillingPhoneInputOrangePopupPrefab; }
        set { _carrierBillingPhoneInputOrangePopupPrefab = value; }
    }
    
    public GameObject CarrierBillingPinInputBluePopupPrefab
    {
        get { return _carrierBillingPinInputBluePopupPrefab; }
        set { _carrierBillingPinInputBluePopupPrefab = value; }
    }
    
    public GameObject CarrierBillingPinInputOrangePopupPrefab
    {
        get { return _carrierBillingPinInputOrangePopupPrefab; }
        set { _carrierBillingPinInputOrangePopupPrefab = value; }
    }

    public GameObject CarrierBillingPinNotReceivedOrangePopup
    {
        get { return _carrierBillingPinNotReceivedOrangePopup; }
        set { _carrierBillingPinNotReceivedOrangePopup = value; }
    }
    
    public GameObject CarrierBillingSuccessBluePopupPrefab
    {
        get { return _carrierBillingSuccessBluePopupPrefab; }
        set { _carrierBillingSuccessBluePopupPrefab = value; }
    }
    
    public GameObject CarrierBillingSuccessOrangePopupPrefab
    {
        get { return _carrierBillingSuccessOrangePopupPrefab; }
        set { _carrierBillingSuccessOrangePopupPrefab = value; }
    }
    
    public GameObject BlueAlertPopupOneButtonPrefab
    {
        get { return _blueAlertPopupOneButtonPrefab; }
        set { _blueAlertPopupOneButtonPrefab = value; }
    }
    
    public GameObject OrangeAlertPopupOneButtonPrefab
    {
        get { return _orangeAlertPopupOneButtonPrefab; }
        set { _orangeAlertPopupOneButtonPrefab = value; }
    }
    
    public GameObject WaitingBluePopupPrefab
    {
        get { return _waitingBluePopupPrefab; }
        set { _waitingBluePopupPrefab = value; }
    }
    
    public GameObject WaitingOrangePopupPrefab
    {
        get { return _waitingOrangePopupPrefab; }
        set { _waitingOrangePopupPrefab = value; }
    }
    
    public GameObject OptInBluePopupPrefab
    {
        get { return _optInBluePopupPrefab; }
        set { _optInBluePopupPrefab = value; }
    }
    
    public GameObject OptInOrangePopupPrefab
    {
        get { return _optInOrangePopupPrefab; }
        set { _optInOrangePopupPrefab = value; }
    }
    
    public GameObject MessagePopupPrefab
    {
        get { return _messagePopupPrefab; }
        set { _messagePopupPrefab = value; }
    }
    
    public GameObject SubscriptionConfirmationBluePopup
    {
        get { return _subscriptionConfirmationBluePopup; }
        set { _subscriptionConfirmationBluePopup = value; }
    }
    
    public GameObject SubscriptionConfirmationOrangePopup
    {
        get { return _subscriptionConfirmationOrangePopup; }
        set { _subscriptionConfirmationOrangePopup = value; }
    }
    
    public GameObject ParentalGateBluePopupPrefab
    {
        get { return _parentalGateBluePopupPrefab; }
        set { _parentalGateBluePopupPrefab = value; }
    }
    
    public GameObject FortumoFrSuccessBluePopupPrefab
    {
        get { return _fortumoFRSuccessBluePopupPrefab; }
        set { _fortumoFRSuccessBluePopupPrefab = value; }
    }
    
    public GameObject FortumoFRInfoServicePrefab
    {
        get { return _fortumoFRInfoServicePrefab; }
        set { _fortumoFRInfoServicePrefab = value; }
    }
    
    public GameObject FortumoFRCancelInfoPrefab
    {
        get { return _fortumoFRCancelInfoPrefab; }
        set { _fortumoFRCancelInfoPrefab = value; }
    }
	
	public GameObject FortumoFRSettingsScreenPrefab
	{
		get{ return _fortumoFRSettingsScreenPrefab; }
		set{ _fortumoFRSettingsScreenPrefab = value; }
	}

    public GameObject BravaVoPopupPrefab
    {
        get { return _bravaVoPopupPrefab; }
        set { _bravaVoPopupPrefab = value; }
    }

    public GameObject BravaVoCoPopupPrefab
    {
        get { return _bravaVoCoPopupPrefab; }
        set { _bravaVoCoPopupPrefab = value; }
    }


    #endregion

    /// <summary>
    /// Looks up the scene's WindowsManager on first access and caches it in _instance. If none
    /// exists it logs a warning and returns null, and the next access searches again.
    /// </summary>
    public static WindowsManager Instance
    {
        get
        {
            if( _instance == null )
            {
                _instance = (WindowsManager)FindObjectOfType(typeof(WindowsManager));

                if( _instance == null )
                {
                    Debug.LogWarning( "WindowsManager: Something is realy wrong here!" );
                }
            }
            
            return _instance;
        }
    }
    
    /// <summary>
    /// Backing field for Instance; it is filled only by the lookup in the getter, not by Awake.
    /// </summary>
    private static WindowsManager _instance = null;

    #region Monobehaviours
    /// <summary>
    /// Keeps this object across scene loads so the window stack and the tracked screens survive
    /// scene changes, and creates the empty stack.
    /// </summary>
    void Awake()
    {
		DontDestroyOnLoad(this);
        _windowsList = new List<WindowWrapper>();
    }
    #endregion
    
    #region Methods
    /// <summary>
    /// Returns the last wrapper pushed by a blocking ShowPopup, or null when the stack is empty;
    /// non-blocking popups never appear here.
    /// </summary>
    WindowWrapper GetStackTop()
    {
        if (GetStackSize() > 0)
        {
            return _windowsList[_windowsList.Count - 1];
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// Counts only blocking popups still open, because non-blocking ones are never added to
    /// _windowsList.
    /// </summary>
    public int GetStackSize()
    {
        return _windowsList.Count;
    }
    
    /// <summary>
    /// Non-blocking shortcut: the wrapper's collider is disabled and the popup stays off the stack.
    /// </summary>
    public void ShowInformationPopup(string message, float time)
    {
        ShowInformationPopup(message, time, false);
    }
    
    /// <summary>
    /// Shows the information popup with no button (empty text and null callback), then starts its
    /// timer with the given time. With blockAll true it joins the stack and stops dragging like the
    /// other modal popups.
    /// </summary>
    public void ShowInformationPopup(string message, float time, bool blockAll)
    {
        InformationPopup popup = ShowPopup(_informationPopupPrefab.GetComponent<InformationPopup>(), blockAll) as InformationPopup;
        
        if (popup != null)
        {
            popup.SetupPopup(message, string.Empty, null);
            popup.SetTimer(time);
        }
    }
    
    /// <summary>
    /// Same as the timed information popup but with a button and callback; it is always
    /// non-blocking.
    /// </summary>
    public void ShowInformationPopupWithButton(string message, string buttonText, System.Action callback, float time)
    {
        InformationPopup popup = ShowPopup(_informationPopupPrefab.GetComponent<InformationPopup>(), false) as InformationPopup;
        
        if (popup != null)
        {
            popup.SetupPopup(message, buttonText, callback);
            popup.SetTimer(time);
        }
    }
    
    /// <summary>
    /// Always blocking; the timeout action is handed to the popup, which decides when it runs.
    /// </summary>
    public void ShowInformationTimerPopup(string message, int time, System.Action timeoutAction)
    {
        InformationTimerPopup popup = ShowPopup(_informationTimerPopupPrefab.GetComponent<InformationTimerPopup>(), true) as InformationTimerPopup;
        
        if (popup != null)
        {
            popup.SetupPopup(message, time, timeoutAction);
        }
    }
    
    /// <summary>
    /// Chooses the prefab from action.Template. Purple, Orange, OrangeGooglePlay and OrangeFortumo
    /// have their own prefabs, and any other value falls to the white prefab in the default branch.
    /// The whole action is then passed to the popup for setup.
    /// </summary>
    public void ShowSubscriptionPopup(ShowSubscriptionPopupAction action)
    {
        SubscriptionPopup popup = null;
        
        switch (action.Template)
        {
            case ShowSubscriptionPopupAction.SubscriptionPopupTemplate.Purple:
                popup = ShowPopup(_subscriptionPopupPurplePrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
            case ShowSubscriptionPopupAction.SubscriptionPopupTemplate.Orange:
                popup = ShowPopup(_subscriptionPopupOrangePrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
            case ShowSubscriptionPopupAction.SubscriptionPopupTemplate.OrangeGooglePlay:
                popup = ShowPopup(_subscriptionPopupOrangeGooglePlayPrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
            case ShowSubscriptionPopupAction.SubscriptionPopupTemplate.OrangeFortumo:
                popup = ShowPopup(_subscriptionPopupOrangeFortumoPrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
            default:
                popup = ShowPopup(_subscriptionPopupWhitePrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
        }
        
        if (popup != null)
        {
            popup.SetupPopup(action);
        }
    }
    
    /// <summary>
    /// Uses the Base popup size and otherwise behaves like the sized overload below.
    /// </summary>
    public void ShowAlertPopup(string titleKey, string messageKey, string leftButtonTextKey, string rightButtonTextKey, System.Action leftAction, System.Action rightAction)
    {
        ShowAlertPopup(AlertPopup.PopupSize.Base, titleKey, messageKey, leftButtonTextKey, rightButtonTextKey, leftAction, rightAction);
    }
    
    /// <summary>
    /// The string arguments are localisation keys. When LocationProvider.Instance exists each key
    /// is swapped for its translated text before setup. Without a provider the raw keys are shown
    /// as text. Translation runs only after ShowPopup has returned a popup.
    /// </summary>
    public void ShowAlertPopup(AlertPopup.PopupSize size, string titleKey, string messageKey, string leftButtonTextKey, string rightButtonTextKey, System.Action leftAction, System.Action rightAction)
    {
        AlertPopup popup = ShowPopup(_alertPopupPrefab.GetComponent<AlertPopup>(), true) as AlertPopup;
        
        if (popup != null)
        {
            if(LocationProvider.Instance != null)
            {
                titleKey = LocationProvider.Instance.GetString(titleKey);
                messageKey = LocationProvider.Instance.GetString(messageKey);
                leftButtonTextKey = LocationProvider.Instance.GetString(leftButtonTextKey);
                rightButtonTextKey = LocationProvider.Instance.GetString(rightButtonTextKey);
            }
            
            popup.SetupPopup(size, titleKey, messageKey, leftButtonTextKey, rightButtonTextKey, leftAction, rightAction);
        }
    }
    
    /// <summary>
    /// Single-button variant of the alert: the same key-to-text translation, applied to title,
    /// message and button text.
    /// </summary>
    public void ShowAlertPopupOneButton(string titleKey, string messageKey, string buttonTextKey, System.Action action)
    {
        AlertPopupOneButton popup = ShowPopup(_alertPopupOneButtonPrefab.GetComponent<AlertPopupOneButton>(), true) as AlertPopupOneButton;
        
        if (popup != null)
        {
            if(LocationProvider.Instance != null)
            {
                titleKey = LocationProvider.Instance.GetString(titleKey);
                messageKey = LocationProvider.Instance.GetString(messageKey);
                buttonTextKey = LocationProvider.Instance.GetString(buttonTextKey);
            }
            
            popup.SetupPopup(titleKey, messageKey, buttonTextKey, action);
        }
    }
    
    /// <summary>
    /// Does nothing while a loading popup is already tracked, so repeated calls show a single
    /// spinner. If ShowPopup returns null the field stays null and the next call tries again.
    /// </summary>
    public void ShowLoadingPopup()
    {
        if (_loadingPopupInstance == null)
        {
            _loadingPopupInstance = ShowPopup(_loadingPopupPrefab.GetComponent<LoadingPopup>(), true) as LoadingPopup;
        
            if (_loadingPopupInstance != null)
            {
                _loadingPopupInstance.Show();
            }
        }
    }
    
    /// <summary>
    /// Hides the tracked loading popup and forgets it, so the next ShowLoadingPopup creates a new
    /// one; it is a no-op when none is tracked.
    /// </summary>
    public void HideLoadingPopup()
    {
        if (_loadingPopupInstance != null)
        {
            _loadingPopupInstance.Hide();
            _loadingPopupInstance = null;
        }
    }
    
    /// <summary>
    /// Picks the screen variant by content location. It reads LocationProvider.Instance without a
    /// null check, so a provider must exist here, unlike in the alert methods.
    /// </summary>
    public void ShowSettingsScreen()
    {

		// Case-sensitive string comparison; only a location code of exactly "FR" selects the FR
		// settings prefab, which must also carry a SettingsScreen component.
		if(LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("FR"))
		{
			_settingsScreenInstance = ShowPopup(_fortumoFRSettingsScreenPrefab.GetComponent<SettingsScreen>(), true) as SettingsScreen;
		}
		else
		{
			_settingsScreenInstance = ShowPopup(_settingsScreenPrefab.GetComponent<SettingsScreen>(), true) as SettingsScreen;
		}
    
        // The screen starts in its FadeIn state right after creation; HideSettingsScreen later
        // drives it to FadeOut.
        if (_settingsScreenInstance != null)
        {
            _settingsScreenInstance.ChangeState(SettingsScreen.ScreenState.FadeIn);
        }
    }

    /// <summary>
    /// Not tracked in a field, so nothing in this class can hide it later.
    /// </summary>
    public void ShowBravaVoPopup()
    {
        BravaVoPopup popup = ShowPopup(_bravaVoPopupPrefab.GetComponent<BravaVoPopup>(), true) as BravaVoPopup;

        if (popup != null)
        {
			popup.ChangeState(BravaVoPopup.ScreenState.FadeIn);
        }
    }

    /// <summary>
    /// Passes the terms text and the integer time straight to the popup's setup.
    /// </summary>
    public void ShowBravaVoCoPopup(string terms, int time)
    {
        BravaVoCoPopup popup = ShowPopup(_bravaVoCoPopupPrefab.GetComponent<BravaVoCoPopup>(), true) as BravaVoCoPopup;

        if (popup != null)
        {
            popup.SetupPopup(terms, time);
        }
    }
    
    /// <summary>
    /// Starts the fade-out of the tracked settings screen and clears the reference. Earlier screens
    /// overwritten by repeated Show calls are not reached.
    /// </summary>
    public void HideSettingsScreen()
    {
        if (_settingsScreenInstance != null)
        {
            _settingsScreenInstance.ChangeState(SettingsScreen.ScreenState.FadeOut);
            _settingsScreenInstance = null;
        }
    }
    
    /// <summary>
    /// Fades in a feedback screen that is not kept, so it has no matching Hide method here.
    /// </summary>
    public void ShowFeedbackScreen()
    {
		FeedbackScreen popup = ShowPopup(_feedbackScreenPrefab.GetComponent<FeedbackScreen>(), true) as FeedbackScreen;

		if (popup != null)
		{
			popup.ChangeState(FeedbackScreen.ScreenState.FadeIn);
		}
    }

	/// <summary>
	/// Like the settings screen, the instance is stored so HidePromocodeScreen can fade it out; a
	/// second call replaces the stored reference.
	/// </summary>
	public void ShowPromocodeScreen()
	{
		_promocodeScreenInstance = ShowPopup(_promocodeScreenPrefab.GetComponent<PromocodeScreen>(), true) as PromocodeScreen;
		
		if (_promocodeScreenInstance != null)
		{
			_promocodeScreenInstance.ChangeState(PromocodeScreen.ScreenState.FadeIn);
		}
	}
	
	/// <summary>
	/// Fades out the stored promocode screen and clears it; it does nothing if none is stored.
	/// </summary>
	public void HidePromocodeScreen()
	{
		if (_promocodeScreenInstance != null)
		{
			_promocodeScreenInstance.ChangeState(PromocodeScreen.ScreenState.FadeOut);
			_promocodeScreenInstance = null;
		}
	}
    
    /// <summary>
    /// Shows the screen and immediately calls its Load method.
    /// </summary>
    public void ShowLoadNewDataScreen()
    {
        LoadNewDataScreen popup = ShowPopup(_loadNewDataScreenPrefab.GetComponent<LoadNewDataScreen>(), true) as LoadNewDataScreen;
        
        if (popup != null)
        {
            popup.Load();
        }
    }
    
    /// <summary>
    /// Blocking popup that receives both the agree and the disagree callbacks.
    /// </summary>
    public void ShowLegalTextConfirmationPopup(System.Action agreeCallback, System.Action disagreeCallback)
    {
        LegalTextPopup popup = ShowPopup(_legalTextPopupPrefab.GetComponent<LegalTextPopup>(), true) as LegalTextPopup;
        
        if (popup != null)
        {
            popup.SetupPopup(agreeCallback, disagreeCallback);
        }
    }
    
    /// <summary>
    /// Despite the name, this shows no popup and puts nothing on the stack: it asks the platform to
    /// open a fixed web address through Application.OpenURL.
    /// </summary>
    public void ShowLegalTextInformationPopup()
    {
        Application.OpenURL("http://m.mx.terms.example/terms_kids_mx");
    }
    
    /// <summary>
    /// Forwards both callbacks and the data-use location unchanged to the popup's setup.
    /// </summary>
    public void ShowDataUseTextPopup(System.Action agreeCallback, System.Action disagreeCallback, DataUseHelper.DataUseLocation location)
    {
        DataUseTextPopup popup = ShowPopup(_dataUseTextPopupPrefab.GetComponent<DataUseTextPopup>(), true) as DataUseTextPopup;
        
        if (popup != null)
        {
            popup.SetupPopup(agreeCallback, disagreeCallback, location);
        }
    }
    
    /// <summary>
    /// Orange flow uses the orange popup and drops sku; every other template uses the blue popup,
    /// which also receives sku (empty by default).
    /// </summary>
    public CarrierBillingPhoneInputPopup CreateCarrierBillingPhoneInputPopup(string ddd, string phone, List<string> dddNineDigits, bool submitImmediately, System.Action<string, string> submitButtonCallback, System.Action closeCallback, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate, string sku = "")
    {
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            return CreateCarrierBillingPhoneInputOrangePopup(ddd, phone, dddNineDigits, submitImmediately, submitButtonCallback, closeCallback);
        }
        else
        {
            return CreateCarrierBillingPhoneInputBluePopup(ddd, phone, dddNineDigits, submitImmediately, submitButtonCallback, closeCallback, sku);
        }
    }
    
    /// <summary>
    /// The prefab field holds a ProductPrefabLinkTool. The popup actually instantiated is the
    /// CarrierBillingPhoneInputBluePopup found on its PrefabToLink object, so that object must have
    /// the component.
    /// </summary>
    private CarrierBillingPhoneInputBluePopup CreateCarrierBillingPhoneInputBluePopup(string ddd, string phone, List<string> dddNineDigits, bool submitImmediately, System.Action<string, string> submitButtonCallback, System.Action closeCallback, string sku)
    {
        ProductPrefabLinkTool popupProduct = _carrierBillingPhoneInputBluePopupPrefab.GetComponent<ProductPrefabLinkTool>();
        CarrierBillingPhoneInputBluePopup popup = popupProduct.PrefabToLink.gameObject.GetComponent<CarrierBillingPhoneInputBluePopup>();
        
        // The component variable is reused: before this line it points at the linked prefab, after
        // it at the new instance, or null if the cast fails.
        popup = ShowPopup(popup, true) as CarrierBillingPhoneInputBluePopup;
        
        if (popup != null)
        {
            popup.SetupPopup(ddd, phone, dddNineDigits, submitImmediately, submitButtonCallback, closeCallback, sku);
        }
        
        return popup;
    }
    
    /// <summary>
    /// Orange phone input: no sku and no prefab link, otherwise the same setup and return as the
    /// blue path.
    /// </summary>
    private CarrierBillingPhoneInputOrangePopup CreateCarrierBillingPhoneInputOrangePopup(string ddd, string phone, List<string> dddNineDigits, bool submitImmediately, System.Action<string, string> submitButtonCallback, System.Action closeCallback)
    {
        CarrierBillingPhoneInputOrangePopup popup = ShowPopup(_carrierBillingPhoneInputOrangePopupPrefab.GetComponent<CarrierBillingPhoneInputOrangePopup>(), true) as CarrierBillingPhoneInputOrangePopup;
        
        if (popup != null)
        {
            popup.SetupPopup(ddd, phone, dddNineDigits, submitImmediately, submitButtonCallback, closeCallback);
        }
        
        return popup;
    }
    
    /// <summary>
    /// Each flow gets a different set of callbacks. Orange receives pinCodeNotReceivedCallback, and
    /// blue receives correctPhoneCallback and resendPinCallback. The callbacks meant for the other
    /// flow are ignored.
    /// </summary>
    public CarrierBillingPinInputPopup CreateCarrierBillingPinInputPopup(string ddd, string phone, System.Action<string> submitCallback, System.Action<string, string> pinCodeNotReceivedCallback, System.Action<string, string> correctPhoneCallback, System.Action<string, string> resendPinCallback, System.Action closeCallback, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            return CreateCarrierBillingPinInputOrangePopup(ddd, phone, submitCallback, pinCodeNotReceivedCallback, closeCallback);
        }
        else
        {
            return CreateCarrierBillingPinInputBluePopup(ddd, phone, submitCallback, correctPhoneCallback, resendPinCallback, closeCallback);
        }
    }
    
    private CarrierBillingPinInputBluePopup CreateCarrierBillingPinInputBluePopup(string ddd, string phone, System.Action<string> submitCallback, System.Action<string, string> correctPhoneCallback, System.Action<string, string> resendPinCallback, System.Action closeCallback)
    {
        CarrierBillingPinInputBluePopup popup = ShowPopup(_carrierBillingPinInputBluePopupPrefab.GetComponent<CarrierBillingPinInputBluePopup>(), true) as CarrierBillingPinInputBluePopup;
        
        if (popup != null)
        {
            popup.SetupPopup(ddd, phone, submitCallback, correctPhoneCallback, resendPinCallback, closeCallback);
        }
        
        return popup;
    }
    
    private CarrierBillingPinInputOrangePopup CreateCarrierBillingPinInputOrangePopup(string ddd, string phone, System.Action<string> submitCallback, System.Action<string, string> pinCodeNotReceivedCallback, System.Action closeCallback)
    {
        CarrierBillingPinInputOrangePopup popup = ShowPopup(_carrierBillingPinInputOrangePopupPrefab.GetComponent<CarrierBillingPinInputOrangePopup>(), true) as CarrierBillingPinInputOrangePopup;
        
        if (popup != null)
        {
            popup.SetupPopup(ddd, phone, submitCallback, pinCodeNotReceivedCallback, closeCallback);
        }
        
        return popup;
    }
    
    /// <summary>
    /// Always uses the orange prefab; no template is taken.
    /// </summary>
    public CarrierBillingPinNotReceivedOrangePopup CreateCarrierBillingPinNotReceivedPopup(string ddd, string phone, System.Action<string, string> resendPinCodeCallback, System.Action<string, string> correctPhoneCallback, System.Action closeCallback)
    {
        CarrierBillingPinNotReceivedOrangePopup popup = ShowPopup(_carrierBillingPinNotReceivedOrangePopup.GetComponent<CarrierBillingPinNotReceivedOrangePopup>(), true) as CarrierBillingPinNotReceivedOrangePopup;
        
        if (popup != null)
        {
            popup.SetupPopup(ddd, phone, resendPinCodeCallback, correctPhoneCallback, closeCallback);
        }
        
        return popup;
    }
    
    /// <summary>
    /// Picks orange or blue by template; closeCallback defaults to null and is handed to the popup
    /// unchanged. The popup is returned so callers can keep a reference.
    /// </summary>
    public CarrierBillingSuccessPopup ShowCarrierBillingSuccessPopup(SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate, System.Action closeCallback = null)
    {
        CarrierBillingSuccessPopup popup = null;
        
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            popup = ShowPopup(_carrierBillingSuccessOrangePopupPrefab.GetComponent<CarrierBillingSuccessPopup>(), true) as CarrierBillingSuccessPopup;
        }
        else
        {
            popup = ShowPopup(_carrierBillingSuccessBluePopupPrefab.GetComponent<CarrierBillingSuccessPopup>(), true) as CarrierBillingSuccessPopup;
        }
        
        if (popup != null)
        {
            popup.SetupPopup(closeCallback);
        }
        
        return popup;
    }
    
    /// <summary>
    /// Returns the waiting popup so the caller can keep and later dismiss it; orange template
    /// selects the orange prefab, anything else blue.
    /// </summary>
    public WaitingPopup CreateWaitingPopup(string title, string message, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            return CreateWaitingOrangePopup(title, message);
        }
        else
        {
            return CreateWaitingBluePopup(title, message);
        }
    }
    
    /// <summary>
    /// Both waiting variants share the WaitingPopup component type and differ only in prefab.
    /// </summary>
    private WaitingPopup CreateWaitingBluePopup(string title, string message)
    {
        WaitingPopup popup = ShowPopup(_waitingBluePopupPrefab.GetComponent<WaitingPopup>(), true) as WaitingPopup;
        
        if (popup != null)
        {
            popup.SetupPopup(title, message);
        }
        
        return popup;
    }
    
    private WaitingPopup CreateWaitingOrangePopup(string title, string message)
    {
        WaitingPopup popup = ShowPopup(_waitingOrangePopupPrefab.GetComponent<WaitingPopup>(), true) as WaitingPopup;
        
        if (popup != null)
        {
            popup.SetupPopup(title, message);
        }
        
        return popup;
    }

    /// <summary>
    /// Overload selected by the flow-template argument: the popup is set up with no text or
    /// callback, unlike the string-key ShowAlertPopupOneButton above.
    /// </summary>
    public void ShowAlertPopupOneButton(SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        SubscriptionAlertPopupOneButton popup = null;
        
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            popup = ShowPopup(_orangeAlertPopupOneButtonPrefab.GetComponent<SubscriptionAlertPopupOneButton>(), true) as SubscriptionAlertPopupOneButton;
        }
        else
        {
            popup = ShowPopup(_blueAlertPopupOneButtonPrefab.GetComponent<SubscriptionAlertPopupOneButton>(), true) as SubscriptionAlertPopupOneButton;
        }
        
        if (popup != null)
        {
            popup.SetupPopup();
        }
    }
    
    /// <summary>
    /// Orange or blue by template; the yes and no actions are passed on unchanged.
    /// </summary>
    public void ShowOptInPopup(string title, string message, System.Action yesAction, System.Action noAction, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        OptInPopup popup = null;
        
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            popup = ShowPopup(_optInOrangePopupPrefab.GetComponent<OptInPopup>(), true) as OptInPopup;
        }
        else
        {
            popup = ShowPopup(_optInBluePopupPrefab.GetComponent<OptInPopup>(), true) as OptInPopup;
        }
        
        if (popup != null)
        {
            popup.SetupPopup(title, message, yesAction, noAction);
        }
    }
    
    /// <summary>
    /// Uses the caller's button text; the overload below leaves the button text to the popup's own
    /// setup.
    /// </summary>
    public void ShowMessagePopup(string title, string message, string buttonText, System.Action okAction)
    {
        MessagePopup popup = ShowPopup(_messagePopupPrefab.GetComponent<MessagePopup>(), true) as MessagePopup;
        
        if (popup != null)
        {
            popup.SetupPopup(title, message, buttonText, okAction);
        }
    }
    
    public void ShowMessagePopup(string title, string message, System.Action okAction)
    {
        MessagePopup popup = ShowPopup(_messagePopupPrefab.GetComponent<MessagePopup>(), true) as MessagePopup;
        
        if (popup != null)
        {
            popup.SetupPopup(title, message, okAction);
        }
    }
    
    /// <summary>
    /// The message is passed as a key (messageKey), while title is passed as given; no translation
    /// happens in this method.
    /// </summary>
    public void ShowSubscriptionConfirmation(string title, string messageKey, System.Action yesAction, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        SubscriptionConfirmationPopup popup = null;
        
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            popup = ShowPopup(_subscriptionConfirmationOrangePopup.GetComponent<SubscriptionConfirmationPopup>(), true) as SubscriptionConfirmationPopup;
        }
        else
        {
            popup = ShowPopup(_subscriptionConfirmationBluePopup.GetComponent<SubscriptionConfirmationPopup>(), true) as SubscriptionConfirmationPopup;
        }
        
        if (popup != null)
        {
            popup.SetupPopup(title, messageKey, yesAction);
        }
    }
    
    /// <summary>
    /// Only the submit and close callbacks are passed to the popup's setup.
    /// </summary>
    public ParentalGateBluePopup CreateParentalGateBluePopup(string number, List<string> dddNineDigits, bool submitImmediately, System.Action<string, string> submitButtonCallback, System.Action closeCallback)
    {
        ParentalGateBluePopup popup = ShowPopup(_parentalGateBluePopupPrefab.GetComponent<ParentalGateBluePopup>(), true) as ParentalGateBluePopup;
        
        if (popup != null)
        {
            popup.SetupPopup(submitButtonCallback, closeCallback);
        }
        
        return popup;
    }
    
    /// <summary>
    /// Reuses the CarrierBillingSuccessPopup component type with the FR success prefab; no template
    /// choice.
    /// </summary>
    public CarrierBillingSuccessPopup ShowFortumoFRSuccessPopup(System.Action closeCallback = null)
    {
        CarrierBillingSuccessPopup popup = null;
        popup = ShowPopup(_fortumoFRSuccessBluePopupPrefab.GetComponent<CarrierBillingSuccessPopup>(), true) as CarrierBillingSuccessPopup;
        
        if (popup != null)
        {
            popup.SetupPopup(closeCallback);
        }
        
        return popup;
    }
    
    /// <summary>
    /// Uses the LegalTextPopup type with its parameterless setup, so the prefab must bring its own
    /// content.
    /// </summary>
    public void ShowFortumoFRInfoServicePopup()
    {
        LegalTextPopup popup = ShowPopup(_fortumoFRInfoServicePrefab.GetComponent<LegalTextPopup>(), true) as LegalTextPopup;
        
        if (popup != null)
        {
            popup.SetupPopup();
        }
    }
    
    /// <summary>
    /// Same pattern as the info-service popup, with the cancel-info prefab.
    /// </summary>
    public void ShowFortumoFrCancelInfoPopup()
    {
        LegalTextPopup popup = ShowPopup(_fortumoFRCancelInfoPrefab.GetComponent<LegalTextPopup>(), true) as LegalTextPopup;
        
        if (popup != null)
        {
            popup.SetupPopup();
        }
    }
    
    /// <summary>
    /// Shared path for every popup shown by this class; it returns the new popup, or null when the
    /// wrapper has no WindowWrapper component.
    /// </summary>
    public AbstractPopup ShowPopup(AbstractPopup popupPrefab, bool blockAll)
    {
        // A new wrapper is made for each call; wrappers are never pooled or reused here.
        GameObject wrapperGameObject = Instantiate(_windowWrapperPrefab.gameObject) as GameObject;
        
        // Non-blocking popups have the wrapper's collider switched off.
        if(blockAll == false)
        {
            wrapperGameObject.GetComponent<WindowWrapper>().DisableColider();
        }
        
        // The top is read before anything is pushed, so the new window is placed relative to the
        // previous blocking popup.
        WindowWrapper currentStackTop = GetStackTop();
        
        // Scales the wrapper by the camera's orthographic size; with size 5, a wrapper of scale 1
        // becomes 5, so windows keep the same share of the screen as the camera zooms.
        wrapperGameObject.transform.localScale *= _camera.orthographicSize;
        
        Vector3 newPos = Vector3.zero;

        // Stacked case: one step of _distanceBetweenWindows in front of the current top. A top at
        // z 0 gives z -1. Non-blocking popups are not pushed, so several shown over the same top
        // share one position.
        if (currentStackTop != null)
        {
            newPos = currentStackTop.transform.position;
            newPos.z -= _distanceBetweenWindows;
        }
        else
        {
            newPos = _camera.transform.position;
            newPos.z += _offset;
        }

        wrapperGameObject.transform.position = newPos;
        
        WindowWrapper wrapper = wrapperGameObject.GetComponent<WindowWrapper>();
        AbstractPopup popup = null;
        
        // The popup is instantiated only when the wrapper component exists; the wrapper object is
        // created and positioned either way.
        if (wrapper != null)
        {
            GameObject popupGameObject = Instantiate(popupPrefab.gameObject) as GameObject;
            // Parenting under WindowHolder keeps the popup moving and scaling with its wrapper.
            popupGameObject.transform.SetParent(wrapper.WindowHolder.transform);
        
            popup = popupGameObject.GetComponent<AbstractPopup>();
        
            // Blocking popups are pushed onto the stack, switch off dragging in both managers, and
            // are opened with ClosePopup as their callback, so closing them can pop the stack.
            if (blockAll)
            {
                _windowsList.Add(wrapper);
                WorldManager.BlockDrag = true;
                WagonManager.BlockDrag = true;
                popup.Open(ClosePopup, wrapper);
            }
            else
            {
                // Non-blocking popups get a null callback, which keeps them off the stack and away
                // from the drag flags.
                popup.Open(null, wrapper);
            }
        }
        
        return popup;
    }
    
    /// <summary>
    /// Removes the wrapper from the stack, doing nothing if it is absent. Dragging is restored only
    /// when no blocking popup is left. With two open, closing one keeps drag blocked and closing
    /// the second unblocks it.
    /// </summary>
    public void ClosePopup(WindowWrapper wrapper)
    {
        _windowsList.Remove(wrapper);
        
        if (_windowsList.Count == 0)
        {
            WorldManager.BlockDrag = false;
            WagonManager.BlockDrag = false;
        }
    }

    /// <summary>
    /// Static convenience that goes through Instance, so a WindowsManager must exist in the scene;
    /// it shows a non-blocking information popup with a time of 10.
    /// </summary>
    public static void ShowToast(string message)
    {
        Instance.ShowInformationPopup(message, 10);
    }

    #endregion
}
