/*
 * Bridges game code to a native Android analytics class that sends events to Flurry and Mixpanel,
 * and keeps the per-user counters those events report. The object is reached through Instance,
 * whose first lookup runs Init: Init binds the native class, loads the watched characters and
 * video count from PlayerPrefs, reads the install date from native code and counts sessions. Start
 * separately waits in a coroutine for the subscription, scenario and video managers before
 * registering Mixpanel super properties. Most methods return at once when not running on Android,
 * so off-device nothing is stored or sent. Event calls carry a type mask that picks the service
 * and a product mask that is sent along with _product.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security;

public class AnalyticsManager:MonoBehaviour
{	
	/// <summary>
	/// Bit flags, so a caller can combine them: TYPE_FLURRY | TYPE_MIXPANEL is 3. The parameterised
	/// LogEvent tests only the Mixpanel bit, so 3 takes the Mixpanel path.
	/// </summary>
	public const int TYPE_FLURRY		= 1<<0;	//1
	public const int TYPE_MIXPANEL		= 1<<1;	//2
	
	/// <summary>
	/// Product bits are ORed into masks. Each native call sends _product together with the caller's
	/// mask, and SetSuperProperties skips its work when the two share no bit.
	/// </summary>
	public	const	int	PRODUCT_MIDALIA_BR	= 1;
	public	const	int PRODUCT_MIDALIA_CO	= 2;
	public	const	int PRODUCT_MIDALIA_MX	= 4;
    public  const   int PRODUCT_BRAVAVO        = 8;

    /// <summary>
    /// Combines the three regional bits: 1 | 2 | 4 = 7.
    /// </summary>
    public	const	int	PRODUCT_MIDALIA		= PRODUCT_MIDALIA_BR | PRODUCT_MIDALIA_CO | PRODUCT_MIDALIA_MX;
	
	/// <summary>
	/// SetSuperProperties tests this against its mask. With 4 here, PRODUCT_MIDALIA (7) gives 4
	/// &amp; 7 = 4 and passes, while PRODUCT_BRAVAVO (8) gives 4 &amp; 8 = 0, so the call from
	/// Start, which passes PRODUCT_BRAVAVO, registers nothing.
	/// </summary>
	const	int	_product						= PRODUCT_MIDALIA_MX;	// must match the respective PRODUCT_ constant
	
	/// <summary>
	/// Bound in Init. Every native call in the class goes through it, so Init has to run through
	/// Instance before any logging.
	/// </summary>
	private	AndroidJavaClass _analyticsManagerClass;
	#region for tests onlyon

	private	int		_testParameter;

	#endregion
	
	#region	MIXPANEL PARAMETERS
	
	private	const	string	MIXPANEL_TOKEN			= "YOUR_MIXPANEL_TOKEN";
	
	private const	string	DAY_OF_INSTALL			= "DayOfInstall";
	private const	string	LAST_LOGIN				= "LastLogin";
	private const	string	SESSION_NUMBER			= "SessionNumber";
	private const 	string	NUMBER_OF_VIDEOS_WATCHED= "NumberOfVideosWatched";
	private const	string	CHARACTERS_WATCHED		= "CharactersWatched";
		
	//watches
	private	string					_currentCharacter;
	public	string					CurrentCharacter{ get{	return	_currentCharacter;		}set{	_currentCharacter	= value;	}}
	
	/// <summary>
	/// Null until Init loads it. WatchedCharacter and SaveWatchedCharacters return early while it
	/// is null.
	/// </summary>
	private	List<string>			_charactersWatched;
	public	List<string>			CharactersWatched		{get{	return	_charactersWatched;	}}
	
	/// <summary>
	/// Created in Start and refilled by ResetSuperProperties before each registration.
	/// </summary>
	private 	Dictionary<string,string>	_superProperties;
	
	/// <summary>
	/// Whole days between the stored install date and now, computed once in Init.
	/// </summary>
	private	int						_daysSinceInstall;
	
	/// <summary>
	/// Set to true only when the install date lies at least one whole day after originDate in
	/// CalculateInstallDate.
	/// </summary>
	private	bool					_installedAfterMixpanelUpdate;
	public	bool					InstalledAfterMixpanelUpdate	{get{	return	_installedAfterMixpanelUpdate;	}}
	
	private	DateTime				_installDate;
	public	DateTime				InstallDate						{	get{	return	_installDate;	}}
	
	private	int						_sessionNumber;
	public	int						SessionNumber					{	get{	return	_sessionNumber;	}}
	
	private	int						_numberOfVideosWatched;
	public	int						NumberOfVideosWatched			{	get{	return	_numberOfVideosWatched;	}}
	
	private	bool					_nativePopupFlow;
	public	bool					NativePopupFlow
	{
		get{ return _nativePopupFlow;	}
		set{	_nativePopupFlow	= value;	}
	}
	
	private	bool	_isCarrierFlow;
	public	bool	IsCarrierFlow
	{
		get{	return	_isCarrierFlow;	}
		set{	_isCarrierFlow	= value;	}
	}
	
	private	bool	_hasOptin;
	public	bool	HasOptin
	{
		get{	return	_hasOptin;	}
		set{_hasOptin	= value;	}
	}
	
	/// <summary>
	/// Updates the session number, starts a new session if more than x seconds where passed since last session
	/// </summary>
	private	void	UpdateSessionNumber()
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // On the first run the stored login is set to now, so the gap below is about zero and the
        // session number stays at 0 until a later resume.
        if(!PlayerPrefs.HasKey (LAST_LOGIN))
			PlayerPrefs.SetString (LAST_LOGIN, DateTime.Now.ToString());

		DateTime lastLogin	= DateTime.Parse (PlayerPrefs.GetString (LAST_LOGIN, DateTime.Now.ToString()));
		
		TimeSpan diff		= DateTime.Now - lastLogin;
		
		_sessionNumber	= PlayerPrefs.GetInt (SESSION_NUMBER, 0);
		
		// A gap over 300 seconds counts a new session. LAST_LOGIN is rewritten only here, so the
		// gap is measured from the start of the last counted session, not from the last pause.
		// Resuming 6 minutes after that start counts a session even if the app was open the whole
		// time.
		if(diff.TotalSeconds > 300)
		{
			_sessionNumber++;
			
			PlayerPrefs.SetInt (SESSION_NUMBER, _sessionNumber);
			PlayerPrefs.SetString (LAST_LOGIN, DateTime.Now.ToString());
		}
    }

	/// <summary>
	/// Loads the watched characters list from playerprefs.
	/// </summary>
	private	void	LoadWatchedCharacters()
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // The list is rebuilt from scratch. The stored value is ';'-separated and empty entries
        // are dropped, so "A;B" gives [A, B] and a missing key gives an empty list.
        _charactersWatched = new List<string>();
		
		string	characters	= PlayerPrefs.GetString (CHARACTERS_WATCHED, string.Empty);
		
		string[]	charactersArray	= characters.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);	
		
		foreach(string character in charactersArray)
			_charactersWatched.Add (character);
    }
	
	/// <summary>
	/// Saves the watched characters to playerprefs.
	/// </summary>
	private	void	SaveWatchedCharacters()
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        if(_charactersWatched == null)//something is really wrong here (reload player prefs?)
			return;
		
		string	characters	= string.Empty;
		
		// Joins with ';' and no trailing separator, the inverse of LoadWatchedCharacters: [A, B]
		// becomes "A;B", and an empty list becomes an empty string.
		for(int	i=0;i<_charactersWatched.Count;i++)
		{
			characters	+=	_charactersWatched[i];
			
			if(i < _charactersWatched.Count - 1)
				characters	+= ";";
		}
		
		PlayerPrefs.SetString (CHARACTERS_WATCHED, characters);
    }
	
	/// <summary>
	/// This function should be called once for every character watched.
	/// This function takes care of updating and saving the number of videos watched, and the number of different characters watched,
	/// based on the _currentCharacter value (currentCharacter value should be set elsewere)
	/// </summary>
	public	void	WatchedCharacter()
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // Without Init the list is null, and the call counts nothing, not even the video.
        if(_charactersWatched == null)
			return;
		
		// The video count rises and is stored on every call. A character is added and saved only
		// the first time it is seen, so the list holds distinct names.
		_numberOfVideosWatched++;
		
		PlayerPrefs.SetInt (NUMBER_OF_VIDEOS_WATCHED, _numberOfVideosWatched);
		
		if(!_charactersWatched.Contains (_currentCharacter))
		{
			Debug.Log ("character " + _currentCharacter + " added");
			_charactersWatched.Add (_currentCharacter);
			SaveWatchedCharacters();
		}
    }

	/// <summary>
	/// Resets the super properties, all the ricurrent informations about the user.
	/// This function should be called every time a new event is sent to mixpanel.
	/// </summary>
	public	void	ResetSuperProperties()
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        if(_superProperties != null)//if not called from the inside this means something is really wrong
			_superProperties.Clear();
		
		// Defaults come from _sessionNumber and _daysSinceInstall as they stand, that is, from the
		// last Init or resume.
		MixpanelTool.BuildDefaultSuperProperties(_superProperties, _sessionNumber, _daysSinceInstall);
    }
	
	/// <summary>
	/// This method should be called after calling ResetExtraProperties and before logging an event.
	/// Subscription Extra Properties 
	/// </summary>
	/// <param name='scenarioEvent'>
	/// Scenario event : Eg. On_Subscription_Canceled
	/// </param>
	/// <param name='characterThatAchievedSub'>
	/// Character that achieved sub.
	/// </param>
	public	void	BuildSubscriptionExtraProperties(string scenarioEvent, string characterThatAchievedSub = "none")
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // A fresh dictionary per call, so nothing from an earlier build carries over. The result
        // is sent to native code under PRODUCT_BRAVAVO.
        Dictionary<string, string>	extraProperties	= new Dictionary<string, string>();
		
		MixpanelTool.BuildSubscriptionExtraProperties(extraProperties,scenarioEvent, characterThatAchievedSub);
		
		RegisterMixPanelExtraProperties(extraProperties, PRODUCT_BRAVAVO);
    }
	
	/// <summary>
	/// This method should be called after calling ResetExtraProperties and before logging an event.
	/// </summary>
	public	void	BuildVideoWatchExtraProperties(
		string character,
		string	videoType,
		string 	source,
		string	videoID,
		string	videoName,
		int		videoPosition,
		bool	isNewVideo,
		int		videoLength)
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // Same pattern as BuildSubscriptionExtraProperties, with the video fields formatted by
        // MixpanelTool.
        Dictionary<string, string>	extraProperties	= new Dictionary<string, string>();
		
		MixpanelTool.BuildWatchExtraProperties(
			extraProperties,
			character,
			videoType,
			source,
			videoID,
			videoName,
			videoPosition,
			isNewVideo,
			videoLength);
		
		RegisterMixPanelExtraProperties(extraProperties, PRODUCT_BRAVAVO);
    }
	
	#endregion	
	
  
	/// <summary>
	/// Filled only by the Instance getter; Start does not set it.
	/// </summary>
	static AnalyticsManager _instance = null;
	
	/// <summary>
	/// Instance of the AnalyticsManager. There is only one instance of AnalyticsManager in the whole system.
	/// </summary>
	public static AnalyticsManager Instance{
		get
		{
			if(_instance != null)
				return _instance;
			else
			{
				// The first access searches the scene and runs Init once on the object it finds.
				// Later calls return the cached object. If none is found, null is returned and the
				// search repeats on the next access.
				_instance = (AnalyticsManager)FindObjectOfType(typeof(AnalyticsManager));
				if(_instance != null)
				{
					_instance.Init();
					return _instance;
				}
				else
				{
					Debug.LogWarning("FlurryManager: Something is realy wrong here!");
					return _instance;
				}
			}
		}
	}
	
		
	void Start()
	{
		// Created before the coroutine starts, because the coroutine waits until this map is
		// non-null.
		_superProperties	= new Dictionary<string, string>();
		StartCoroutine(SetSuperProperties(PRODUCT_BRAVAVO));
	}
	
	public	System.Collections.IEnumerator	SetSuperProperties(int productMask)
	{
		if((_product & productMask) != 0)
		{
			bool	readyToInit	= false;
			
			// Polls once per frame until the map exists and the subscription, scenario and video
			// managers all report ready.
			while(!readyToInit)
			{
				if(_superProperties !=null
					&& SubscriptionManager.Instance != null
					&& SubscriptionManager.Instance.SubscriptionManagerReady
					&& ScenarioManager.Instance != null
					&& ScenarioManager.Instance.ScenarioProcessed
					&& VideoManager.Instance != null
					&& VideoManager.Instance.VideoManagerReady)
				{
					readyToInit	= true;
				}
				else yield return null;
			}	
			
			// The map is reset and refilled before it is registered.
			ResetSuperProperties();
			
			RegisterSuperProperties(_superProperties, productMask);

			// Unpadded day.month.year, so day 5 of month 3 gives "5.3." followed by the year. It
			// goes through the once variant, unlike the other super properties.
			string	date	= _installDate.Day + "." + _installDate.Month + "." + _installDate.Year;

			Dictionary<string, string>	installDate	= new Dictionary<string, string>();
			
			installDate.Add ("install_date", date);
			
			RegisterSuperPropertiesOnce(installDate, productMask);
		}	
	}
	
	private	void Init()
    {
        if(Application.platform != RuntimePlatform.Android)
			return;

        // Gets the current Android activity to hand to the native Init.
        AndroidJavaClass	unityPlayer		= new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject	currentActivity	= unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	
        _analyticsManagerClass			= new AndroidJavaClass("com.syvelix.bravavo.analytics.AnalyticsManager");
		_analyticsManagerClass.CallStatic("Init",currentActivity);
		
		_numberOfVideosWatched	= PlayerPrefs.GetInt (NUMBER_OF_VIDEOS_WATCHED, 0);
		
		LoadWatchedCharacters();
		
		// Must follow the native Init because it calls the native class. It also writes
		// DAY_OF_INSTALL, which the next line reads back.
		CalculateInstallDate();
		
		var installDate	= DateTime.Parse (PlayerPrefs.GetString (DAY_OF_INSTALL, DateTime.Now.ToString()));
		
		TimeSpan	diff	= DateTime.Now - installDate;
		
		// TimeSpan.Days truncates, so an install 10 days and 5 hours ago gives 10.
		_daysSinceInstall	= diff.Days;
		
		UpdateSessionNumber();
	}
	
	private	void CalculateInstallDate()
    {
        float installDateMS = 0;
		DateTime installDate	= new DateTime(1970,1,1);
		DateTime	originDate	= new DateTime(2014,7,11);
		
		// Native code returns milliseconds since the Unix epoch as a float, which is added to the
		// epoch origin above.
		installDateMS		= _analyticsManagerClass.CallStatic<float>("GetInstallDate");
		
		installDate	= installDate.AddMilliseconds(installDateMS);
		
		_installDate	= installDate;
		
		Debug.Log ("install date is: " + _installDate);
		
		PlayerPrefs.SetString(DAY_OF_INSTALL, installDate.ToString());
		
		// Whole days after originDate. An install one day and a few hours later gives 1 and sets
		// the flag; an install on the same day gives 0 and leaves it false.
		int days =	(installDate - originDate).Days;

		if(days > 0)
			_installedAfterMixpanelUpdate	= true;
	}	
	
	public	void LogEvent(string eventId, int typeMask, int productMask)
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // Plain event with no parameters; typeMask is passed through for native code to route.
        _analyticsManagerClass.CallStatic("logEvent",eventId,typeMask,_product, productMask);
    }
	
	public	void LogEvent(
		string eventId,
		Dictionary<string, string> parameters,
		int typeMask,
		int productMask,
		bool	resetExtraProperties = true)
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // A set Mixpanel bit sends the parameters as one string built by MixpanelTool. Any other
        // mask builds a Java HashMap for the generic logEvent.
        if ((typeMask & TYPE_MIXPANEL) != 0)
		{
			if(resetExtraProperties)
				_analyticsManagerClass.CallStatic("ResetMixPanelExtraProperties");
			
			string	strParams	= MixpanelTool.BuildStringParameters(parameters);
	            	
			_analyticsManagerClass.CallStatic("logEventMixpanel", eventId, strParams, _product, productMask);
	  
		}
		else
        { 
            using (AndroidJavaObject hashmap = new AndroidJavaObject("java.util.HashMap"))
            {
                // Looks up HashMap.put once by its JNI signature and reuses the ID for each pair.
                IntPtr putMethodId = AndroidJNIHelper.GetMethodID (hashmap.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
	            	
                object[] putMethodParams = new object[2];

                foreach (KeyValuePair<string, string> pair in parameters) 
                {
                    // Each key and value is wrapped as a Java String and disposed after its put
                    // call.
                    using (AndroidJavaObject keyString = new AndroidJavaObject ("java.lang.String", pair.Key))
                    using (AndroidJavaObject valueString = new AndroidJavaObject ("java.lang.String", pair.Value)) 
				    {
                        putMethodParams [0] = keyString;
                        putMethodParams [1] = valueString;
	            			
                        AndroidJNI.CallObjectMethod (hashmap.GetRawObject (), putMethodId, AndroidJNIHelper.CreateJNIArgArray (putMethodParams));
                    }
                }

                // The map is passed while still inside the using block, before it is disposed.
                _analyticsManagerClass.CallStatic("logEvent",eventId,hashmap,typeMask,_product, productMask);
            }
        }
	}

	// the short forms: a plain event goes to Flurry, an event with parameters to Mixpanel, both for BravaVo
	public	void LogEvent(string eventId)	{ LogEvent(eventId, TYPE_FLURRY, PRODUCT_BRAVAVO); }
	public	void LogEvent(string eventId, Dictionary<string, string> parameters)	{ LogEvent(eventId, parameters, TYPE_MIXPANEL, PRODUCT_BRAVAVO); }

	public	void LogFlurryTimedEvent(string	eventId, int productMask)
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

            _analyticsManagerClass.CallStatic ("logFlurryTimedEvent",eventId,_product,productMask);
    }
	
	public	void LogFlurryTimedEvent(string eventId, Dictionary<string, string> parameters, int productMask)
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // Builds the HashMap the same way as the non-Mixpanel path of LogEvent.
        using (AndroidJavaObject hashmap = new AndroidJavaObject ("java.util.HashMap"))
        {
		    IntPtr putMethodId = AndroidJNIHelper.GetMethodID (hashmap.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
	            	
		    object[] putMethodParams = new object[2];

		    foreach (KeyValuePair<string, string> pair in parameters) 
		    {
			    using (AndroidJavaObject keyString = new AndroidJavaObject ("java.lang.String", pair.Key))
		        using (AndroidJavaObject valueString = new AndroidJavaObject ("java.lang.String", pair.Value)) 
			    {
				    putMethodParams [0] = keyString;
				    putMethodParams [1] = valueString;
	            			
				    AndroidJNI.CallObjectMethod (hashmap.GetRawObject (), putMethodId, AndroidJNIHelper.CreateJNIArgArray (putMethodParams));
			    }
		    }

		    _analyticsManagerClass.CallStatic("logFlurryTimedEvent",eventId,hashmap,_product,productMask);
        }
    }

	public	void LogFlurryEndTimedEvent(string eventId, int productMask)
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        _analyticsManagerClass.CallStatic("logFlurryEndTimedEvent",eventId,_product,productMask);
    }
	
	public	void ResetExtraProperties()
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        _analyticsManagerClass.CallStatic("ResetExtraProperties");
    }
	
	public	void RegisterMixPanelExtraProperties(Dictionary<string,string> valuesToRegister, int productMask)
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // Extras, super properties and once-only super properties all reach native code as a
        // single string from MixpanelTool.BuildStringParameters.
        _analyticsManagerClass.CallStatic("setMixpanelExtraProperties",MixpanelTool.BuildStringParameters(valuesToRegister),_product,productMask);
    }
	
	public	void	RegisterSuperProperties(Dictionary<string, string> valuesToRegister, int productMask)
	{
		// Logs before the platform check, so the message also appears off Android.
		Debug.Log ("registering super properties!");

        if(Application.platform != RuntimePlatform.Android)
			return;

        _analyticsManagerClass.CallStatic("setMixpanelSuperProperty",MixpanelTool.BuildStringParameters(valuesToRegister),_product,productMask);
    }
	
	public	void	RegisterSuperPropertiesOnce(Dictionary<string, string> valuesToRegister, int productMask)
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        _analyticsManagerClass.CallStatic("setMixpanelSuperPropertyOnce",MixpanelTool.BuildStringParameters(valuesToRegister),_product,productMask);
    }

	public	void FlushMixpanel()
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        _analyticsManagerClass.CallStatic("flushMixpanel");
    }	
	
	void OnDestroy()
	{
        if(Application.platform != RuntimePlatform.Android)
			return;

        // Asks native code to flush Mixpanel when this object is destroyed.
        FlushMixpanel();
    }
	
	void OnApplicationPause(bool pauseStatus)
	{
		// Only a resume (pauseStatus false) can count a new session.
		if(!pauseStatus)
			UpdateSessionNumber();
	}
}
