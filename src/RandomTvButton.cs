/*
 * Button that starts random video playback, streamed or local depending on VideoManager, after
 * recording TV as the watched character and logging analytics. The last awakened instance is
 * exposed statically. Awake hides the button and its anchor, and Enable shows them only when
 * VideoManager exists and has videos.
 */
using System;
using Syvelix.BravaVo;
using UnityEngine;

public class RandomTvButton : MonoBehaviour 
{
	private static RandomTvButton _instance;
    public UIAnchor _anchor;

    public static RandomTvButton Instance
    {
		get
        {
			return _instance;
        }
    }

	void Awake() {
		_instance = this;
		Disable();
	}
	
	void OnClick()
	{
		AnalyticsManager.Instance.CurrentCharacter = "TV";
		AnalyticsManager.Instance.WatchedCharacter();
        
		AnalyticsManager.Instance.LogEvent("tv_mode", MixpanelTool.BuildTVClickedEvent(VideoManager.Instance.GetVideosInfoRandom().Count), AnalyticsManager.TYPE_MIXPANEL, AnalyticsManager.PRODUCT_BRAVAVO, true);
		
		if (VideoManager.Instance.StreamVideos)
		{
			VideoManager.Instance.StreamRandom();
		}
		else
		{
			VideoManager.Instance.PlayRandom();
		}
		
		AnalyticsManager.Instance.LogEvent("TV mode opened",AnalyticsManager.TYPE_FLURRY,AnalyticsManager.PRODUCT_MIDALIA);
		
		// Records watch properties with only the tv field filled in.
		AnalyticsManager.Instance.BuildVideoWatchExtraProperties(String.Empty, string.Empty, "tv", string.Empty, string.Empty, -1, false, 0);
	}
	
	public void Disable() {
		_anchor.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
	}
	
	public void Enable() {
		if (VideoManager.Instance != null && VideoManager.Instance.HasAvailableVideos())
		{
			_anchor.gameObject.SetActive(true);
			this.gameObject.SetActive(true);
		}
	}

	void OnDestroy() {
		// After destruction, Instance returns null.
		_instance = null;
	}
}
