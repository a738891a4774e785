/*
 * Builds the train (a locomotive, a playground wagon and one video wagon per loaded character) as
 * circle-moving children, and pulls it back like a spring when it is dragged past its ends.
 * InitTrain clears the old items and places each car by taking its Spine connection span off a
 * running angle. It also records the first and last cars in WorldManager. Each frame, cars outside
 * the 0–180 degree arc are deactivated, and ApplyElastic rotates the world back when the
 * locomotive is below 90 degrees or the last car is above it. A static instance lets
 * ResetLocomotive rebuild the train from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Syvelix.BravaVo;
using Spine;
using UnityEngine;

public class SkinnableLocomotiveController : MonoBehaviour
{	
	private const int PlaygroundWagonPosition = 0;

	public float WagonRadiusOffset;

	private float _compression;
	/// <summary>
	/// Set when compression goes past MaxCompression during a hold, so the spring acts while the
	/// button is still down. Cleared on the next press.
	/// </summary>
	bool _releasedByCompression = false;
	
	public GameObject _locomotivePrefab;
	public GameObject _wagonPrefab;
	public GameObject _playgroundPrefab;
	
	public float SceneCameraScale = 20.0f;
	public float Bounds2Angle = 20.0f;
	public float MinCompression = 25;
	public float MaxCompression = 50;
	public float SpringConstant = 0.25f;
	public float PlayGroundOffSet = 2.0f;
	public float SpineDistanceFactor = 39.0f;
	public float WagonInitialAngle = 40f;
	public float LocomotiveRadius = 1850f;
	public float TrainAngleOffset = 0.615f;
	
	private const string WagonNamePrefix = "Wagon_";
	private const string WagonChildImageName = "Image";
	private const string WagonThumbCacheName = "Wagons";
	
	private List<GameObject> _locomotiveItems = new List<GameObject>();
	private List<CircleController> _wagonCicleControllers = new List<CircleController>();
	
	private static SkinnableLocomotiveController _instance = null;

	private void Awake()
	{
		_instance = this;
		InitTrain();
	}
	
	private void OnDestroy()
	{
		_instance = null;
		WorldManager.FirstLocomotiveCircleController = null;
		WorldManager.LastLocomotiveCircleController = null;
	}
	
	private void Update()
	{
		DisableInvisibleWagons();
		ApplyElastic();
	}
	
	private void DisableInvisibleWagons() 
	{
		foreach(CircleController cicleController in _wagonCicleControllers)
		{
			// Only cars strictly between 0 and 180 degrees stay active, so a car at exactly 0 or
			// 180 is turned off. The active state is checked first to avoid repeated SetActive
			// calls.
			if(cicleController.AccumulatedAngle > 0 && cicleController.AccumulatedAngle < 180)
			{
				if(!cicleController.gameObject.active)
					cicleController.gameObject.SetActive(true);
			}
			else
			{
				if(cicleController.gameObject.active)
					cicleController.gameObject.SetActive(false);
			}
		}
	}

	#region Elastic Movement
	private void ApplyElastic()
	{
		CircleController lastWagon = WorldManager.LastLocomotiveCircleController;
		CircleController locomotive = WorldManager.FirstLocomotiveCircleController;

		// Reads last frame's compression, so a hold that went past MaxCompression is released one
		// frame later.
		if(Input.GetMouseButtonDown(0))
			_releasedByCompression = false;
		else if(_compression > MaxCompression)
			_releasedByCompression = true;

		if(WorldManager.WorldStarted())
		{
			// A locomotive below 90 means the train is pulled too far one way, and a last car
			// above 90 means too far the other way. Both cars come from WorldManager, which
			// InitTrain fills.
			if(locomotive.AngleInDegrees < 90)
			{
				if(_compression < MinCompression)
					_compression = MinCompression;

				if(!Input.GetMouseButton(0) || _releasedByCompression)
				{
					// Example: a compression of 25 gives 6.25, and at 45 degrees the lerp moves
					// halfway toward 0.25, giving 3.25. The clamp keeps the step from carrying the
					// locomotive past 90.
					float compressionOffset = _compression*SpringConstant;
					compressionOffset = Mathf.Lerp(compressionOffset, 0.25f, locomotive.AngleInDegrees / 90f);
					if(locomotive.AngleInDegrees + compressionOffset > 90)
						compressionOffset = 90 - locomotive.AngleInDegrees;

					WorldManager.RotateWorld(compressionOffset);
				}
				else
					_compression = 90 - locomotive.AngleInDegrees;
			}
			else if(lastWagon.AngleInDegrees > 90)
			{
				if(_compression < MinCompression)
					_compression = MinCompression;

				if(!Input.GetMouseButton(0) || _releasedByCompression)
				{
					float compressionOffset = _compression*SpringConstant;
					// The lerp factor is 2 minus angle/90: 1 at 90 degrees, 0.5 at 135 and 0 at
					// 180. The pull therefore grows the further the last car overshoots.
					compressionOffset = Mathf.Lerp(compressionOffset, 0.25f, 1-((lastWagon.AngleInDegrees / 90f) - 1f));
					if(lastWagon.AngleInDegrees - compressionOffset < 90)
						compressionOffset = lastWagon.AngleInDegrees - 90;

					WorldManager.RotateWorld(-compressionOffset);
				}
				else
					_compression = lastWagon.AngleInDegrees - 90;
			}
			else
			{
				_releasedByCompression = false;
				_compression = 0;
			}
		}
	}
	#endregion
	
	#region Menu Locomotive
	public static IEnumerator ResetLocomotive()
	{
		// Rebuilds at once and yields one frame, and does nothing when no instance is alive.
		if( _instance != null)
			_instance.InitTrain();
		yield return null;
	}
	
	private void ClearLocomotive()
	{
		this._wagonCicleControllers.Clear();
		foreach (GameObject go in this._locomotiveItems)
		{
			// Destroy takes effect at the end of the frame, so GetComponent still finds the
			// WagonController to unregister.
			Destroy(go);

			if(go.GetComponent<WagonController>() != null)
				SceneManager.UnregisterLifeCycleListener(go, go.GetComponent<WagonController>());
		}

		this._locomotiveItems.Clear();
	}
	
	private void InitTrain()
	{
		ClearLocomotive();
		InitLocomotive();

		if(WagonCharacterDataProvider.Instance.CharacterResponse != null && WagonCharacterDataProvider.Instance.CharacterResponse.data != null)
		{
			CharacterCollection charactersCollection = WagonCharacterDataProvider.Instance.CharacterResponse.data;
			int characterCount = charactersCollection.characters.Length;
			float position = 0;
			for(int i = 0; i < characterCount; i++)
			{

				// The playground goes in before the character at index 0, so the order is
				// locomotive, playground, then video wagons.
				if (i == PlaygroundWagonPosition)
					position = this.InitPlayground(position, false);

				position = this.InitVideoWagon(position, charactersCollection, i);
			}

			// With no characters, the playground goes last and becomes
			// LastLocomotiveCircleController. With no character data at all, only the locomotive
			// is built, and it is both first and last.
			if(characterCount <= 0)
				position = this.InitPlayground(position, true);
		}
	}
	
	private void InitLocomotive()
	{
		GameObject locomotive = (GameObject)Instantiate(_locomotivePrefab);
		locomotive.transform.SetParent(transform);
		_locomotiveItems.Add(locomotive);
		_wagonCicleControllers.Add(locomotive.GetComponent<CircleController>());
		WorldManager.FirstLocomotiveCircleController = locomotive.GetComponent<CircleController>();

		WagonController wagonController = locomotive.GetComponent<WagonController>();
		wagonController.WagonId = locomotive.gameObject.name;

		locomotive.GetComponent<CircleController>().Init(LocomotiveRadius, new Vector2(0, 0), WagonInitialAngle + 2f, 360, false);
		WorldManager.LastLocomotiveCircleController = locomotive.GetComponent<CircleController>();
	}
	
	private float InitVideoWagon(float position, CharacterCollection charactersCollection, int characterIndex)
	{
		CharacterData character = charactersCollection.characters[characterIndex];

		GameObject wagonItem = (GameObject)Instantiate(_wagonPrefab);
		_locomotiveItems.Add(wagonItem);
		_wagonCicleControllers.Add(wagonItem.GetComponent<CircleController>());
		wagonItem.transform.SetParent(transform);
		SceneManager.RegisterLifeCycleListener(wagonItem, wagonItem.GetComponent<WagonController>());

		WagonController wagonController = wagonItem.GetComponent<WagonController>();
		wagonController.OnClickAction = () =>
		{
			WagonManager.Character = character;
			return SceneData.SceneCategory.VideoWagon;
		};

		wagonItem.GetComponent<WagonController>().WagonId = character.id;
		CircleController wagonCircleController = wagonItem.GetComponent<CircleController>();
		WorldManager.LastLocomotiveCircleController = wagonCircleController;

		Skeleton skeleton = wagonItem.GetComponent<SkinnableVideoWagonController>().SkeletonAnimation.skeleton;
		// The span between the rear and front connection bones, divided by SpineDistanceFactor, is
		// added before the car is placed, so each car's angle counts its own length. A span of 780
		// gives 20, which puts a first car at 40 minus 20. Video wagons sit at the radius plus
		// WagonRadiusOffset.
		position += (skeleton.FindSlot ("rear_connection").Bone.WorldX - skeleton.FindSlot ("front_connection").Bone.WorldX) / SpineDistanceFactor;

		wagonCircleController.Init(LocomotiveRadius + WagonRadiusOffset, new Vector2(0, 0), WagonInitialAngle - position, 360, false);
		return position;
	}
	
	private float InitPlayground(float position, bool isLast)
	{
		GameObject playground = (GameObject)Instantiate(_playgroundPrefab);
		if(isLast)
		{
			WorldManager.LastLocomotiveCircleController = playground.GetComponent<CircleController>();		
		}
		
		_locomotiveItems.Add(playground);
		_wagonCicleControllers.Add(playground.GetComponent<CircleController>());
		playground.transform.SetParent(transform);
		
		WagonController wagonController = playground.GetComponent<WagonController>();
		wagonController.WagonId = playground.gameObject.name;
		wagonController.OnClickAction = () =>
		{
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams.Add("hora", DateTime.Now.Hour + (string.Empty));
			AnalyticsManager.Instance.LogFlurryTimedEvent("Abriu Vag??o de Passatempos", eventParams, AnalyticsManager.PRODUCT_BRAVAVO);
			AnalyticsManager.Instance.LogFlurryTimedEvent("Games wagon opened", eventParams, AnalyticsManager.PRODUCT_MIDALIA);

			return SceneData.SceneCategory.Playground;
		};	

		Skeleton skeleton = playground.GetComponent<SkinnablePlaygroundWagonController>().SkeletonAnimation.skeleton;
		float translate = (skeleton.FindSlot("rear_connection").Bone.WorldX - skeleton.FindSlot("front_connection").Bone.WorldX) / SpineDistanceFactor;
		// The playground moves on by its span minus PlayGroundOffSet, so it sits that much closer
		// than its length alone would place it.
		position += translate - PlayGroundOffSet;
		
		playground.GetComponent<CircleController>().Init(LocomotiveRadius, new Vector2(0, 0), WagonInitialAngle - position, 360, false);
		
		SceneManager.RegisterLifeCycleListener(playground, wagonController);
		
		return position;
	}
	#endregion
}
