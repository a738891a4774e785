/*
 * Extends WagonController for the playground car. While the playground bundle is not ready, it
 * shows a spinner, greys the sprite, and clicks only play a speech clip. Once ready, it restores
 * the sprite, removes the spinner, and lets clicks log an event and run the base click.
 */
using System.Collections;
using Syvelix.BravaVo;
using UnityEngine;

public class PlaygroundWagonController : WagonController
{
	
	public GameObject _spinObject;
	public SpriteRenderer _sprite;
	public UILabel _title;
	public Sprite _playGroundSelection;
	
	private WagonAssetStatus _status = WagonAssetStatus.LOADING;
	private bool _disabled = false;
	
	void Start()
	{
		base.Start();
		Destroy(_title.gameObject);
		_title = null;
		
		StartCoroutine(CheckAssetsStatus());
	}
	
	void OnClick()
	{
		if (_status == WagonAssetStatus.LOADING)
		{
			if (!BundlesManager.Instance.IsPlaygroundBundleReady())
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
		// Unity stops coroutines when an object is deactivated, so this flag lets OnEnable restart
		// a check cut short.
		_disabled = true;
	}
	
	void OnEnable() 
	{
		// On the first enable, during instantiation, WagonId is still empty and _disabled is
		// false, so only Start launches the check.
		if (_disabled && !string.IsNullOrEmpty(WagonId) && _status == WagonAssetStatus.LOADING) 
		{
			StartCoroutine(CheckAssetsStatus());
		}
		
		_disabled = false;
	}
	
	public IEnumerator CheckAssetsStatus() 
	{
		_status = WagonAssetStatus.LOADING;
		
		// Polls every half second, restarting the spinner whenever it has stopped.
		while (!BundlesManager.Instance.IsPlaygroundBundleReady()) 
		{
			if (!_spinObject.animation.isPlaying)
			{
				_spinObject.animation.Play();
				_spinObject.renderer.enabled = true;
				_sprite.color = new Color (0.5f, 0.5f, 0.5f, 1);
			}
			
			yield return new WaitForSeconds(0.5f);
		}
		
		if (_sprite != null) 
		{
			_sprite.color = new Color (1, 1, 1, 1);
		}
		
		Destroy(_spinObject);
		_spinObject = null;
		
		_status = WagonAssetStatus.SUCCESS;
	}
}
