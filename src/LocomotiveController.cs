/*
 * Builds and drives the train: a locomotive, a playground car and one video wagon per character,
 * each placed on a shared circle through its CircleController. Awake stores the instance and
 * builds the train, and the static ResetLocomotive and GoToWagon reach it through that field. Each
 * frame it activates only items whose accumulated angle lies strictly between 0 and 180. It then
 * applies an elastic pull that rotates the world back when the locomotive drops below 90 degrees
 * or the last item passes 90. The first and last circle controllers are published on WorldManager
 * for that pull and cleared on destroy.
 */
using System;
using System.Collections;
using Syvelix.BravaVo;
using UnityEngine;
using System.Collections.Generic;


public class LocomotiveController : MonoBehaviour
{
	private const int PlaygroundWagonPosition = 0;
	/// <summary>
	/// Multiplies a sprite's world width to get the angular spacing added to the running position;
	/// the playground uses one less.
	/// </summary>
	private const float SceneCameraScale = 20;
	private const float Bounds2Angle = 20;
	private const float MinCompression = 25f; // minimum angle of rotation [-90, 90] - clampiado pela classe
	private const float MaxCompression = 50f; // max angle before release - clampiado pela classe
	/// <summary>
	/// At the start of a pull the step is compression times this value, and it shrinks to this
	/// value as the tracked end nears 90.
	/// </summary>
	private const float SpringConstant = 0.25f;
	
	/// <summary>
	/// The locomotive starts at this plus 2, and each car at this minus the running position, so
	/// later cars sit at lower angles.
	/// </summary>
	private const float WagonInitialAngle = 40f;
	private const float LocomotiveRadius  = 1.7f ;
	private const float WagonRadiusOffset = 0.6f;
	private const float TrainAngleOffset = 0.615f;


	public GameObject _locomotivePrefab;
	public GameObject _wagonPrefab;
	public GameObject _playgroundPrefab;
	/// <summary>
	/// How far, in degrees, the tracked end was dragged past 90; raised to at least MinCompression
	/// while a pull is active and reset to 0 when both ends are in range.
	/// </summary>
	private float _compression;
	/// <summary>
	/// Once set, the pull runs even while the button is still held; a new press or both ends back
	/// in range clear it.
	/// </summary>
	private bool _releasedByCompression;

	private List<GameObject> _locomotiveItems = new List<GameObject>();
	/// <summary>
	/// Circle controllers of the built items in build order, added alongside _locomotiveItems and
	/// read for the visibility check.
	/// </summary>
	private List<CircleController> _wagonCicleControllers = new List<CircleController>();
	private const string WagonNamePrefix = "Wagon_";
	private const string WagonChildImageName = "Image";
	private const string WagonThumbCacheName = "Wagons";
	
	private static LocomotiveController _instance = null;
	void Awake()
	{
		// The static methods reach only the most recently awakened controller.
		_instance = this;
		InitTrain();
		
	}
	void OnDestroy()
	{
		// After this, ResetLocomotive does nothing, and the WorldManager fields no longer point at
		// controllers of this train.
		_instance = null;
		WorldManager.FirstLocomotiveCircleController = null;
		WorldManager.LastLocomotiveCircleController = null;
	}

	void Update()
	{
		// Visibility uses the angles as they stand before this frame's pull.
		DisableInvisibleWagons();		
		ApplyElastic();	
	}

	void DisableInvisibleWagons()
	{
		foreach(CircleController wagon in _wagonCicleControllers)
		{
			// Example: an item at 45 degrees is shown, while one at 0, 180 or 200 is hidden;
			// SetActive runs only when the state changes.
			if(wagon.AccumulatedAngle > 0 && wagon.AccumulatedAngle < 180)
			{
				if(!wagon.gameObject.active)
				{
					wagon.gameObject.SetActive(true);
				}
			}
			else
			{
				if(wagon.gameObject.active)
				{
					wagon.gameObject.SetActive(false);
				}
			}
		}
	}
	
	

