/*
 * Keeps a FlurryAgent session that is started on Awake or on resume and ended on pause or quit,
 * and logs app-open and first-install events through AnalyticsManager. The first instance becomes
 * the singleton, and later ones destroy their game object. StartSession and EndSession check the
 * agent field, so a repeated start or end does nothing extra.
 */
using UnityEngine;
using System.Collections.Generic;
using Syvelix.BravaVo;

public class FlurryManager : MonoBehaviour {
	// Flurry manager for android
	
	// Keys
	private const string FLURRY_API_KEY = "YOUR_FLURRY_API_KEY";
	private const string FlurryInstallKey = "FlurryInstallKey";

	#region Variables

	private FlurryAgent _flurryAgent = null;
	
	#endregion
	
	#region Static, Awake, Destroy and Instance
	
	// Static instance
	private static FlurryManager _instance = null;
	public static FlurryManager Instance 
	{
		get
		{
			if (_instance != null)
				return _instance;
			else {
				_instance = (FlurryManager)FindObjectOfType(typeof(FlurryManager));
				if (_instance != null) {
					_instance.StartSession();
					return _instance;
				}
				else {
					Debug.LogWarning("FlurryManager: Something is realy wrong here!");
					return _instance;
				}
			}
		}
	}
	
	void Awake() {
		if (_instance == null) 
		{
			_instance = this;
			StartSession();


			Dictionary<string, string> parameters = new Dictionary<string, string>();
			// Default icon label, replaced by what the Android activity reports.
			string iconType = "Elrania";
			
			using(AndroidJavaClass  jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaObject  jo = jc.GetStatic<AndroidJavaObject > ("currentActivity");
				
				iconType = jo.Call <string>("getIconUsedToOpen");
			}
			
			parameters.Add("Icon", iconType);
			
			// Sent with only the Flurry type bit, so AnalyticsManager takes its HashMap path,
			// under the combined PRODUCT_MIDALIA mask.
			AnalyticsManager.Instance.LogEvent("App opened", parameters, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA, true);
		}
		else
			Destroy(gameObject);
		
		DontDestroyOnLoad(this);
	}
	
	void OnApplicationQuit()
	{
		EndSession();		
	}
	
	#endregion
	
	#region functions
	
	void Start()
	{
		// The flag is saved at once, so the install event is logged only while the stored flag is
		// still 0.
		if(PlayerPrefs.GetInt(FlurryInstallKey, 0) == 0)
		{
			PlayerPrefs.SetInt(FlurryInstallKey, 1);
			PlayerPrefs.Save();
			AnalyticsManager.Instance.LogEvent ("Application Installed",AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
		}
		
		// Log app open
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		string	carrier = "NoConnection";
		
		if(PlatformUtils.IsConnected())
		{
			// The result is "NoConnection", "WiFi", or "Other" for any other connection.
			carrier = PlatformUtils.IsConnectedViaWifi() == true ? "WiFi" : "Other";
		}
		
		parameters.Add("Network Connection", carrier);
		AnalyticsManager.Instance.LogEvent("Application Open", parameters, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
	}
	
	void OnApplicationPause(bool pause)
	{
		if (pause == true)
		{
			EndSession();
		}
		else 
		{
			StartSession();
		}
	}
	
	private void StartSession() {
		// Creating an agent only when none exists keeps a resume from starting a second session.
		// EndSession clears the field, so the next resume starts a fresh one.
		if(_flurryAgent == null)
		{
			_flurryAgent = new FlurryAgent();
			_flurryAgent.StartSession(FLURRY_API_KEY);
		}
	}
	
	private void EndSession() {
		if(_flurryAgent != null)
		{
			_flurryAgent.EndSession();
			_flurryAgent = null;
		}
	}
	#endregion
}
