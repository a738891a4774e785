/*
 * Builds a ring of clouds under this object and swaps between clouds by day and stars by night, as
 * a day-cycle listener registered while enabled. Clouds start hidden and appear only after the
 * first HandleDay.
 */
using UnityEngine;
using System.Collections.Generic;
using Syvelix.BravaVo;

public class SkyController : MonoBehaviour, IDayCycleListener {
    private const float CloudRadius = 3.5f;
    private const int CloudAmount = 3;
    private const float CloudInitialAngle = 60f;
    private const float CloudRadiusBegin = 0.5f;
    private const float CloudRadiusEnd = 1.1f;
    private const int CloudAngleOffsetBegin = -5;
    private const int CloudAngleOffsetEnd = 5;

    public Sprite Cloud01;
    public Sprite Cloud02;

    public GameObject _cloudPrefab;
    public GameObject[] _stars;
    private List<GameObject> _clouds = new List<GameObject>();

	void Awake () {
        InitClouds();
	}

    void OnEnable() {
        DayCycleManager.RegisterWorldTimeListener(this);
    }

    void OnDisable() {
        DayCycleManager.UnregisterWorldTimeListener(this);
    }

    /// <summary>
    /// Places each of the three clouds at a radius of 3.5 plus a float from 0.5 to 1.1, so about
    /// 4.0 to 4.6. Its angle is 60 times its index plus a whole-number jitter from -5 to 4, since
    /// the int overload of Random.Range excludes its maximum; cloud 1 lands between 55 and 64.
    /// </summary>
    private void InitClouds() { 
        for (int i = 0; i < CloudAmount; i++) {
            float randomRadius = Random.Range(CloudRadiusBegin, CloudRadiusEnd);
            float randomOffset = Random.Range(CloudAngleOffsetBegin, CloudAngleOffsetEnd);

            GameObject cloud = (GameObject) Instantiate(_cloudPrefab);
            cloud.transform.parent = transform;
            cloud.transform.localScale = Vector3.one;

            CircleController controller = cloud.GetComponent<CircleController>();
            controller.Init(CloudRadius + randomRadius, new Vector2(0f, 0f), randomOffset + CloudInitialAngle * i, 180, true);
            cloud.transform.renderer.enabled = false;
            _clouds.Add(cloud);
            ConfigureCloudRendering(cloud);
        }
    }

    public void HandleNight() {
        UpdateCloudState(true);
        UpdateStarsState(true);
    }

    public void HandleDay() {
        UpdateCloudState(false);
        UpdateStarsState(false);
    }

    private void UpdateCloudState(bool isNight) {
        foreach (GameObject cloud in _clouds) {
            if (isNight)
                cloud.transform.renderer.enabled = false;
            else
                cloud.transform.renderer.enabled = true;
        }
    }

    private void UpdateStarsState(bool isNight) {
        foreach (GameObject star in _stars) {
            if (isNight)
                star.transform.renderer.enabled = true;
            else
                star.transform.renderer.enabled = false;
        }
    }

    private void ConfigureCloudRendering(GameObject cloud) {
        
        cloud.transform.parent = transform;
        // Moves the cloud to local z 500 while keeping its x and y.
        cloud.transform.localPosition = new Vector3(cloud.transform.localPosition.x,
                                cloud.transform.localPosition.y,
                                500f);

        SpriteRenderer spriteRenderer = cloud.GetComponent<SpriteRenderer>();
        // rand is 0 to 99, so 71 to 99 picks Cloud01, about 29 percent of the time, and Cloud02
        // otherwise.
        int rand = Random.Range(0, 100);
        if (rand > 70)
            spriteRenderer.sprite = Cloud01;
        else
            spriteRenderer.sprite = Cloud02;
    }
}
