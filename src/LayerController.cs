/*
 * Builds one world layer from a prefab and passes calls on to the parts found in it. CreateLayer
 * creates the layer under this object and collects its CircleControllers, day-cycle color
 * controllers and backgrounds. The other public methods loop over those collections. Movement runs
 * through a per-frame UpdateCircleMovement plus touch calls, and StopMovement turns the distance
 * dragged into a speed.
 */
using System.Collections.Generic;
using UnityEngine;
using Syvelix.BravaVo;

public class LayerController : MonoBehaviour
{
	/// <summary>
	/// Supplies the prefab to instantiate and the z depth the instance is placed at.
	/// </summary>
	public WorldLayer _worldLayer;
	
	private LayerManager _layerManager;
	private List<CircleController> _layerCircleControllers;
	private DayCycleColorController[] _dayCycleColorControllers;
	private WorldBackground[] _worldBackgrounds;
	private List<GameObject> _layerObjects;
	
	private void Awake()
	{
		// The two arrays stay null until CreateLayer runs, so the day-cycle and fade methods need
		// CreateLayer to have run first.
		_layerCircleControllers = new List<CircleController>();
		_layerObjects = new List<GameObject>();
	}
	
	private void Update()
	{
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}

	public void Enable()
	{
		gameObject.SetActive(true);
	}

	public void TransiteLayerIn()
	{
		foreach (GameObject layerObject in _layerObjects)
		{
		}
	}
	
	public void TransiteLayerOut()
	{
		foreach (GameObject layerObject in _layerObjects)
		{
		}
	}
	
	public void CreateLayer(LayerManager layerManager)
	{
		_layerManager = layerManager;
		
		GameObject layerObject = (GameObject) Instantiate(_worldLayer.LayerObject);
		CircleController[] circleControllers = layerObject.GetComponentsInChildren<CircleController>();
		
		// SetParent keeps world position by default, so the prefab's local scale is copied back.
		// The layer depth replaces z while x and y are kept.
		layerObject.transform.SetParent(transform);
		layerObject.transform.localScale = _worldLayer.LayerObject.transform.localScale;
		layerObject.transform.localPosition = new Vector3(layerObject.transform.localPosition.x, layerObject.transform.localPosition.y, _worldLayer.Depth);

		// Only circles inside the new instance are tracked, and each one's GameObject is kept in
		// _layerObjects.
		int size = circleControllers.Length;
		for(int i = 0; i < size; ++i)
		{
			CircleController circleController = circleControllers[i];
			_layerCircleControllers.Add(circleController);
			_layerObjects.Add(circleController.gameObject);
		}

		// These searches start from this object, not the instance, so they find matching children
		// anywhere under it, including those from an earlier CreateLayer call.
		_dayCycleColorControllers = GetComponentsInChildren<DayCycleColorController>();
		_worldBackgrounds = GetComponentsInChildren<WorldBackground>();
	}
	
	public void SetAsDay()
	{
		foreach (DayCycleColorController dayCycleColorController in _dayCycleColorControllers)
		{
			dayCycleColorController.SetAsDay();
		}
	}
	
	public void SetAsNight()
	{
		foreach (DayCycleColorController dayCycleColorController in _dayCycleColorControllers)
		{
			dayCycleColorController.SetAsNight();
		}
	}

	public void TransitionDayNight(float t)
	{
		foreach (DayCycleColorController dayCycleColorController in _dayCycleColorControllers)
		{
			dayCycleColorController.TransitionDayNight(t);
		}	
	}

	public void TransitionNightDay(float t)
	{
		foreach (DayCycleColorController dayCycleColorController in _dayCycleColorControllers)
		{
			dayCycleColorController.TransitionNightDay(t);
		}	
	}

	public void FadeOut(float t)
	{
		foreach (WorldBackground worldBackground in _worldBackgrounds)
		{
			worldBackground.FadeOut(t);
		}
	}

	public void FadeIn(float t)
	{
		foreach (WorldBackground worldBackground in _worldBackgrounds)
		{
			worldBackground.FadeIn(t);
		}
	}
	
	public void StartMovement()
	{
		foreach (CircleController circleController in _layerCircleControllers)
		{
			circleController.Speed = 0;
		}
	}
	
	public void StopMovement(float frameCounts)
	{
		foreach (CircleController circleController in _layerCircleControllers)
		{
			// The drag gathered during the touch is spread over the given frame count to give the
			// release speed: a drag of 30 over 10 frames gives 3. DragDistance is then reset for
			// the next touch.
			circleController.Speed = circleController.DragDistance / frameCounts;
			circleController.DragDistance = 0;
		}
	}
	
	public void Rotate(float offset)
	{
		foreach (CircleController circleController in _layerCircleControllers)
		{
			circleController.Rotate(offset);
		}
	}
	
	public void UpdateCircleMovement()
	{
		foreach (CircleController circleController in _layerCircleControllers)
		{
			// Inertia is skipped while a touch is in progress, so only the regular speed applies
			// under the finger.
			if (!_layerManager.PerformingTouch)
			{
				circleController.PerformInertia();				
			}

			circleController.PerformRegularSpeed();
		}
	}
	
	public void TouchMovement(float offset)
	{
		foreach (CircleController circleController in _layerCircleControllers)
		{
			// DragDistance grows by the offset times the current speed, and StopMovement later
			// turns it into a speed.
			circleController.DragDistance += offset * circleController.Speed;
			circleController.Rotate(offset);
			circleController.PerformInertia();
			circleController.PerformRegularSpeed();
		}
	}
	
	public void ClearLayer()
	{
		// Only the circle list is emptied; the layer objects and found components are kept.
		_layerCircleControllers.Clear();
	}
}
