/*
 * Places six mountains on a circle and swaps their sprites between day and night variants as the
 * day cycle changes. Awake builds them once, spacing them 22.5 degrees apart and cycling through
 * three sprite shapes. OnEnable and OnDisable register and unregister with DayCycleManager.
 * UpdateTimeState keeps each mountain's shape while switching its variant, matching the current
 * sprite by reference against the assigned fields.
 */
using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;

public class MountainsController : MonoBehaviour, IDayCycleListener
{
    /// <summary>
    /// Base sprites set at build time stay until the first night callback, because HandleDay only
    /// maps night sprites back to day ones.
    /// </summary>
    public Sprite Mountain01;
    public Sprite Mountain02;
    public Sprite Mountain03;
    public Sprite Mountain01Day;
    public Sprite Mountain02Day;
    public Sprite Mountain03Day;
    public Sprite Mountain01Night;
    public Sprite Mountain02Night;
    public Sprite Mountain03Night;
	public GameObject _mountainPrefab;

    private List<GameObject> _mountains = new List<GameObject>();
	
    private const float MountainsRadius = 2.75f;
    private const int MountainsAmount = 6;
    private const float MountainsInitialAngle = 22.5f;
    private const float MountainsYOffset = 1.6f;
	
    void Awake()
    {
        InitMontains();
    }

    void OnEnable()
    {
        DayCycleManager.RegisterWorldTimeListener(this);
    }

    void OnDisable()
    {
        DayCycleManager.UnregisterWorldTimeListener(this);
    }

    void InitMontains()
    {
		for (int i = 0; i < MountainsAmount; i++)
		{
			GameObject newMountain = (GameObject)Instantiate(_mountainPrefab);
			_mountains.Add(newMountain);
			CircleController circleController = newMountain.GetComponent<CircleController>();
			// Example: mountain 3 starts at 67.5 degrees; all of them share radius 2.75 and a
			// circle center offset of 1.6 on y.
			circleController.Init(MountainsRadius, new Vector2(0, MountainsYOffset), MountainsInitialAngle * i, 180, true);
			
			// setting parent
			newMountain.transform.parent = this.transform;
			// Setting transform.parent keeps the world position, so z is zeroed afterwards to put
			// each mountain on the parent's plane.
			newMountain.transform.localPosition = new Vector3(newMountain.transform.localPosition.x, newMountain.transform.localPosition.y, 0);
			
			
			// setting sprite
			SpriteRenderer spriteRenderer = newMountain.GetComponent<SpriteRenderer>();
			// The index modulo 3 cycles the shapes 3, 2, 1, 3, 2, 1 across the six mountains.
			int spriteType = i % 3;
			
			switch (spriteType) {
			case 0:
				spriteRenderer.sprite = Mountain03;
				break;
			case 1:
				spriteRenderer.sprite = Mountain02;
				break;
			case 2:
				spriteRenderer.sprite = Mountain01;
				break;
			}
		}
    }

    public void HandleNight()
    {
        UpdateTimeState(true);
    }

    public void HandleDay()
    {
        UpdateTimeState(false);
    }

    void UpdateTimeState(bool isNight)
    {
        foreach (GameObject mountain in _mountains)
        {
            SpriteRenderer sprite = mountain.GetComponent<SpriteRenderer>();
            if (isNight)
            {
                // Base and day sprites both map to night, so the first night works whether or not
                // a day callback came first.
                if (sprite.sprite == Mountain01 || sprite.sprite == Mountain01Day)
                {
                    sprite.sprite = Mountain01Night;
                }
                else if (sprite.sprite == Mountain02 || sprite.sprite == Mountain02Day)
                {
                    sprite.sprite = Mountain02Night;
                }
                else if (sprite.sprite == Mountain03 || sprite.sprite == Mountain03Day)
                {
                    sprite.sprite = Mountain03Night;
                }
            }
            else
            {
                // A sprite matching no night variant is left unchanged.
                if (sprite.sprite == Mountain01Night)
                {
                    sprite.sprite = Mountain01Day;
                }
                else if (sprite.sprite == Mountain02Night)
                {
                    sprite.sprite = Mountain02Day;
                }
                else if (sprite.sprite == Mountain03Night)
                {
                    sprite.sprite = Mountain03Day;
                }
            }
        }
    }
}