	void ApplyElastic()
	{

		CircleController lastWagon = WorldManager.LastLocomotiveCircleController;
		CircleController locomotive = WorldManager.FirstLocomotiveCircleController;
		
		// detects mouse button down/up
		if (Input.GetMouseButtonDown(0))
		{
			// A new press cancels a forced release and gives control back to the finger.
			_releasedByCompression = false;
		}
		else if (_compression > MaxCompression)
		{
			// Dragging past MaxCompression forces a release even while the button is held.
			_releasedByCompression = true;
		}
		
		// applying elastic band effect
		if (WorldManager.WorldStarted())
		{
			// The locomotive below 90 means the train was pulled too far back, so the pull rotates
			// the world by positive steps until it reaches 90.
			if (locomotive.AngleInDegrees < 90)
			{
				// Raising compression to the minimum gives a first step of at least 6.25 degrees,
				// even after a tiny drag.
				if (_compression < MinCompression)
				{
					_compression = MinCompression;
				}

				if (!Input.GetMouseButton(0) || _releasedByCompression)
				{	
					// if was touched and released
					float offset = _compression * SpringConstant;
					// Example: with compression 40 the offset is 10; with the locomotive at 45, t
					// is 0.5 and the step is Lerp(10, 0.25, 0.5) = 5.125, shrinking toward 0.25
					// near 90.
					float lerpResult = Mathf.Lerp(offset, SpringConstant, locomotive.AngleInDegrees / 90f);
					
					// Example: at 88 degrees a step of 5 becomes 2, so the locomotive stops
					// exactly at 90.
					if (locomotive.AngleInDegrees + lerpResult > 90)
					{
						// clamping
						lerpResult = 90 - locomotive.AngleInDegrees;
					}
					
					WorldManager.RotateWorld(lerpResult); 
				}
				else
				{
					// user is touching screen
					_compression = 90 - locomotive.AngleInDegrees;
				}
			}
			else if (lastWagon.AngleInDegrees > 90)
			{
				// Mirror case: the last item is past 90, so the pull rotates the world by negative
				// steps.
				if (_compression < MinCompression) 
				{
					_compression = MinCompression;
				}
				
				if (!Input.GetMouseButton(0) || _releasedByCompression)
				{
					// if was touched and released
					float offset = _compression * SpringConstant;
					// Here t is 2 minus angle/90, 0 at 180 and 1 at 90, and Mathf.Lerp clamps it.
					// Example: at 135 with compression 45 the offset is 11.25, t is 0.5 and the
					// step is 5.75.
					float lerpResult = Mathf.Lerp(offset, SpringConstant, 1 - (lastWagon.AngleInDegrees / 90f - 1));
					
					if (lastWagon.AngleInDegrees - lerpResult < 90)
					{
						// clamping
						lerpResult = lastWagon.AngleInDegrees - 90;
					}
					
					// The step is negated so the last item moves back down to 90.
					WorldManager.RotateWorld(-lerpResult); 
				}
				else
				{
					// user is touching screen
					_compression = lastWagon.AngleInDegrees - 90 ;
				}
			}
			else
			{
				// With both ends in range the spring goes slack, so the next drag starts fresh.
				_releasedByCompression = false;
				_compression = 0f;
			}
		}
	}

	
	/// <summary>
	/// Coroutine step that rebuilds the train if a controller exists and then yields once.
	/// </summary>
	public static IEnumerator ResetLocomotive()
	{
		if(_instance != null)
			_instance.InitTrain();
		yield return null;
	}
	
	/// <summary>
	/// The index is the build order: 0 is the locomotive and 1 the playground, followed by video
	/// wagons. Indices at or beyond the count are ignored, and a live controller is required.
	/// </summary>
	public static void GoToWagon(int wagonIndex)
	{
		if(_instance._locomotiveItems.Count > 0 && _instance._locomotiveItems.Count > wagonIndex)
		{
			GameObject wagonObject = _instance._locomotiveItems[wagonIndex];
			WagonController controller = wagonObject.GetComponent<WagonController>();
			controller.MoveAndSelect();
		}

	}

	/// <summary>
	/// Destroys each built item and unregisters its WagonController from scene lifecycle listening.
	/// Unity defers Destroy, so components stay readable later in the loop.
	/// </summary>
	void ClearLocomotive()
	{
        _wagonCicleControllers.Clear();
        foreach (var item in _locomotiveItems)
		{
			Destroy(item);
			if(item.GetComponent<WagonController>() != null)
				SceneManager.UnregisterLifeCycleListener(item, item.GetComponent<WagonController>());			
		}
		    _locomotiveItems.Clear();
    }
	
	/// <summary>
	/// Rebuilds from scratch. With character data loaded, the playground goes in before the first
	/// character's wagon, followed by one wagon per character. Without data only the locomotive
	/// exists. The running position is passed through each Init call so items are spaced in order.
	/// </summary>
	void InitTrain()
	{
		ClearLocomotive();
		InitLocomotive();
		
		if(WagonCharacterDataProvider.Instance.CharacterResponse != null && WagonCharacterDataProvider.Instance.CharacterResponse.data != null)
		{
		
			CharacterCollection characters = WagonCharacterDataProvider.Instance.CharacterResponse.data;
			int characterCount = characters.characters.Length;
		    float positionOffset = 0f;
			for( int i = 0; i < characterCount; i++)
			{
				
				if(i == 0)
				{
					// The playground is not marked last, because the wagons added after it take
					// that slot.
					positionOffset = InitPlayground(positionOffset, false, i);
				}
				positionOffset = InitVideoWagon(positionOffset, characters,  i);
			}

			// With an empty character list the playground is still added, this time as the last
			// item.
			if(characterCount <= 0)
			{
				positionOffset = InitPlayground(positionOffset, true, characterCount);
				
			}
		}
	}
	
