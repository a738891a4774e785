/*
 * Drives three groups of LayerController: world layers that move and recolor, and day-only and
 * night-only layers that are switched on or off and faded. Start has every layer create itself
 * with this manager, and touch input is passed on to the world layers. As a day-cycle listener
 * registered while enabled, it runs a two-phase transition on each day or night event. Each
 * transition first fades the outgoing sky layers over five seconds, then switches sets and
 * recolors the world while fading the incoming sky layers over another five.
 */
using System.Collections;
using UnityEngine;
using Syvelix.BravaVo;
using System.Collections.Generic;

public class LayerManager : MonoBehaviour, IDayCycleListener {
	
	/// <summary>
	/// True from StartMovement until StopMovement.
	/// </summary>
	private bool _performingTouch;
	
	public bool PerformingTouch {
		get{return _performingTouch;}
	}
	
	public LayerController[] _worldLayers;
	public LayerController[] _dayLayers;
	public LayerController[] _nightLayers;
	

	private WorldBackground _dayBackground;
	private WorldBackground _nightBackground;
	
    private bool _enabled;

	private bool _isDayTime = true;
	
	// Use this for initialization
	void Start () {
		CreateWorldLayers();
	}

    void CreateWorldLayers() {
        CreateLayer(_worldLayers);
        CreateLayer(_dayLayers);
        CreateLayer(_nightLayers);
    }

    void CreateLayer(LayerController[] layerList) {
        foreach (LayerController controller in layerList) {
            controller.CreateLayer(this);
        }
    }

    /// <summary>
    /// Only switches which sky set is active and snaps the world layers to the day color; no
    /// blending happens here.
    /// </summary>
    private void SetDay() {
        foreach (LayerController layer in _dayLayers)
            layer.Enable();
        foreach (LayerController layer in _nightLayers)
            layer.Disable();
        foreach (LayerController layer in _worldLayers)
            layer.SetAsDay();
    }

    private void SetNight() {
        foreach (LayerController layer in _nightLayers)
            layer.Enable();
        foreach (LayerController layer in _dayLayers)
            layer.Disable();
        foreach (LayerController layer in _worldLayers)
            layer.SetAsNight();
    }

    public void StartMovement() {
        _performingTouch = true;
        foreach (LayerController layer in _worldLayers)
            layer.StartMovement();

    }

    /// <summary>
    /// Waits one frame, then snaps to whichever state the latest HandleDay or HandleNight stored,
    /// with no fade.
    /// </summary>
    IEnumerator InitializeDayCycle() {
        yield return null;
        if (_isDayTime) SetDay();
        else SetNight();
    }

    /// <summary>
    /// Alternates the two full transitions with no end; it stops only when StopAllCoroutines runs
    /// in OnDisable.
    /// </summary>
    IEnumerator DayNightCycle() {
        while (true) {
            yield return StartCoroutine(TransitionDayNight());
            yield return StartCoroutine(TransitionNightDay());
        }
    }

    IEnumerator TransitionDayNight() {
        yield return StartCoroutine(TransitionSkyDayNight(5f));
        yield return StartCoroutine(TransitionWorldDayNight(5f));
    }

    /// <summary>
    /// SetDay runs first so the day layers are enabled while they fade. percentage is currentTime /
    /// duration and stays below 1: with duration 5, a frame at 2.5 seconds gives 0.5, and the loop
    /// exits before any frame reaches 1.
    /// </summary>
    IEnumerator TransitionSkyDayNight(float duration) {
        yield return null;
        SetDay();
        float currentTime = 0f;
        float percentage = 0f;
        while (currentTime < duration) {
            percentage = currentTime/duration;
            
            foreach (LayerController controller in _dayLayers) {
                controller.TransitionDayNight(percentage);
                controller.FadeOut(percentage);
            }
            currentTime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator TransitionWorldDayNight(float duration) {
        float currentTime = 0f;
        float percentage = 0f;

        // Disables the day layers that just faded out and enables the night layers before they
        // fade in.
        SetNight();
        while (currentTime < duration) {
            percentage = currentTime/duration;
            foreach (LayerController controller in _worldLayers) {
                controller.TransitionDayNight(percentage);
            }
            foreach (LayerController controller in _nightLayers) {
                controller.TransitionDayNight(percentage);
                controller.FadeIn(percentage);
            }
            currentTime += Time.deltaTime;
            yield return null;
        }
        
    }
    
    IEnumerator TransitionNightDay() {
        yield return StartCoroutine(TransitionSkyNightDay(5f));
        yield return StartCoroutine(TransitionWorldNightDay(5f));
    }

    IEnumerator TransitionSkyNightDay(float duration) {
        yield return null;
        SetNight();
        float currentTime = 0f;
        float percentage = 0f;
            
        while (currentTime < duration) {
            percentage = currentTime/duration;
            foreach (LayerController controller in _nightLayers) {
                controller.TransitionNightDay(percentage);
                controller.FadeOut(percentage);
            }
            currentTime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator TransitionWorldNightDay(float duration) {
        float currentTime = 0f;
        float percentage = 0f;

        // Mirrors the night switch: night layers are turned off, day layers on, and world layers
        // snapped to day before the blend.
        SetDay();
        while (currentTime < duration) {
            percentage = currentTime/duration;
            foreach (LayerController controller in _worldLayers) {
                controller.TransitionNightDay(percentage);
            }
            foreach (LayerController controller in _dayLayers) {
                controller.TransitionNightDay(percentage);
                controller.FadeIn(percentage);
            }
            currentTime += Time.deltaTime;
            yield return null;
        }
    }   

    public void UpdateAllLayersMovement() {
        foreach(LayerController layer in _worldLayers) {
            layer.UpdateCircleMovement();
        }
    }

    /// <summary>
    /// frameCounts is passed on unchanged to each world layer.
    /// </summary>
    public void StopMovement(float frameCounts) {
        _performingTouch = false;
        foreach (LayerController layer in _worldLayers)
            layer.StopMovement(frameCounts);
        }

    public void TouchMovement(float offset) {
        foreach (LayerController layer in _worldLayers)
            layer.TouchMovement(offset);
    }
	

	public void Rotate(float offset) {
		foreach(LayerController layer in _worldLayers) {
            layer.Rotate (offset);
		}
	}

    public void ClearManager() { 
        foreach (LayerController controller in _worldLayers) {
            controller.ClearLayer();
        }
    }
    
    void OnEnable() {
        DayCycleManager.RegisterWorldTimeListener(this);
        _enabled = true;
    }

    void OnDisable() {
        // Any transition in progress stops at its current percentage, so layers keep their partial
        // colors and fades.
        StopAllCoroutines();
        DayCycleManager.UnregisterWorldTimeListener(this); 
        _enabled = false;
    }

	public void HandleNight() {
		_isDayTime = false;
		// A transition runs only while enabled; otherwise the state is applied directly a frame
		// later.
		if(_enabled) {
			StartCoroutine(TransitionDayNight());
		}
		else {
			StartCoroutine(InitializeDayCycle());
		}
	}
	
	public void HandleDay() {
		_isDayTime = true;
		if(_enabled) {
			StartCoroutine(TransitionNightDay());
		}
		else {
			StartCoroutine(InitializeDayCycle());
		}
	}
}
