/*
 * Switches a UITexture light: day-cycle callbacks turn it off by day and on by night, and a click
 * flips it, plays the matching sound and logs which way it went.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class LightController : MonoBehaviour, IDayCycleListener
{
	UITexture _light;
	
	/// <summary>
	/// The texture is fetched before registering so that callbacks find it set, and unregistering
	/// in OnDisable ends callbacks to a disabled object.
	/// </summary>
	private void OnEnable()
	{
		_light = gameObject.GetComponent<UITexture>();
		DayCycleManager.RegisterWorldTimeListener(this);
	}
	
	private void OnDisable()
	{
		DayCycleManager.UnregisterWorldTimeListener(this);
	}
	
	public void HandleDay()
	{
		_light.enabled = false;

	}
	
	public void HandleNight()
	{
		_light.enabled = true;
	}
	
	void OnClick()
	{	
		if (_light.enabled)
		{
			_light.enabled = false;
			AudioManager.Instance.Play("TrainLightOff");
		}
		else
		{
			_light.enabled = true;
			AudioManager.Instance.Play("TrainLightOn");
		}
		
		string eventLabel = "Train light clicked on";
		
		// The label is chosen from the state after the flip.
		if (!_light.enabled)
			eventLabel = "Train light clicked off";
		
		AnalyticsManager.Instance.LogEvent(eventLabel,AnalyticsManager.TYPE_FLURRY,AnalyticsManager.PRODUCT_MIDALIA);
	}
}
