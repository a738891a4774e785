/*
 * Fades the promo code screen's three panels between zero and their target alphas: 0.5 for the
 * dimming panel and 1 for the background and content panels. Awake zeroes all three so the screen
 * starts invisible. FadeIn and FadeOut take the percent the screen computes each frame; a percent
 * of 0.5 on the way in gives the dimming panel an alpha of 0.25.
 */
using UnityEngine;

public class PromocodeScreenContentController : MonoBehaviour
{
	public UIPanel _fadePanel;
	public UIPanel _contentBgPanel;
	public UIPanel _contentPanel;
	
	private float _fadePanelAlpha     = 0.5f;
	private float _contentBgPanelAlpha = 1f;
	private float _contentPanelAlpha  = 1f;
	
    private void Awake()
    {
		//reset alpha
        _fadePanel.alpha     = 0f;
		_contentBgPanel.alpha = 0f;
        _contentPanel.alpha  = 0f;
    }

	public void FadeIn (float percent)
	{
		// Mathf.Lerp clamps the percent to 0..1, so a curve value past 1 still gives exactly the
		// target alpha.
		_fadePanel.alpha     = Mathf.Lerp(0f, _fadePanelAlpha, percent);
		_contentBgPanel.alpha = Mathf.Lerp(0f, _contentBgPanelAlpha, percent);
        _contentPanel.alpha  = Mathf.Lerp(0f, _contentPanelAlpha, percent);
		
	}
	
	public void FadeOut (float percent)
	{
		_fadePanel.alpha     = Mathf.Lerp(_fadePanelAlpha, 0f, percent);
		_contentBgPanel.alpha = Mathf.Lerp(_contentBgPanelAlpha, 0f, percent);
        _contentPanel.alpha  = Mathf.Lerp(_contentPanelAlpha, 0f, percent);
	}
}
