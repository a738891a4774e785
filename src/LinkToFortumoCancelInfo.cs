/*
 * Opens the cancel-info popup through WindowsManager when this object is clicked.
 */
using UnityEngine;

public class LinkToFortumoCancelInfo : MonoBehaviour {

	public void OnClick()
	{
        WindowsManager.Instance.ShowFortumoFrCancelInfoPopup();
	}
}
