/*
 * Launches a drawing lesson through the Android activity. A click plays the select sound and
 * passes ClickVideo as its callback. ClickVideo hands the JSON built by SetLearnToDrawInfo to
 * startLearnToDrawActivity and marks that the scene should not return to the world.
 */
using UnityEngine;

public class LearnToDrawButton : MonoBehaviour {
	private string _json;

	private void OnClick()
	{
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.Play("Select",ClickVideo);
		}
	}

	private void ClickVideo(string empty)
	{
		// A button that was never given info, or whose info was null, does nothing when clicked.
		if (!string.IsNullOrEmpty(_json))
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
				
				SceneManager.Instance.DontReturnToWorld = true;

				currentActivity.Call("startLearnToDrawActivity", _json);
				currentActivity.Dispose();
			}
		}
	}

	public void SetLearnToDrawInfo(LearnToDrawButtonInfo learnToDrawButtonInfo)
	{
		if (learnToDrawButtonInfo != null)
		{
			LearnToDrawInfo learnToDrawInfo = new LearnToDrawInfo();

			learnToDrawInfo.title = learnToDrawButtonInfo.title;
			learnToDrawInfo.path = Application.persistentDataPath + "/MiniGames/LearnToDraw/";
			learnToDrawInfo.frameCount = learnToDrawButtonInfo.frameCount;
			learnToDrawInfo.fileName = learnToDrawButtonInfo.videoFileFormat;
			learnToDrawInfo.note = LocationProvider.Instance.GetString("LearnToDrawNoteKey");

			_json = learnToDrawInfo.ToJson();
		}
	}
}
