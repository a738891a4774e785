/*
 * Plays a scripted loading sequence without real data. A zoom animation runs first, then a spinner
 * shows for three seconds, then the rise animation, then a white-to-blue background fade.
 * Simulated progress follows, and finally a fade out to blue. The fade controller's callback,
 * WorldFadeBlue, then sets the blue background, shows the world logo, hides the loading controller
 * and fades back in.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class LoadingFlowController : MonoBehaviour
{
	public LoadingController _loadingController;
	public FadeController _fadeController;
	
	public GameObject _spinner;
	public GameObject _worldLogo;
	
	public Camera _camera;
	
	public Animation _rise;
	public Animation _zoom;

	private void Start()
	{
		StartCoroutine(PlayAnimations());
	}

	private IEnumerator PlayAnimations()
	{
		
		_spinner.SetActiveRecursively(false);

		_zoom.Play();
		while (_zoom.isPlaying)
		{
			yield return null;
		}
		
		_spinner.SetActiveRecursively(true);
		yield return new WaitForSeconds(3f);
		_spinner.SetActiveRecursively(false);
		
		_rise.Play();
		
		while (_rise.isPlaying)
		{
			yield return null;
		}
	
		yield return StartCoroutine(BackgroundColorFade(1f));
		
		_loadingController.StartAnimation();
		float progress = 0.0f;
		// Steps of 0.01 every 0.05 s take about five seconds. The 1.01 bound lets float drift
		// still reach 1, shown as 100%.
		while (progress < 1.01f)
		{
			_loadingController.SetProgress(progress);
			progress += 0.01f;
			yield return new WaitForSeconds(0.05f);
		}
		// Assigned before FadeOut starts, so the chain continues into WorldFade.
		_fadeController.FadeOutCallback = WorldFadeBlue;
		StartCoroutine(
			_fadeController.FadeOut(new Color (0.35f, 0.86f, 0.9f, 1f),1f));
	}
		
	private IEnumerator BackgroundColorFade(float fadeTime)
	{
		Color color0 = new Color (1f, 1f, 1f, 1f);
		Color color1 = new Color (0.35f, 0.86f, 0.9f, 1f);
		float currentTime = 0.0f;
		
		while (currentTime < fadeTime)
		{
			currentTime += Time.deltaTime;
			_camera.backgroundColor = Color.Lerp(color0, color1, currentTime / fadeTime);
			yield return null;
		}
	}
	
	private void WorldFade(Color color)
	{
		// The background is always set to this blue. The color argument only goes to FadeIn.
		_camera.backgroundColor = new Color (0.35f, 0.86f, 0.9f, 1f);
		_worldLogo.SetActiveRecursively(true);
		_loadingController.gameObject.SetActiveRecursively(false);
		
		StartCoroutine(_fadeController.FadeIn(color,1f));
	}

	private void WorldFadeWhite()
	{
		WorldFade(Color.white);
	}
	
	private void WorldFadeBlue()
	{
		WorldFade(new Color (0.35f, 0.86f, 0.9f, 1f));
	}
}
