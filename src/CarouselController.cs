/*
 * Runs a rotatable six-slot carousel driven by the first touch. A touch that begins within 0.8
 * world units of the centre grabs the carousel, and horizontal motion then turns its z rotation;
 * other touches only enter Dragging. Releasing after a real drag starts a coroutine that picks the
 * 60-degree slot, reports its mode through PerformModeChange and eases the rotation onto it. Every
 * frame the angle is also mapped to a slot, and a sound plays when the slot changes.
 */
using UnityEngine;
using System;
using System.Collections;

using System.Collections.Generic;

using Syvelix.BravaVo;

public class CarouselController : MonoBehaviour
{
	public Camera _camera;
	public AnimationCurve _carouselAnimationSpeedCurve;
	public GameObject[] _carouselButtons;

	public Action<MagicPianoGameController.MagicPianoMode> PerformModeChange;
	
	public enum DragState { Dragging, DraggingCarousel, None };
	public DragState _currentState = DragState.None;

	/// <summary>
	/// False until the first Drag after a release, so that frame only records x instead of rotating
	/// by a jump from a stale position.
	/// </summary>
	private bool _carouselRotationInitialized;
	private float _lastXMousePosition;
	private int _degree;
	private int _lastDegree;

	private Vector3 _clickPosition;

	private MagicPianoGameController.MagicPianoMode _magicPianoMode = MagicPianoGameController.MagicPianoMode.PIANO;

	/// <summary>
	/// While true, Click ignores new touches and CarouselButton ignores clicks.
	/// </summary>
	private bool _countDownOnGoing;

	public DragState CurrentState {
		get {
			return _currentState;
		}
	}

	public bool CountDownOnGoing {
		get {
			return _countDownOnGoing;
		}
		set {
			_countDownOnGoing = value;
		}
	}

	private void Awake()
	{
		// Each button gets a six-vertex prism: a triangle scaled by 288 with y stretched 1.25
		// times, extruded 288 units in z. The same Mesh serves as both the visible mesh and the
		// collider.
		for(int i = 0; i < _carouselButtons.Length; ++i)
		{
			_carouselButtons[i].AddComponent(typeof(MeshCollider));
			_carouselButtons[i].AddComponent(typeof(MeshFilter));
			
			float sizeMultiplier = 1.25f;
			
			Vector3 p0 = new Vector3( 0, 1 * sizeMultiplier, 0) * 0.288f * 1000;
			Vector3 p1 = new Vector3( 0.866f, -0.5f * sizeMultiplier, 0) * 0.288f * 1000;
			Vector3 p2 = new Vector3( -0.866f, -0.5f * sizeMultiplier, 0) * 0.288f * 1000;
			
			Vector3 p3 = new Vector3( 0, 1 * sizeMultiplier, 1) * 0.288f * 1000;
			Vector3 p4 = new Vector3( 0.866f, -0.5f * sizeMultiplier, 1) * 0.288f * 1000;
			Vector3 p5 = new Vector3( -0.866f, -0.5f * sizeMultiplier, 1) * 0.288f * 1000;
			
			Mesh buttonCollider = new Mesh();
			buttonCollider.name = "Collider";
			buttonCollider.vertices = new Vector3[]{p0, p1, p2, //Top face
													p3, p4, p5}; //Bot face
			buttonCollider.triangles = new int[]{0, 1, 2, 3, 1, 0, //P0
													4, 1, 3, 0, 2, 3, //P2
													2, 5, 3, 4, 2, 1, //P4
													4, 5, 2, 5, 4, 3};
			
			_carouselButtons[i].GetComponent<MeshFilter>().mesh = buttonCollider;
			_carouselButtons[i].GetComponent<MeshCollider>().sharedMesh = buttonCollider;
		}
	}

	private void Update ()
	{
		// Touch handling runs first so the slot check sees the rotation set by this frame's drag.
		UpdateTouch();
		PlaySound();
	}

	/// <summary>
	/// Mouse-button form of the same state machine: a press calls Click, a release ends either
	/// drag, and holding keeps turning the carousel.
	/// </summary>
	private void UpdateEditor()
	{
		switch (_currentState)
		{
			case DragState.None:
				if (Input.GetButtonDown("Fire1")) 
				{
					Click();
				}
				break;
			case DragState.Dragging:
				if (Input.GetButtonUp("Fire1"))
				{
					Release();
				}
				break;
			case DragState.DraggingCarousel:
				if(Input.GetButtonUp("Fire1"))
				{
					Release();
				}
				else
				{
					Drag();
				}
				break;
		}
	}

