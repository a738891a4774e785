/*
 * Slides a menu panel horizontally between leftX and rightX. In Update, goingLeft and goingRight
 * move at speed until near the target, then snap and go idle, and reaching the left end logs an
 * analytics event. Dragging moves the panel by dragScale per input unit, and releasing picks a
 * side by thresholdX. On the first Start of the session it is placed at initialOffset, slides left
 * after a delay, then slides right again.
 */
using System.Collections;
using Syvelix.BravaVo;
using UnityEngine;

[System.Serializable]
public class ParentMenu : MonoBehaviour
{
	private static ParentMenu _instance = null;
	const float epsilon = 0.05f;
	
	public float leftX;
	public float rightX;
	public float thresholdX;
	public float speed;
	public float dragScale = 0.02f;
	
	public float secondsBeforeShow = 7.0f;
	public float secondsBeforeHide = 3.0f;
	
	public float initialOffset = 6.5f;
	
	/// <summary>
	/// Static, so the state is shared by every instance and outlives scene reloads.
	/// </summary>
	public static States _state;
	
	public enum States {
		idle,
		dragging,
		goingRight,
		goingLeft
	}
	
	/// <summary>
	/// Static, so the intro peek runs once for the whole session.
	/// </summary>
	static bool hasPlayedAnimation = false;

	public static ParentMenu Instance {
		get { return _instance; }
	}

	void Awake() {
		_instance = this;
		// Awake hides the whole parent hierarchy, so Enable must be called for the menu to show.
		Disable ();
	}
		
	void OnDestroy() {
	}
	
	IEnumerator Start () {
		if (!hasPlayedAnimation) {
			hasPlayedAnimation = true;
			
			// moving away
			transform.localPosition = new Vector3 (initialOffset, transform.localPosition.y, transform.localPosition.z);
			yield return new WaitForSeconds (secondsBeforeShow);
			
			_state = States.goingLeft;
			yield return new WaitForSeconds (secondsBeforeHide);
			
			// Hiding again
			_state = States.goingRight;
			yield return null;
		}
	}
	
	void Update() {
		if (_state == States.goingRight) {
			// Example: with rightX 5 and epsilon 0.05 the panel moves while x is below 4.95, then
			// snaps to 5.
			if (rightX > transform.localPosition.x + epsilon) {
				transform.Translate (speed * Time.deltaTime, 0, 0);
			} else {
				transform.localPosition = new Vector3(rightX, transform.localPosition.y, transform.localPosition.z);
				_state = States.idle;
			}
		} else if (_state == States.goingLeft) {
			// The panel keeps moving while x is above leftX minus epsilon, then snaps to leftX.
			if (leftX < transform.localPosition.x + epsilon) {
				transform.Translate (-speed * Time.deltaTime, 0, 0);
			} else {
				transform.localPosition = new Vector3 (leftX, transform.localPosition.y, transform.localPosition.z);
				_state = States.idle;
				
				AnalyticsManager.Instance.LogEvent("Settings tab opened", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
			}
		}
	}
	
	void ClampPosition() {
		if (transform.localPosition.x < leftX) {
			transform.localPosition = new Vector3(leftX, transform.localPosition.y, transform.localPosition.z);
		} else if (transform.localPosition.x > rightX) {
			transform.localPosition = new Vector3(rightX, transform.localPosition.y, transform.localPosition.z);
		}
	}
	
	void OnDrag(Vector2 delta) {
		transform.Translate (delta.x * dragScale, 0, 0);
		ClampPosition();
	}
	
	void OnPress (bool isDown) {
		// Tells WorldManager whether a press is still held, before the state changes.
		WorldManager.DragReleased = !isDown;
		
		if (isDown) {
			_state = States.dragging;
		} else {
			// Releasing right of thresholdX sends the panel right, otherwise left.
			if (transform.localPosition.x > thresholdX) {
				_state = States.goingRight;
			} else {
				_state = States.goingLeft;
			} 
		}
	}
	
	public void Disable() {
		_state = States.idle;
		// Deactivates the parent, hiding this panel together with its siblings.
		transform.parent.gameObject.SetActiveRecursively(false);
	}
	
	public void Enable() {
		_state = States.goingRight;
		transform.parent.gameObject.SetActiveRecursively(true);
	}
}
