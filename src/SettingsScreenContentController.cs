/*
 * Holds the settings list scroll view and resets its scroll position; the settings screen calls
 * this at the start of each fade-in.
 */
using UnityEngine;

public class SettingsScreenContentController : MonoBehaviour
{
    public UIScrollView _listDraggablePanel;

    private void Awake ()
    {
    }

    public void ResetListDraggablePanelPosition()
    {
        _listDraggablePanel.ResetPosition();
    }
}
