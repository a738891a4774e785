/*
 * Drives the newer minigame menu scene. It wires each minigame button to load its scene, sends the
 * player back to the world scene from the back button or the Android Escape key, and tints the
 * camera background by day or night. The scene manager calls Activated each time the scene becomes
 * active. The first call runs Initialize, guarded by a static flag that Destroyed clears.
 * Activation also fades the background music down to 0.1 and re-arms the Escape handling, and
 * going back to the world fades the music back up to 1.
 */
using UnityEngine;
using Syvelix.BravaVo;
using System.Collections.Generic;

public class NewPlaygroundController : MonoBehaviour, IDayCycleListener, ISceneLifeCycleListener
{
	public PlaygroundGameButton[] _minigameButtons;
	public BackButton _backButton;

	public Camera _camera;
	
	public Color _dayColor;
	public Color _nightColor;
	
	private bool _androidBackPressed;
	
	private float _bgFullWidth;
	
	void Awake ()
	{
		SceneManager.RegisterLifeCycleListener (this.gameObject, this);
	}
	
	void Start ()
	{}
	
	void Update ()
	{
		if (Application.platform == RuntimePlatform.Android) {
			// GetKey stays true for as long as Escape is held, so the flag limits each activation
			// to a single trip back; Activated resets it.
			if (Input.GetKey (KeyCode.Escape)) {
				if (!_androidBackPressed) {
					_androidBackPressed = true;
					
					GoToWorldHandler ();
				}
			}
		}
	}
	
	#region ISceneLifeCycleListener	
	
	public void Activated (bool reuse, string lastSceneName)
	{
		if (!_awaked) {
			Initialize ();
		}
		
		if (AudioManager.Instance != null) {
			AudioManager.Instance.DecreaseBackgroundVolumeWithFade (0.1F);
		}
		
		_androidBackPressed = false;
	}
	
	public void Desactived ()
	{}
	
	public void Destroyed ()
	{
		_awaked = false;
	}
	
	#endregion
	#region Button Handlers
	
	private void GoToWorldHandler ()
	{
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Back");
			AudioManager.Instance.IncreaseBackgroundVolumeWithFade(1);
        }
		
		AnalyticsManager.Instance.LogFlurryEndTimedEvent ("Abriu o novo Vagão de Passatempos", AnalyticsManager.PRODUCT_BRAVAVO);
		AnalyticsManager.Instance.LogFlurryEndTimedEvent ("Games wagon opened", AnalyticsManager.PRODUCT_MIDALIA);
		SceneManager.Instance.LoadScene (SceneData.SceneCategory.World, true);
	}
	
	private void OpenMiniGameHandler (SceneData.SceneCategory minigame)
	{
		if (AudioManager.Instance != null) {
			AudioManager.Instance.Play ("Confirm");
		}
		
		string sceneName = SkinManager.Instance.GetSceneName (minigame);
		
		Dictionary<string, string> eventParams = new Dictionary<string, string> ();
		eventParams.Add ("brincadeira", sceneName);
		AnalyticsManager.Instance.LogEvent ("Abriu Brincadeira", eventParams, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
		
		AnalyticsManager.Instance.LogFlurryTimedEvent ("Abriu Brincadeira: " + sceneName, AnalyticsManager.PRODUCT_BRAVAVO);
		
		AnalyticsManager.Instance.LogFlurryTimedEvent (sceneName + " opened", AnalyticsManager.PRODUCT_MIDALIA);
		
		SceneManager.Instance.LoadScene (minigame, true);
	}
	
	#endregion
	
	private void SetupBg ()
	{}
	
	private void SetupButtons ()
	{
		_backButton.TouchNotification += GoToWorldHandler;
		
		string language = LocationProvider.Instance.CurrentContentLocation.LocationLanguage;
		
		foreach (PlaygroundGameButton btn in _minigameButtons) {
			// The draw-game button is wired only for pt-br or en-us content; for any other
			// language it gets no handler and Setup is not called.
			if (!btn.Scene.Equals (SceneData.SceneCategory.LearnToDrawGame) || language.Equals ("pt-br") || language.Equals ("en-us")) {
				btn.TouchNotification = OpenMiniGameHandler;
				btn.Setup();
			}
		}
	}
	
	/// <summary>
	/// Static, so the value is shared by every instance and persists across scene loads until
	/// Destroyed clears it.
	/// </summary>
	private static bool _awaked = false;

	public void Initialize ()
	{
		_awaked = true;

		SetupBg ();
		SetupButtons ();
	}
	
	void OnEnable ()
	{
		DayCycleManager.RegisterWorldTimeListener (this);
	}

	void OnDisable ()
	{
		DayCycleManager.UnregisterWorldTimeListener (this);	
	}

	public void HandleNight ()
	{
		_camera.backgroundColor = _nightColor;
	}

	public void HandleDay ()
	{
		_camera.backgroundColor = _dayColor;
	}
}
