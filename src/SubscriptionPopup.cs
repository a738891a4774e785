/*
 * SetupPopup takes a ShowSubscriptionPopupAction, captures carrier data, runs the SetupTexts,
 * SetupImages and SetupButtons hooks, logs a show event and starts the slide-in. LateUpdate then
 * advances a state machine each frame: AnimationIn slides the panel up and switches to WaitInput,
 * where button callbacks are accepted, and AnimationOut slides it back and calls Close. _state and
 * _currentTime are shared by both animations, and ChangeState only leaves None or WaitInput.
 * Subclasses override the virtual hooks to fill their own labels, images and extra buttons.
 */
using System.Collections;
using Syvelix.BravaVo;
using UnityEngine;

public class SubscriptionPopup : AbstractPopup
{
    /// <summary>
    /// None is the initial and closed state; WaitInput is the only state in which the callbacks
    /// act.
    /// </summary>
    public enum ScreenState
    {
        AnimationIn,
        AnimationOut,
        WaitInput,
        None
    }

    #region private attributes
    // animation timers
    private float _currentTime;
    public float _animationInTime;
    public AnimationCurve _animationInCurve;
    public float _animationOutTime;
    public AnimationCurve _animationOutCurve;

    // animation display values
    private Vector3 _initialPosition;
    /// <summary>
    /// Both positions are captured on the first AnimationIn frame; AnimationOut reuses them in
    /// reverse.
    /// </summary>
    private Vector3 _finalPosition;
    #endregion

    #region exposed screen components fields
    // background panel maipulation
    public UIPanel _panel;

    // subscribe buttons
    public SubscriptionButton _tripleButton01;
    public SubscriptionButton _tripleButton02;
    public SubscriptionButton _tripleButton03;

    public SubscriptionButton _dualButton01;
    public SubscriptionButton _dualButton02;

    public SubscriptionButton _singleButton;

    public Clickable _closeButton;
    public Clickable _clickHere;

    public GameObject _singleButtonGroup;
    public GameObject _dualButtonGroup;
    public GameObject _tripleButtonGroup;
    #endregion

    protected ShowSubscriptionPopupAction _showSubscriptionPopupAction;
    protected ScreenState _state = ScreenState.None;
    /// <summary>
    /// Carrier data copied in SetupPopup and passed to the restore controller and click tracking;
    /// left unset when the first action is not a carrier.
    /// </summary>
    protected string _carrierSku;

    protected System.Collections.Generic.List<string> _dddNineDigits;

    protected SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

    private void Awake()
    {
        // Keeps the panel invisible until the first AnimationIn frame sets alpha to 1.
        _panel.alpha = 0;
    }

    public void SetupPopup(ShowSubscriptionPopupAction action)
    {
        this._showSubscriptionPopupAction = action;

        // Only a carrier first action supplies restore data; without it the already-subscribed
        // link is hidden.
        if (_showSubscriptionPopupAction.SubscriptionAction01 != null && _showSubscriptionPopupAction.SubscriptionAction01.IsCarrier())
        {
            _carrierSku = _showSubscriptionPopupAction.SubscriptionAction01.CarrierSku;
            _dddNineDigits = _showSubscriptionPopupAction.SubscriptionAction01.DddNineDigits;
            _flowTemplate = _showSubscriptionPopupAction.SubscriptionAction01.FlowTemplate;
        } else if (_clickHere != null) {
            _clickHere.gameObject.SetActiveRecursively(false);
        }

        // Hooks run in this order, and SetupButtons calls SetupCustomButtons last, so subclasses
        // wire extra buttons after the defaults.
        SetupTexts();
        SetupImages();
        SetupButtons();

        System.Collections.Generic.Dictionary<string, string> analyticsMetadata = new System.Collections.Generic.Dictionary<string, string>();
        analyticsMetadata.Add("tela", SubscriptionUtils.Origin);
        AnalyticsManager.Instance.LogEvent("Subscription - Show Popup", analyticsMetadata, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);

        ChangeState(ScreenState.AnimationIn);
    }

    protected virtual void SetupTexts () {
    }
	
	protected virtual void SetupImages() {
	}
    
    protected virtual void SetupCustomButtons() {
    }
	
