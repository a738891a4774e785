/*
 * Video wagon for one character. It fixes its badge stripe, flag and preview banner to Spine
 * slots, and shows a loading or retry state until the character's texture, video and the shared
 * bundle are ready. It also follows the day cycle and badge changes. CheckAssetsStatus sets
 * _status, and OnClick acts on it: retry failed loads, play a cue while loading, or log and open.
 * Day-cycle and flag listeners are added in OnEnable and removed in OnDisable, so they follow the
 * active state, which the locomotive switches as cars leave the visible arc.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class SkinnableVideoWagonController : WagonController, IDayCycleListener
{
	public GameObject _flagObject;
	public GameObject _spinObject;
	public GameObject _retryButton;
	public GameObject _imagePivot;
	public GameObject _imageObject;
	public GameObject _blueStripeWithText;
	public UILabel _badgeLabel;
	public SkeletonAnimation _skeletonAnimation;
	
	public Color _unaviableColor = Color.white;
	
	private SpriteRenderer _currentWagonSprite;

	private WagonAssetStatus _status;
	private bool _disabled;
	private WagonBadgeInfo.FlagState _currentflagState = WagonBadgeInfo.FlagState.None;
	
	private string FlagSlotPosition = "flag_position",
					BlueStripePosition = "blue_stripe",
					BlueStripeTextPosition = "stripe_text_position",
					BannerPosition = "banner_position",
					BodyAttachment = "car_body",
					LoadPosition = "loading_position",
					LampAttachment = "lamp";

	public SkeletonAnimation SkeletonAnimation
	{
		get
		{
			return _skeletonAnimation;
		}
	}

	private void Start()
	{
		base.Start();

		_badgeLabel.text = LocationProvider.Instance.GetString("BadgeNewVideoKey");

		StartCoroutine(CheckAssetsStatus());
		this.AttachObjectsToSpine ();
		//Disable Flag, it should only appear when there's any new character info
		_flagObject.gameObject.SetActive (false);

		// Runs after the flag was hidden, so a stored badge state can show it again.
		SetWagonFlagState(BadgeManager.GetWagonState(_wagonId));
	}

	private void OnClick()
	{
		// Clicks are ignored unless WorldManager.DragReleased is set.
		if (WorldManager.DragReleased)
		{
			if (_status == WagonAssetStatus.ERROR)
			{
				CharacterData character = WagonCharacterDataProvider.Instance.GetCharacterById(WagonId);
				if (character == null)
				{
					Debug.LogError("[VideoWagonController] Unexpected error character not found");
					return;
				}
					
				// Only the parts that failed are reloaded. Polling then restarts and sets the new
				// status.
				if (WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR)
					StartCoroutine(WagonTextureDataProvider.Instance.Load(character));

				if (WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR)
					StartCoroutine(WagonVideoDataProvider.Instance.Load(character, false));

				StartCoroutine(CheckAssetsStatus());
			}
			else if (_status == WagonAssetStatus.LOADING)
			{
				if (!BundlesManager.Instance.IsVideoWagonBundleReady())
			    {
					AudioManager.Instance.PlayIfUnique("LupiSpeak03");
     			}
			}
			else
			{
				//Analytics
				AnalyticsManager.Instance.CurrentCharacter = _wagonId;
				// The last argument is true when the flag state includes New.
				AnalyticsManager.Instance.LogEvent("open_video_cart", MixpanelTool.BuildOpenedVideoCart(_wagonPosition, _wagonId, 
				                                                             _currentflagState == WagonBadgeInfo.FlagState.New || _currentflagState == WagonBadgeInfo.FlagState.ReadyAndNew), AnalyticsManager.TYPE_MIXPANEL, AnalyticsManager.PRODUCT_BRAVAVO, true);
				base.OnClick();
			}
		}
	}

	void OnDisable()
	{
		DayCycleManager.UnregisterWorldTimeListener(this);
		BadgeManager.notifyUpdateWagonFlag -= UpdateFlag;
		_disabled = true;
	}

	void OnEnable()
	{
		DayCycleManager.RegisterWorldTimeListener(this);
		BadgeManager.notifyUpdateWagonFlag += UpdateFlag;
		// These references are nulled after a successful load, hence the checks.
		if(_spinObject != null) _spinObject.SetActive(false);
		if(_retryButton != null) _retryButton.SetActive(false);

		// Coroutines stop on deactivation, so re-enabling while loading shows car_body_off and
		// restarts polling, and any other status shows car_body_on. The _disabled flag skips this
		// on the first enable, before Start.
		if (_disabled && !string.IsNullOrEmpty(WagonId))
		{
			if (_status == WagonAssetStatus.LOADING)
			{
				_skeletonAnimation.skeleton.SetAttachment(BodyAttachment, "car_body_off");
				StartCoroutine(CheckAssetsStatus());
			}
			else
			{
				_skeletonAnimation.skeleton.SetAttachment(BodyAttachment, "car_body_on");
			}
		}

		_disabled = false;
		SetWagonFlagState(BadgeManager.GetWagonState(_wagonId));
	}
	
	public void HandleDay()
	{
		StartCoroutine(TurnLight(false));
	}
	
	public void HandleNight()
	{
		StartCoroutine(TurnLight(true));
	}

	public IEnumerator TurnLight(bool on)
	{
		// Waits one frame before setting lamp_on or lamp_off.
		yield return null;
		if(on)
		{
			_skeletonAnimation.skeleton.SetAttachment(LampAttachment, "lamp_on");
		}
		else
		{
			_skeletonAnimation.skeleton.SetAttachment(LampAttachment, "lamp_off");
		}
	}

	private void AttachObjectsToSpine()
	{
		// As slot attachments, the stripe, flag and banner follow the skeleton's animation.
		_skeletonAnimation.skeleton.FindSlot (BlueStripePosition).Attachment		= new Spine.GameObjectAttachment (_blueStripeWithText, "Badge");
		_skeletonAnimation.skeleton.FindSlot (FlagSlotPosition).Attachment			= new Spine.GameObjectAttachment (_flagObject, "Flag");
		_skeletonAnimation.skeleton.FindSlot (BannerPosition).Attachment			= new Spine.GameObjectAttachment (_imagePivot.gameObject, "PreviewBanner");
	}

	private void UpdateFlag()
	{
		SetWagonFlagState(BadgeManager.GetWagonState(_wagonId));
	}

	public IEnumerator CheckAssetsStatus()
	{
		_status = WagonAssetStatus.LOADING;
		ApplySpineColor(_unaviableColor);

		// Polls every half second while either asset is loading or the video wagon bundle isn't
		// ready, with the spinner on and retry off.
		while (WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.LOADING ||
		       WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.LOADING ||
		       !BundlesManager.Instance.IsVideoWagonBundleReady())
		{
			_retryButton.SetActive(false);
			_spinObject.SetActive(true);
			yield return new WaitForSeconds(0.5F);
		}

		// An error in either asset ends in ERROR, with retry shown and the preview hidden. OnClick
		// then starts the reload.
		if (WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR ||
		    WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR)
		{
			_spinObject.SetActive(false);
			_retryButton.SetActive(true);
			ApplySpineColor(_unaviableColor);
			_imageObject.SetActive(false);
			_status = WagonAssetStatus.ERROR;
		}
		else
		{
			_imageObject.SetActive(true);
			_imageObject.renderer.material.mainTexture = WagonTextureDataProvider.Instance.GetVideoTextureById(WagonId);
			
			_skeletonAnimation.skeleton.SetAttachment(BodyAttachment, "car_body_on");
			
			_spinObject.SetActive(false);
			ApplySpineColor(Color.white);
			_retryButton.SetActive(false);

			// Spinner and retry are no longer needed after success, so their references are
			// dropped.
			_retryButton = null;
			_spinObject = null;

			_status = WagonAssetStatus.SUCCESS;


		}
	}

	private void SetWagonFlagState(WagonBadgeInfo.FlagState flagState)
	{
		_currentflagState = flagState;
		switch(_currentflagState)
		{
			//Text should nott appear when wagon has only earned flag
			//Example: New = Text, Earned = No text; New + Earned = Text
		case WagonBadgeInfo.FlagState.New:
			_blueStripeWithText.SetActive(true);
			_flagObject.gameObject.SetActive(true);
			// Each state picks a flag skin (status_new, status_ready or status_mixed), and None
			// hides both flag and stripe. A state outside these cases leaves the visuals as they
			// were.
			_flagObject.GetComponent<SkeletonAnimation>().skeleton.SetSkin("status_new");
			break;
		case WagonBadgeInfo.FlagState.Ready:
			_blueStripeWithText.SetActive(false);
			_flagObject.gameObject.SetActive(true);
			_flagObject.GetComponent<SkeletonAnimation>().skeleton.SetSkin("status_ready");
			break;
		case WagonBadgeInfo.FlagState.ReadyAndNew:
			_blueStripeWithText.SetActive(true);
			_flagObject.gameObject.SetActive(true);
			_flagObject.GetComponent<SkeletonAnimation>().skeleton.SetSkin("status_mixed");
			break;
		case WagonBadgeInfo.FlagState.None:
			_blueStripeWithText.gameObject.SetActive(false);
			_flagObject.gameObject.SetActive(false);
			break;
		}
	}

	public int GetWidth()
	{
		// Truncates the preview's world-space width, so 3.9 gives 3.
		return (int) _imageObject.GetComponent<MeshRenderer>().bounds.size.x;
	}

	private void ApplySpineColor(Color color)
	{
		_skeletonAnimation.skeleton.R = color.r;
		_skeletonAnimation.skeleton.G = color.g;
		_skeletonAnimation.skeleton.B = color.b;
		_skeletonAnimation.skeleton.A = color.a;
	}
}
