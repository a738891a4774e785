using UnityEngine;
using static AnalyticsManager;

public class FlowerController : MonoBehaviour
{
    public void Hide()
    {
        AudioManager.Instance.Play("HideFlower");
    }

    public void Show()
    {
        AudioManager.Instance.Play("ShowFlower");
    }

	private void OnPress (bool isDown)
	{
        if (isDown)
        {
            AnalyticsManager.Instance.LogEvent ("Flower clicked", EventCategory.Location, OriginScene.Wagon);
            animation.Play ();
        }
    }
}