	protected void SetupButtons ()
	{
		// Index i of buttonData, callbacksData and buttons refers to the same slot, so the second
		// visible button shows Button2 and fires Button02Callback.
		ShowSubscriptionPopupAction.Button[] buttonData = new ShowSubscriptionPopupAction.Button[] {
			_showSubscriptionPopupAction.Button1,
			_showSubscriptionPopupAction.Button2,
			_showSubscriptionPopupAction.Button3
		};

        System.Action[] callbacksData = new System.Action[] {
            Button01Callback,
			Button02Callback,
			Button03Callback
		};
		
		SubscriptionButton[] buttons = new SubscriptionButton[0];

        // Switch on the buttons data
        if(buttonData[0] != null && buttonData[1] == null && buttonData[2] == null) {
            _dualButtonGroup.SetActiveRecursively(false);
            _tripleButtonGroup.SetActiveRecursively(false);
            buttons = new SubscriptionButton[] { _singleButton };
        }
        else if(buttonData[0] != null && buttonData[1] != null && buttonData[2] == null) {
            _singleButtonGroup.SetActiveRecursively(false);
            _tripleButtonGroup.SetActiveRecursively(false);
            buttons = new SubscriptionButton[] { _dualButton01, _dualButton02 };
        }
        else {
            _singleButtonGroup.SetActiveRecursively(false);
            _dualButtonGroup.SetActiveRecursively(false);
            buttons = new SubscriptionButton[] { _tripleButton01, _tripleButton02, _tripleButton03 };
        }

        // In the purple and white buttons an empty slashed price makes the button show one price
        // only.
        for(int i = 0; i < buttons.Length; i++) {
            // Button configuration
            buttons[i].SetButton(buttonData[i].Text, buttonData[i].Price, buttonData[i].SlashedPrice);
            buttons[i].MethodToCallOnClick = callbacksData[i];
        }

        _closeButton.AddMethodToCallOnClick (ClosePopupHandler);

        if(_clickHere != null) {
            _clickHere.AddMethodToCallOnClick (ClickHereCallback);
        }
        
        // Set up buttons callbacks
		SetupCustomButtons ();
	}

    private void TrackSubscriptionClick(string text)
    {
        Debug.Log("====!!==!!== clicked subscribe! ====!!==!!==");
        AnalyticsManager.Instance.LogEvent("click_subscribe_button", MixpanelTool.BuildClickedSubscribeButtonEvent(text, _carrierSku), AnalyticsManager.TYPE_MIXPANEL, AnalyticsManager.PRODUCT_BRAVAVO, false);
    }

    /// <summary>
    /// Runs once per frame after Update; only the two animation states do work.
    /// </summary>
    void LateUpdate() {
		switch (_state)
        {
		case ScreenState.AnimationIn:
			AnimationIn();
			break;
			
		case ScreenState.AnimationOut:
			AnimationOut();
			break;
			
		case ScreenState.WaitInput:

			break;
			
		default:
			break;
		};
	}

    #region AbstractPopup methods

    /// <summary>
    /// Both coroutines yield one frame and do nothing else.
    /// </summary>
    public override IEnumerator Init()
    {
        yield return null;
	}
	
	public override IEnumerator Exit()
    {
        yield return null;
	}
	#endregion
	
	#region callbacks
	/// <summary>
	/// Ignored unless the popup is waiting for input, so clicks during either animation have no
	/// effect. Logs the button index, tracks and runs SubscriptionAction01 when present, then
	/// closes without the slide-out.
	/// </summary>
	protected void Button01Callback ()
	{	
		if (_state == ScreenState.WaitInput)
        {
            System.Collections.Generic.Dictionary<string, string> analyticsMetadata = new System.Collections.Generic.Dictionary<string, string>();
            analyticsMetadata.Add("button", "1");
            AnalyticsManager.Instance.LogEvent("Subscription- Popup button clicked", analyticsMetadata, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);

			if(_showSubscriptionPopupAction.SubscriptionAction01 != null) {
                TrackSubscriptionClick(_showSubscriptionPopupAction.Button1.Text);
				_showSubscriptionPopupAction.SubscriptionAction01.Execute();
			}

            this.ClosePopupQuick();

        }
	}

	/// <summary>
	/// Same flow as Button01Callback for the second slot.
	/// </summary>
	protected void Button02Callback ()
	{
		if (_state == ScreenState.WaitInput)
        {
            System.Collections.Generic.Dictionary<string, string> analyticsMetadata = new System.Collections.Generic.Dictionary<string, string>();
            analyticsMetadata.Add("button", "2");
            AnalyticsManager.Instance.LogEvent("Subscription- Popup button clicked", analyticsMetadata, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);

			if(_showSubscriptionPopupAction.SubscriptionAction02 != null) {
                TrackSubscriptionClick(_showSubscriptionPopupAction.Button2.Text);
                _showSubscriptionPopupAction.SubscriptionAction02.Execute();
			}

            this.ClosePopupQuick();
		}
	}
	
