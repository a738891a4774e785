/*
 * Plays a sound when the object is told to hide or show, and on a press logs an analytics event
 * and plays the object's animation.
 */
using UnityEngine;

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
            AnalyticsManager.Instance.LogEvent ("Flower clicked", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
            animation.Play ();
        }
    }
}