	private void UpdateTouch()
	{
		// Only the first touch is read; if every touch lifts without an Ended phase being seen,
		// the outer else still releases.
		if (Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);
			if( t.phase == TouchPhase.Began)
			{
				Click();
			}
			else if((t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary) 
				&& _currentState == DragState.DraggingCarousel)
			{
				Drag();
			} 
			else if(t.phase == TouchPhase.Ended && _currentState != DragState.None)
			{
				Release();
			}
		}
		else if (_currentState != DragState.None)
		{
			Release();
		}
	}

	public void Reset()
	{
		transform.eulerAngles = Vector3.zero;
	}

	private void Click()
	{
		if (!_countDownOnGoing)
		{
			_lastDegree = Mathf.RoundToInt(transform.eulerAngles.z);
			
			Vector3 mousePosition = _camera.ScreenToWorldPoint(Input.mousePosition);
			mousePosition.z = 0;
			
			Vector3 position = transform.position;
			position.z = 0;
			
			Vector3 offset = mousePosition - position;
			// Grabbing cancels any snap coroutine still running. Touches farther out enter
			// Dragging, which never rotates the carousel.
			if(offset.magnitude < 0.8f)
			{
				StopAllCoroutines();
				_clickPosition = _camera.ScreenToWorldPoint(Input.mousePosition);
				_currentState = DragState.DraggingCarousel;
			}
			else
			{
				_currentState = DragState.Dragging;
			}
		}
	}
	
	private void Drag()
	{
		Vector3 position = _camera.ScreenToWorldPoint(Input.mousePosition);
		
		if(!_carouselRotationInitialized)
		{
			_lastXMousePosition = position.x;
			_carouselRotationInitialized = true;
		}
		else
		{
			if(_lastXMousePosition > position.x)
			{
				// Each world unit of horizontal movement turns the carousel 75 degrees; for
				// example, moving 0.2 right adds 15 degrees.
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z - ((_lastXMousePosition - position.x) * 75));
			}
			else if(_lastXMousePosition < position.x)
			{
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + ((position.x - _lastXMousePosition) * 75));
			}
			
			_lastXMousePosition = position.x;
		}
	}

	private void PlaySound()
	{
		_degree = Mathf.RoundToInt(transform.eulerAngles.z);
		
		// Maps the angle to the nearest slot, with 330 to 29 wrapping to 0; for example, 95
		// becomes 120.
		if(_degree >= 330 || _degree < 30)
		{
			_degree = 0;
		}
		else if(_degree >= 30 && _degree < 90)
		{
			_degree = 60;
		}
		else if(_degree >= 90 && _degree < 150)
		{
			_degree = 120;
		}
		else if(_degree >= 150 && _degree < 210)
		{
			_degree = 180;
		}
		else if(_degree >= 210 && _degree < 270)
		{
			_degree = 240;
		}
		else if(_degree >= 270 && _degree < 330)
		{
			_degree = 300;
		}
		
		if(_lastDegree != _degree)
		{
			_lastDegree = _degree;
			if (AudioManager.Instance != null)
			{
				AudioManager.Instance.PlayWithDynamicAudioSource("CarouselSelect");
			}
		}
	}
	
	private void Release()
	{
		if (_currentState == DragState.DraggingCarousel)
		{
			_carouselRotationInitialized = false;
			Vector3 releasePosition = _camera.ScreenToWorldPoint(Input.mousePosition);
			
			// A release within 0.05 world units of the press point counts as a tap, and the
			// carousel is left unsnapped with no mode change.
			if ((_clickPosition - releasePosition).magnitude >= 0.05f)
			{
				StartCoroutine(FixCarouselPosition());
			}
		}

		_currentState = DragState.None;
	}
	
	private IEnumerator FixCarouselPosition()
	{
		// Ranges here include their top bound, (30, 90] and so on, while PlaySound uses [30, 90);
		// anything outside (30, 330] is PIANO at 0.
		float currentZ = transform.eulerAngles.z;
		float center = 0;
		if(currentZ > 30 && currentZ <= 90)
		{
			center = 60;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.ANIMALS;
		}
		else if(currentZ > 90 && currentZ <= 150)
		{
			center = 120;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.NUMBERS;
		}
		else if(currentZ > 150 && currentZ <= 210)
		{
			center = 180;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.COLORS;
		}
		else if(currentZ > 210 && currentZ <= 270)
		{
			center = 240;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.LEAVES;
		}
		else if(currentZ > 270 && currentZ <= 330)
		{
			center = 300;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.STARS;
		}
		else
		{
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.PIANO;
		}

		ChangeMode(_magicPianoMode);

		float currentTime = 0;
		Vector3 rotation = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
		// Each frame steps by 5 times the speed curve. For slot 0 above 330 it turns upward until
		// the reported angle wraps past 360; below 30 it turns downward until it wraps near 360.
		if(transform.eulerAngles.z > center)
		{
			if(center == 0 && transform.eulerAngles.z > 330)
			{
				while (transform.eulerAngles.z > 330 && transform.eulerAngles.z < 360)
				{
					transform.eulerAngles = rotation;
					currentTime += Time.deltaTime;
					rotation.z += 5 * _carouselAnimationSpeedCurve.Evaluate(currentTime);
					
					yield return null;
				}
			}
			else if(center == 0 && transform.eulerAngles.z < 30)
			{
				while (transform.eulerAngles.z < 30)
				{
					transform.eulerAngles = rotation;
					currentTime += Time.deltaTime;
					rotation.z -= 5 * _carouselAnimationSpeedCurve.Evaluate(currentTime);
					
					yield return null;
				}
			}
			else
			{
				while (transform.eulerAngles.z > center)
				{
					transform.eulerAngles = rotation;
					currentTime += Time.deltaTime;
					rotation.z -= 5 * _carouselAnimationSpeedCurve.Evaluate(currentTime);
					
					yield return null;
				}
			}
		}
		else
		{
			while(transform.eulerAngles.z < center)
			{
				transform.eulerAngles = rotation;
				currentTime += Time.deltaTime;
				rotation.z += 5 * _carouselAnimationSpeedCurve.Evaluate(currentTime);
				
				yield return null;
			}
		}
		
		// The snap removes the last step's overshoot; for slot 0 it also undoes the wrap.
		rotation.z = center;
		transform.eulerAngles = rotation;
	}

	public void ChangeMode(MagicPianoGameController.MagicPianoMode magicPianoMode)
	{
		if (PerformModeChange != null)
		{
			PerformModeChange(magicPianoMode);
		}
	}
}