	protected void Button03Callback ()
	{
		if (_state == ScreenState.WaitInput)
        {
            System.Collections.Generic.Dictionary<string, string> analyticsMetadata = new System.Collections.Generic.Dictionary<string, string>();
            analyticsMetadata.Add("button", "3");
            AnalyticsManager.Instance.LogEvent("Subscription- Popup button clicked", analyticsMetadata, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);

			if(_showSubscriptionPopupAction.SubscriptionAction03 != null) {
                TrackSubscriptionClick(_showSubscriptionPopupAction.Button3.Text);
                _showSubscriptionPopupAction.SubscriptionAction03.Execute();
			}

            this.ClosePopupQuick();
		}
	}

    /// <summary>
    /// Builds a restore controller from the carrier data captured in SetupPopup; a null controller
    /// is skipped but the popup still closes.
    /// </summary>
    protected void ClickHereCallback(){
        if (_state == ScreenState.WaitInput)
        {
            AnalyticsManager.Instance.LogEvent("Already subscribed link clicked");

            RestoreController controller = RestoreFactory.CreateRestoreController(_carrierSku, _dddNineDigits, _flowTemplate);

            // Call the Restore
            if(controller != null) {
                controller.Restore();
            }

            this.ClosePopupQuick();
        }
    }

    /// <summary>
    /// Clears the origin, starts the animated slide-out and logs two close events; the white
    /// popup's no-show-again link reuses it.
    /// </summary>
    protected void ClosePopupHandler() {
        SubscriptionUtils.ResetOrigin();
		this.ChangeState(ScreenState.AnimationOut);

        AnalyticsManager.Instance.LogEvent("Subscription - Close Popup", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
        AnalyticsManager.Instance.LogEvent("Close icon clicked in subscription popup");
    }

    /// <summary>
    /// ChangeState zeroes _currentTime, so setting it to 999 afterwards makes the next AnimationOut
    /// frame find the out time exceeded and close at once, for any _animationOutTime up to 999.
    /// </summary>
    protected void ClosePopupQuick() {
		this.ChangeState(ScreenState.AnimationOut);
		this._currentTime = 999;
	}
	#endregion
	
	#region auxiliar methods
	/// <summary>
	/// Changes the state of the screen
	/// </summary>
	/// <param name="state">state</param>
	public bool ChangeState (ScreenState state)
	{
		// During either animation the request is refused and false returned. Resetting
		// _currentTime to 0 is what lets AnimationIn capture its start positions.
		if (_state == ScreenState.None || _state == ScreenState.WaitInput) {
			this._state = state;
			this._currentTime = 0;

			return true;
		}
		return false;
	}
	#endregion
	
	#region animations
	private void AnimationIn ()
	{
		// The state is set directly here because ChangeState would refuse to leave AnimationIn.
		if (_currentTime >= _animationInTime) {
			_state = ScreenState.WaitInput;
		} else {
			if (_currentTime == 0) {
                _initialPosition = new Vector3(_panel.transform.position.x, -2, _panel.transform.position.z);
				_finalPosition = new Vector3(_panel.transform.position.x, 0, _panel.transform.position.z);
			}
			
			_currentTime += Time.deltaTime;
			// For example, with _animationInTime 0.5 and a 0.1 s frame, _currentTime becomes 0.1
			// and the curve is read at 0.2; its value picks the point between y -2 and y 0.
			float percent = _animationInCurve.Evaluate (_currentTime / _animationInTime);
			_panel.transform.position = Vector3.Lerp (_initialPosition, _finalPosition, percent);
			_panel.alpha = 1.0f;
		}
	}
	
	private void AnimationOut ()
	{
		// At the end the panel is hidden, the state returns to None and Close is called.
		if (_currentTime >= _animationOutTime)
        {
            this._state = ScreenState.None;
            _panel.alpha = 0;
			this.Close();
		}
        else
        {
			_currentTime += Time.deltaTime;
            float percent = _animationOutCurve.Evaluate (_currentTime / _animationOutTime);
            _panel.transform.position = Vector3.Lerp (_finalPosition, _initialPosition, percent);
		}
	}
	#endregion
}
