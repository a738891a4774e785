/*
 * Playground wagon that fixes its localized titles and clown to Spine slots, then stays tinted as
 * unavailable while it polls for the playground bundle. A click during loading only plays a voice
 * cue; once the bundle is loaded, a click logs an event and goes on to WagonController.OnClick.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class SkinnablePlaygroundWagonController : WagonController
{
	public GameObject _spinObject;
	public SkeletonAnimation _skeletonAnimation;
	public GameObject _clown;
	public Color _unaviableColor = Color.white;
	
	public TextMesh _title1;    
	public TextMesh _title2;
	public Sprite _playGroundSelection;
	
	public SkeletonAnimation SkeletonAnimation
	{
		get
		{
			return _skeletonAnimation;
		}
	}

	private WagonAssetStatus _status;
	private bool _disabled;

	void Start()
	{
		base.Start();
		
		Spine.Slot staticTextPos = _skeletonAnimation.skeleton.FindSlot("text_position_01");
		staticTextPos.Attachment = new Spine.GameObjectAttachment(_title1.gameObject, "Title");
		// The title text takes the slot's setup color so it matches the skeleton art.
		_title1.color = new Color(staticTextPos.Data.R,staticTextPos.Data.G,staticTextPos.Data.B,staticTextPos.Data.A);
		
		staticTextPos = _skeletonAnimation.skeleton.FindSlot("text_position_02");
		staticTextPos.Attachment = new Spine.GameObjectAttachment(_title2.gameObject, "Title");
		_title2.color = new Color(staticTextPos.Data.R,staticTextPos.Data.G,staticTextPos.Data.B,staticTextPos.Data.A);
		
		_skeletonAnimation.skeleton.FindSlot("clown_position").Attachment = new Spine.GameObjectAttachment(_clown, "Clown");
		
		_title1.text = LocationProvider.Instance.GetString("PlaygroundWagonTitle1Key");
		_title2.text = LocationProvider.Instance.GetString("PlaygroundWagonTitle2Key");
		
		StartCoroutine(CheckAssetsStatus());
	}

	private void OnClick()
	{
		if(_status == WagonAssetStatus.LOADING)
		{
			if(!BundlesManager.Instance.IsPlaygroundBundleReady())
			{
				AudioManager.Instance.PlayIfUnique("LupiSpeak03");
			}
		}
		else
		{
			AnalyticsManager.Instance.LogEvent("opens_playground", MixpanelTool.BuildOpensPlaygroundEvent(), AnalyticsManager.TYPE_MIXPANEL, AnalyticsManager.PRODUCT_BRAVAVO, true);
			base.OnClick();
		}
	}

	void OnDisable()
	{
		_disabled = true;
	}

	void OnEnable()
	{
		// Deactivating the GameObject stops its coroutines, so re-enabling it while still loading
		// restarts polling. _disabled keeps the first OnEnable, which runs before Start, from
		// starting a second poll.
		if (_disabled && !string.IsNullOrEmpty(WagonId) && _status == WagonAssetStatus.LOADING)
			StartCoroutine(CheckAssetsStatus());

		_disabled = false;
	}
	
	public IEnumerator CheckAssetsStatus()
	{
		_status = WagonAssetStatus.LOADING;
		ApplySpineColor(_unaviableColor);

		while (!BundlesManager.Instance.IsPlaygroundBundleReady())
		{
			// The spinner is started and shown whenever it isn't already playing, and polling
			// repeats every half second until the bundle is ready.
			if(_spinObject != null && !_spinObject.animation.isPlaying)
			{
				_spinObject.animation.Play();
				_spinObject.renderer.enabled = true;
			}

			yield return new WaitForSeconds(0.5F);
		}

		// Once the bundle is ready, the spinner is destroyed and its reference dropped, so later
		// checks skip it.
		if(_spinObject != null)
		{
			Destroy (_spinObject);
			_spinObject = null;
		}

		_status = WagonAssetStatus.SUCCESS;
		ApplySpineColor(Color.white);
	}

	private void ApplySpineColor(Color color)
	{
		// Tints the whole skeleton; white shows the art as it is.
		_skeletonAnimation.skeleton.R = color.r;
		_skeletonAnimation.skeleton.G = color.g;
		_skeletonAnimation.skeleton.B = color.b;
		_skeletonAnimation.skeleton.A = color.a;
	}
}
