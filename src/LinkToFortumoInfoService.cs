/*
 * Opens the info-service popup through WindowsManager when this object is clicked.
 */
using UnityEngine;

public class LinkToFortumoInfoService : MonoBehaviour {

	private void OnClick()
	{
		WindowsManager.Instance.ShowFortumoFRInfoServicePopup();
	}
}
