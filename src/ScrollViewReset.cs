/*
 * Resets the sibling UIScrollView's position each time this component is enabled.
 */
using UnityEngine;

public class ScrollViewReset : MonoBehaviour
{
	public ScrollViewReset (){}

	public void OnEnable()
	{
		GetComponent<UIScrollView> ().ResetPosition ();
	}
}
