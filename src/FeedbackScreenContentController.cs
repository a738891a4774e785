/*
 * Lets the feedback screen return its scrollable list to its start position.
 */
using UnityEngine;

public class FeedbackScreenContentController : MonoBehaviour
{
    public UIScrollView _listDraggablePanel;

    public void ResetListDraggablePanelPosition()
    {
        _listDraggablePanel.ResetPosition();
    }
}
