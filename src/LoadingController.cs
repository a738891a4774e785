/*
 * Presents the loading screen's message and percentage labels. RiseLittleWorld waits two seconds,
 * plays the rise animation to its end, and fades the camera background from white to blue over one
 * second. It then starts every train animation. LoaderManager yields on it during startup.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class LoadingController : MonoBehaviour
{
	public UILabel _messageLabel;
	public UILabel _progressLabel;
	public Camera _camera;
	
	public Animation _riseLittleWorldAnimation;
	public Animation[] _trainAnimations;
	
	public float _fadeTime = 1.0f;

	private Color _initialColor = new Color (1f, 1f, 1f, 1f);
	private Color _finalColor = new Color (0.35f, 0.86f, 0.9f, 1f);

	private void Awake()
	{
		_messageLabel.text = string.Empty;
		_progressLabel.text = string.Empty;
	}
	
	private void Start()
	{
	}
	
	private void OnDestroy()
	{
	}

	public void SetMesage(string message)
	{
		_messageLabel.text = message;
	}
	
	public void SetProgress(float progress)
	{
		// Converts a 0 to 1 fraction to a truncated percentage, so 0.456 shows as "45%".
		_progressLabel.text = string.Format("{0}%", (int)(progress*100));
	}
	
	public void StartAnimation()
	{
		foreach(Animation animation in _trainAnimations)
			animation.Play ();
	}

	public IEnumerator RiseLittleWorld()
	{
		yield return new WaitForSeconds(2f);
		yield return StartCoroutine(_riseLittleWorldAnimation.PlayUntilTheEnd());
		yield return StartCoroutine(
			BackgroundColorFade(1f));
		StartAnimation();
	}
	
	private IEnumerator BackgroundColorFade(float fadeTime)
	{
		Color color0 = _initialColor;
		Color color1 = _finalColor;
		float currentTime = 0.0f;
		
		// Color.Lerp clamps t, so on the final frame, where elapsed time passes fadeTime, the
		// color lands exactly on the target. A fadeTime of 0 skips the loop.
		while (currentTime < fadeTime)
		{
			currentTime += Time.deltaTime;
			_camera.backgroundColor = Color.Lerp(color0, color1, currentTime / fadeTime);
			yield return null;
		}
	}
	
	private void WorldFade(Color color)
	{
		_camera.backgroundColor = color;

		// Sets the background, then deactivates this whole loading object together with its
		// children.
		gameObject.SetActiveRecursively (false);
	}
	

	
	private void WorldFadeWhite()
	{
		WorldFade(Color.white);
	}
	
	private void WorldFadeBlue()
	{
		WorldFade(_finalColor);
	}
}
