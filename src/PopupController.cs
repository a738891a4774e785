/*
 * Clicking hides this popup and all of its children.
 */
using UnityEngine;

public class PopupController : MonoBehaviour
{
	void OnClick()
	{
		gameObject.SetActiveRecursively(false);
	}
}
