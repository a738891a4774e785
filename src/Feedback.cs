using UnityEngine;

/// <summary>
/// Feedback. Acessa o Plugin do android para abrir a tela de feedback do BravaVo
/// </summary>
public class Feedback 
{
	// Android plugin object
	private static AndroidJavaObject _plugin;
	
	/// <summary>
	/// Feedback.
	/// A constructor that communicates to the android plugin.
	/// </summary>
	static Feedback()
	{
		string locationCode = LocationProvider.Instance.LocationCode;
		Debug.Log ("Calling starFeedBack , code"+locationCode);
		
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		
		using (AndroidJavaClass currentActivityClass = new AndroidJavaClass("com.syvelix.bravavo.FeedbackPlugin")) {
			_plugin = currentActivityClass.CallStatic<AndroidJavaObject>("instance");	
		}
	}
	
	/// <summary>
	/// EnableLogging
	/// function that turns on detailed logging on Android side
	/// </summary>
	/// <param name='shouldEnable'>
	/// If set to <c>true</c> enables detailed logging.
	/// </param>
	public static void EnableLogging(bool shouldEnable)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		
		if (shouldEnable)
		{
			Debug.LogWarning("YOU HAVE ENABLED HIGH DETAIL LOGS. DO NOT DISTRIBUTE THE GENERATED APK PUBLICLY. IT WILL DUMP SENSITIVE INFORMATION TO THE CONSOLE!");
		}
		
		_plugin.Call("enableLogging", shouldEnable);
	}
	
	/// <summary>
	/// StartFeedbackActivity.
	/// Triggers the Android feedback flow.
	/// </summary>
	public static void StartFeedbackActivity()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		
		string locationCode = LocationProvider.Instance.LocationCode;
		Debug.Log ("Calling starFeedBack , code"+locationCode);
		_plugin.Call("startFeedbackActivity", locationCode);
	}
	
	/// <summary>
	/// Send the feedback to backend.
	/// </summary>
	/// <param name="like">Like. 1 - liked, -1 - disliked, 0- not rated</param>
	/// <param name="recommend">Recommend, 1 - yes, -1 - no, 0 - not rated</param>
	/// <param name="email">Email. User email on some reachable format. Free text</param>
	/// <param name="comment">Comment. User comment</param>
	/// <param name="extraInfo">Extra info.  User selected options on reasons question.</param>
	public static void Send( int like, int recommend, string email, string comment, string extraInfo )
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		_plugin.Call("sendFeedback", like, recommend, email, comment, extraInfo);
	}
}
