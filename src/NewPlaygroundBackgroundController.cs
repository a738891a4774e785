/*
 * Builds two gradient backgrounds, one for day and one for night, and shows whichever matches the
 * world time. Awake creates both meshes from the same corner vectors and three colours each,
 * parents them under this object and copies its layer. Unity runs Awake before OnEnable, so both
 * objects exist by the time OnEnable registers with the day-cycle manager, which then calls
 * HandleDay or HandleNight. Each handler flips both objects together, so exactly one gradient is
 * active afterwards.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class NewPlaygroundBackgroundController : MonoBehaviour, IDayCycleListener
{
	private const int GradientLayer = 7;
	
	private GameObject _nightGradient;
	private GameObject _dayGradient;

	private Vector2 _gradientBegin = new Vector2 (-3f, -1.2f);
	private Vector2 _gradientEnd = new Vector2 (3f, 0.58f);
	
	private Color _dayBottomColor = new Color (0.992f, 0.984f, 0.737f, 1f);
	private Color _dayMiddleColor = new Color (0.753f, 0.969f, 0.925f, 1f);
	private Color _dayTopColor = new Color (0.376f, 0.859f, 0.906f, 1f);
	
	private Color _nightBottomColor = new Color (1f, 0.984f, 0.718f, 1f);
	private Color _nightMiddleColor = new Color (0.156f, 0.278f, 0.584f, 1f);
	private Color _nightTopColor = new Color (0.039f, 0.058f, 0.321f, 1f);
	
	private void Awake ()
	{
		// The layer passed in here is replaced a few lines below with this object's own layer.
		_nightGradient = GraphicUtils.CreateGradientObject (GraphicUtils.CreateGradientMesh (_nightTopColor, _nightMiddleColor, _nightBottomColor, _gradientBegin, _gradientEnd), GradientLayer);
		
		_nightGradient.transform.SetParent (this.transform);
		
		_dayGradient = GraphicUtils.CreateGradientObject (GraphicUtils.CreateGradientMesh (_dayTopColor, _dayMiddleColor, _dayBottomColor, _gradientBegin, _gradientEnd), GradientLayer);
		
		_dayGradient.transform.SetParent (this.transform);
		
		_nightGradient.layer = this.gameObject.layer;
		
		_dayGradient.layer = this.gameObject.layer;
		
		_nightGradient.tag = "NotDisable";
		_dayGradient.tag = "NotDisable";
		
		// Scale triples x and y and zeroes z, flattening the mesh onto its parent's plane.
		_nightGradient.transform.localScale = new Vector3 (3, 3, 0);
		
		_dayGradient.transform.localScale = new Vector3 (3, 3, 0);
	}
	
	void OnEnable ()
	{
		DayCycleManager.RegisterWorldTimeListener (this);
	}
	
	void OnDisable ()
	{
		DayCycleManager.UnregisterWorldTimeListener (this);
	}
	
	public void HandleNight ()
	{
		// Writes only when the state differs, so repeated night notifications leave both objects
		// untouched.
		if (!_nightGradient.active || _dayGradient.active) {
			_nightGradient.active = true;
			_dayGradient.active = false;
		}
	}
	
	public void HandleDay ()
	{
		if (_nightGradient.active || !_dayGradient.active) {
			_nightGradient.active = false;
			_dayGradient.active = true;
		}
	}
}
