/*
 * Forwards clicks from a FeedbackScreenBackButton to this object's own TouchNotification. That
 * listener is read at click time, so it can be assigned after Awake.
 */
using UnityEngine;

public class FeedbackScreenBackButtonController : MonoBehaviour
{
	#region Public Fields
	public System.Action TouchNotification;
	public FeedbackScreenBackButton _button;
	#endregion
	
	#region Behaviour Callbacks
    private void Awake() 
	{
		this._button = this._button.GetComponent<FeedbackScreenBackButton>();
		this._button.TouchNotification = this.TouchNotificationHandler;
    }
	
	#endregion
	
	private void TouchNotificationHandler()
	{
		if (TouchNotification != null)
		{
			TouchNotification();
		}
	}
}