	/// <summary>
	/// The locomotive counts as both first and last until later items replace the last reference.
	/// It uses position -1 and its object name as id, a slightly larger radius, and starts 2
	/// degrees ahead of the cars.
	/// </summary>
	void InitLocomotive()
	{
        
		GameObject newLocomotive = (GameObject)Instantiate(_locomotivePrefab);
		newLocomotive.transform.SetParent(this.transform);

		_locomotiveItems.Add(newLocomotive);
		_wagonCicleControllers.Add(newLocomotive.GetComponent<CircleController>());
		 WorldManager.FirstLocomotiveCircleController  = newLocomotive.GetComponent<CircleController>() ;
		
		WagonController wagonController = newLocomotive.GetComponent<WagonController>();
        wagonController.WagonId = newLocomotive.gameObject.name;
		wagonController.WagonPosition = -1;
		
		CircleController wagonCircleController = newLocomotive.GetComponent<CircleController>();		
		wagonCircleController.Init(LocomotiveRadius + TrainAngleOffset, new Vector2(0, 0), WagonInitialAngle + 2, 360, false);

		WorldManager.LastLocomotiveCircleController = newLocomotive.GetComponent<CircleController>();
	}
	
	
	/// <summary>
	/// Adds the character's wagon and returns the advanced position. Example: at index 0 after the
	/// playground left the position at 10, a sprite 0.2 wide moves it to 10 + 4 + 3.5 = 17.5, and
	/// the wagon starts at 22.5 degrees.
	/// </summary>
	float InitVideoWagon( float position, CharacterCollection charactersCollection, int characterIndex)
	{
		CharacterData character = charactersCollection.characters[characterIndex];
		GameObject newWagon = (GameObject)Instantiate(_wagonPrefab);
		_locomotiveItems.Add(newWagon);
		_wagonCicleControllers.Add(newWagon.GetComponent<CircleController>());
		newWagon.transform.SetParent(this.transform);
		SceneManager.RegisterLifeCycleListener(newWagon, newWagon.GetComponent<WagonController>());
					
        WagonController wagonController = newWagon.GetComponent<WagonController>();
		// The lambda captures this iteration's character, so each wagon keeps its own after the
		// loop moves on.
		wagonController.OnClickAction = () => { 
						WagonManager.Character = character;							
						return SceneData.SceneCategory.VideoWagon;
					};
		newWagon.GetComponent<WagonController>().WagonId = character.id;
		newWagon.GetComponent<WagonController>().WagonPosition = characterIndex;
		
		CircleController wagonCircleController = newWagon.GetComponent<CircleController>();
		WorldManager.LastLocomotiveCircleController = wagonCircleController;
			

		float offset  = characterIndex == 0 ? 3.5f : 3f;		
		position += newWagon.GetComponent<VideoWagonController>().WagonSprite.renderer.bounds.size.x * SceneCameraScale + offset;		
		wagonCircleController.Init(LocomotiveRadius + WagonRadiusOffset, new Vector2(0, 0), WagonInitialAngle - position, 360, false);
		return position;
		
	}

		
	/// <summary>
	/// Adds the playground car. Its click logs two timed events tagged with the current hour and
	/// asks for the playground scene. Its width is scaled by 19 plus 4.5, and its circle center is
	/// offset 0.03 on y.
	/// </summary>
	float  InitPlayground(float position , bool isLast , int wagonPosition)
	{
		GameObject newPlayground = (GameObject)Instantiate(_playgroundPrefab);
		// Marked last only when no video wagons follow.
		if(isLast)
			WorldManager.LastLocomotiveCircleController = newPlayground.GetComponent<CircleController>();
		
		_locomotiveItems.Add(newPlayground);
		_wagonCicleControllers.Add(newPlayground.GetComponent<CircleController>());
		newPlayground.transform.SetParent(this.transform);
					
        WagonController wagonController = newPlayground.GetComponent<WagonController>();
        wagonController.WagonId = newPlayground.gameObject.name;
        wagonController.WagonPosition = wagonPosition;
		wagonController.OnClickAction = () => {
			Dictionary<string,string> hora = new Dictionary<string, string>();
			hora.Add("hora", DateTime.Now.Hour+string.Empty);
			
			AnalyticsManager.Instance.LogFlurryTimedEvent("Abriu Vagão de Passatempos",hora,AnalyticsManager.PRODUCT_BRAVAVO);
			AnalyticsManager.Instance.LogFlurryTimedEvent("Games wagon opened",hora,AnalyticsManager.PRODUCT_MIDALIA);
		
			return SceneData.SceneCategory.Playground;
					};

		position += newPlayground.renderer.bounds.size.x * (SceneCameraScale - 1)+ 4.5f;		
		float wagonOffset = 0.03f;
		newPlayground.GetComponent<CircleController>().Init(LocomotiveRadius + WagonRadiusOffset, new Vector2(0, wagonOffset), WagonInitialAngle - position, 360, false);
		
		SceneManager.RegisterLifeCycleListener(newPlayground, wagonController);
		return position;
	}	
}
