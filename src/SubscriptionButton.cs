/*
 * Base for the popup's subscribe buttons: subclasses override SetButton to fill their labels, and
 * a click hands MethodToCallOnClick to Extensions.Fire.
 */
using Syvelix.BravaVo;
using UnityEngine;

public class SubscriptionButton : MonoBehaviour
{
    const char SliceString = '_';
    
    // methods to be called on click
    public System.Action MethodToCallOnClick;

    // API to be overriden on subscription button
    public virtual void SetButton (string text, string newPrice, string oldPrice) {
    }

    public void SetPurpleButton(string title, string newPrice, string oldPrice)
    {
    }
	
	#region Utils
	/// <summary>
	/// Returns length - 1 underscores; for length 4 that is "___", and for 0 or 1 it is empty.
	/// </summary>
	protected string BuildSlice (int length) {
		string slice = string.Empty;
		
		for(int i = 0; i < length - 1; i++) {
			slice += SliceString;
		}
		
		return slice;
	}
	#endregion

    #region callbacks
    void OnClick()
    {
        Extensions.Fire(MethodToCallOnClick);
    }
    #endregion
}
