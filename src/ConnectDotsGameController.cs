/*
 * Runs the connect-the-dots minigame: levels appear in a shuffled order, one star marker is
 * spawned per dot, and the player traces a line from dot to dot. Each frame Update passes touch
 * input to Click, Drag and Release, which fill a shared point buffer and advance the dot counters.
 * Joining the last dot runs FinishLevel, which fades the stars and reveals the level image. The
 * arrow buttons slide levels in and out, and they are ignored while a finish animation or a slide
 * is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using Syvelix.BravaVo;

public class ConnectDotsGameController : MonoBehaviour, ISceneLifeCycleListener
{
	public ConnectDotsLevel[] _levels;
	public ConnectDotsStarController _starControllerPrefab;
	public Camera _camera;
	public BackButton _backButton;
	
	public Clickable _backwardButton;
	public Clickable _forwardButton;

	public AnimationCurve _levelAnimationCurve;
	
	public Material lineMaterial;
	public bool useEndCap;
	public Texture2D capTex;
	public Material capMaterial;
	
	public UILabel _title;
	
	public int maxPoints = 1000;
	public float lineWidth = 4.0f;
	public float minPixelMove = 5.0f;
	
	private const string _connectDotIntroSound = "ConnectDotsIntro";
	
	/// <summary>
	/// Star markers per level, indexed by the level's position in _levels rather than in the
	/// shuffled sequence; a null row means not yet spawned.
	/// </summary>
	private ConnectDotsStarController[][] _instatiatedStarController;
	/// <summary>
	/// Shuffled level indices; _currentLevelIndex points into this list.
	/// </summary>
	private List<int> _levelsSequence;
	
	private int _currentLevelIndex;
	private ConnectDotsLevel _currentLevel;
	
	/// <summary>
	/// Dot the line last reached; the target is GetNextDot().
	/// </summary>
	private int _dot;
	/// <summary>
	/// Set when a drag reaches the next dot, so Release snaps the line end onto that dot.
	/// </summary>
	private bool _finishLine;
	/// <summary>
	/// True once _dot is the final index, so the next hit closes the figure.
	/// </summary>
	private bool _lastDot;
	
	private bool _levelAnimationFinished = true;
	private bool _levelTransitionFinished = true;
	
	private VectorLine line;
	private Vector3[] linePoints;
	private int lineIndex;
	/// <summary>
	/// Release keeps the points before this index and clears the rest; 0 means nothing is kept.
	/// </summary>
	private int checkDotIndex;
	private float sqrMinPixelMove;
	/// <summary>
	/// Cleared once the point buffer is full, so Drag stops adding points.
	/// </summary>
	private bool canDraw = true;
	
	private DragState _currentState = DragState.None;
	private bool _androidBackPressed;
	
	public enum DragState {
		Dragging,		// click over line
		None, 			// no dragging ongoing
	}
		
	/*********************************************************
	 * Initialization methods
	 ********************************************************/
	
	// Is called when this controller is instantiated
	// Do initialization stuff and register controller to listen for scene lifecycle events
	private void Awake()
	{
		// Activated and Desactived drive level setup and teardown.
		SceneManager.RegisterLifeCycleListener(gameObject, this);
		SetupButtons();
		
		_title.text = LocationProvider.Instance.GetString("ConnectDotsMinigameTitle");
		
		VectorLine.SetCamera(_camera);
        VectorLine.vectorLayer3D = 9;
	}

	private void OnEnable()
	{
		AudioManager.Instance.Play(_connectDotIntroSound);
	}

	private void OnDisable()
	{
		AudioManager.Instance.Stop(_connectDotIntroSound);
	}
	
	private void Start()
    {
    	// The point buffer is fixed at maxPoints entries.
    	linePoints = new Vector3[maxPoints];
        line = new VectorLine("DrawnLine", linePoints, lineMaterial, lineWidth, LineType.Continuous, Joins.Fill);
        if (useEndCap) {
            line.endCap = "cap";
        }
		sqrMinPixelMove = minPixelMove * minPixelMove;
	}
	
	/*********************************************************
	 * Scene interface implementation
	 *********************************************************/

	// Is called whenever this scene becomes visible
	public void Activated(bool reuse, string lastSceneName) {
		ActiveScene();
	}

	/* Is called whenever scene is faded away
     * This method can be used to release resources
	 */
	public void Desactived()
	{
		// Hides the level and resets dot, line and draw state, so the next activation starts blank
		// at the first entry of a new sequence.
		_currentLevel.gameObject.SetActiveRecursively(false);
		_currentLevel.ConnectDotsImageController.gameObject.SetActiveRecursively(false);
		
		_currentLevelIndex = 0;
		_dot = 0;
		_finishLine = false;
		_lastDot = false;
		
		// The draw range is widened to every point so Draw3D redraws the whole zeroed line.
		line.ZeroPoints();
		line.minDrawIndex = 0;
		line.maxDrawIndex = maxPoints - 1;
		line.Draw3D();
		canDraw = true;
		lineIndex = 0;
		checkDotIndex = 0;
		
		line.SetColor(new Color(1f, 1f, 1f, 1f));
	}

	/* Is called when scene is being destroyed
	 * This method can be used to finally release any resources and objects
	 */
	public void Destroyed()
	{
		
	}

	/// <summary>
	/// Reshuffles the order, restores full star alpha on completed levels, and shows only the first
	/// level in the sequence, centred.
	/// </summary>
	private void ActiveScene() {
		GenerateLevelsSequence();
		// Disable all levels
		foreach (var i in _levelsSequence) {
			ConnectDotsLevel level = _levels[i];
			level.ConnectDotsImageController.gameObject.SetActiveRecursively(false);
			if(level.Completed)
			{
				level.Completed = false;
				foreach(ConnectDotsStarController starController in _instatiatedStarController[i])
				{
					starController.SetAlpha(1f);
				}
			}
			
			if(i != _levelsSequence[0])
			{
				level.gameObject.SetActiveRecursively(false);
			}
		}
		
		_currentLevel = _levels[_levelsSequence[0]];
		_currentLevel.gameObject.SetActiveRecursively(true);
		_currentLevel.ConnectDotsImageController.gameObject.SetActiveRecursively(false);
		_currentLevel.transform.position = new Vector3(0 , 0, 1f);
		
		// Spawns or resets the first level's stars and pulses its first dot after 0.35 s.
		InitStars(true);
		_backwardButton.AddMethodToCallOnClick(BackwardLevel);
		_forwardButton.AddMethodToCallOnClick(ForwardLevel);

		// Re-arms the Android back key, which Update acts on once per activation.
		_androidBackPressed = false;
	}
	
	private void Update()
	{
		// Input is read only while the level is unfinished; both positions are flattened to z = 1,
		// the depth the line uses.
		if(!_currentLevel.Completed)
		{
			Vector3 linePosition = _camera.ScreenToWorldPoint(Input.mousePosition);
			linePosition.z = 1f;
			Vector3 currentDotPosition = _instatiatedStarController[_levelsSequence[_currentLevelIndex]][_dot].transform.position;
			currentDotPosition.z = 1f;
			UpdateTouch(linePosition, currentDotPosition);
		}
		
		// The flag stops a held Escape key from loading the playground on every frame.
		if(Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape) && !_androidBackPressed)
		{
			_androidBackPressed = true;
			GoToPlaygroundHandler();
		}
	}
	
	private void OnDestroy()
	{
		_backwardButton.RemoveMethodToCallOnClick(BackwardLevel);
		_forwardButton.RemoveMethodToCallOnClick(ForwardLevel);
	}

	private void SetupButtons()
	{
		_backButton.TouchNotification += GoToPlaygroundHandler;
	}

	/// <summary>
	/// Plays the back sound, ends the timed analytics events and loads the playground scene.
	/// </summary>
	private void GoToPlaygroundHandler()
	{
		if(AudioManager.Instance != null)
		{	
			AudioManager.Instance.Play("Back");
		}

		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: ConnectDotsGame", AnalyticsManager.PRODUCT_BRAVAVO);
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("ConnectDotsGame opened", AnalyticsManager.PRODUCT_MIDALIA);
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
	}
	
	// Input mouse:
	private void UpdateEditor(Vector3 linePosition, Vector3 currentDotPosition)
	{
		// Mouse variant of UpdateTouch: a press may start a drag, a release ends it, and anything
		// else extends it.
		switch (_currentState) {
		case DragState.None:
			if(Input.GetButtonDown("Fire1")) {
				Click();
			}
			break;
		case DragState.Dragging:
			if(Input.GetButtonUp("Fire1")) {
				Release(currentDotPosition);
			} else {
				Drag(linePosition, currentDotPosition);
			}
			break;
		}
	}
	
	// Input touch:
	private void UpdateTouch(Vector3 linePosition, Vector3 currentDotPosition)
	{	
		// Only the first touch counts: Began may start a drag, Moved and Stationary extend it only
		// while dragging, and Ended always releases.
		if(Input.touchCount > 0) {
			Touch tap = Input.GetTouch(0);
			
			if(tap.phase == TouchPhase.Began) {
				Click();
			} else if((tap.phase == TouchPhase.Moved || tap.phase == TouchPhase.Stationary) && _currentState == DragState.Dragging) {
				Drag(linePosition, currentDotPosition);
			} else if(tap.phase == TouchPhase.Ended) {
				Release(currentDotPosition);
			}
		}
	}
	
	/// <summary>
	/// A drag starts only within 0.1 world units of the current dot or the next dot. The first
	/// point snaps to the current dot when the line is empty or the press is near the next dot;
	/// otherwise the line continues from the last kept point.
	/// </summary>
	private void Click() {		
		float currentDotDistance = GetMagnitudeByMousePosition(_instatiatedStarController[_levelsSequence[_currentLevelIndex]][_dot].transform.position);
		float nextDotDistance = GetMagnitudeByMousePosition(_instatiatedStarController[_levelsSequence[_currentLevelIndex]][GetNextDot()].transform.position);
		
		if(currentDotDistance < .1f || nextDotDistance < .1f) {
			if(lineIndex == 0 || nextDotDistance < .1f) {
				linePoints[lineIndex] = _instatiatedStarController[_levelsSequence[_currentLevelIndex]][_dot].transform.position;
				linePoints[lineIndex].z = 1f;
			}
			_currentState = DragState.Dragging;
		}
	}
	
	/// <summary>
	/// Adds a point only after the pointer moves more than minPixelMove from the last point, and
	/// redraws just the newest segment.
	/// </summary>
	private void Drag(Vector3 linePosition, Vector3 currentDotPosition) {
		if (canDraw) {
			if ((linePosition - linePoints[lineIndex]).sqrMagnitude > sqrMinPixelMove) {
				lineIndex++;
				linePoints[lineIndex] = linePosition;
				
				line.minDrawIndex = (lineIndex - 1);
				line.maxDrawIndex = lineIndex;
				
	            if (lineIndex >= maxPoints - 1) {
					canDraw = false;
				}
	            line.Draw3D();
				
				float nextDotDistance = GetMagnitudeByMousePosition(_instatiatedStarController[_levelsSequence[_currentLevelIndex]][GetNextDot()].transform.position);
				
				// At the final dot the line closes onto dot 0 and the finish sequence starts; any
				// other dot is marked joined and _dot advances.
				if(_lastDot && nextDotDistance < .1f)
				{
					_currentState = DragState.None;
					// Min keeps the closing point inside the buffer even when it is full.
					lineIndex = Mathf.Min(lineIndex + 1, maxPoints - 1);
					linePoints[lineIndex] = _instatiatedStarController[_levelsSequence[_currentLevelIndex]][GetNextDot()].transform.position;
					linePoints[lineIndex].z = 1f;
					
					line.minDrawIndex = (lineIndex - 1);
					line.maxDrawIndex = lineIndex;
					
					line.Draw3D();
					
					StartCoroutine(FinishLevel());
				}
				else if(nextDotDistance < .1f)
				{										
					_finishLine = true;
					// Release writes the snapped dot point at this index.
					checkDotIndex = lineIndex + 1;
					CheckDot();
				}
			}
		}
	}
	
	/// <summary>
	/// Ends a drag. With no joined dot the whole line is cleared; otherwise points from
	/// checkDotIndex on are cleared, and either the reached dot is appended or the line falls back
	/// to the last kept point.
	/// </summary>
	private void Release(Vector3 currentDotPosition) {
		_currentState = DragState.None;
		
		if(checkDotIndex == 0)
		{
			line.ZeroPoints();
			line.minDrawIndex = 0;
			line.maxDrawIndex = maxPoints - 1;
			line.Draw3D();
			lineIndex = 0;
		}
		else
		{			
			line.ZeroPoints(checkDotIndex);
			
			line.minDrawIndex = checkDotIndex;
			line.maxDrawIndex = lineIndex;
			
			line.Draw3D();
			
			if(_finishLine)
			{
				_finishLine = false;
				// Example: reaching a dot at lineIndex 12 sets checkDotIndex to 13; here point 13
				// becomes the dot, checkDotIndex becomes 14, and the next drag grows from index
				// 13.
				lineIndex = checkDotIndex;
				linePoints[lineIndex] = currentDotPosition;
				
				line.minDrawIndex = (lineIndex - 1);
				line.maxDrawIndex = lineIndex;
				
	            if (lineIndex >= maxPoints - 1) {
					canDraw = false;
				}
	            line.Draw3D();
					
				checkDotIndex++;
			}
			else
			{
				lineIndex = checkDotIndex - 1;
			}
		}
	}
	
	/// <summary>
	/// Distance in the XY plane between the pointer in world space and the position; depth is
	/// ignored.
	/// </summary>
	private float GetMagnitudeByMousePosition(Vector3 position)
	{
		Vector3 mousePosition = _camera.ScreenToWorldPoint(Input.mousePosition);
		Vector3 difference = mousePosition - position;
		difference.z = 0;
		return difference.magnitude;
	}
	
	/// <summary>
	/// Marks the dot left and the dot reached, plays the sound of the dot left, then advances _dot
	/// and flashes the new target.
	/// </summary>
	private void CheckDot()
	{
		_instatiatedStarController[_levelsSequence[_currentLevelIndex]][_dot].SetCompleteWithoutPulse();
		_instatiatedStarController[_levelsSequence[_currentLevelIndex]][GetNextDot()].SetCompleteWithPulse();
		// tocar Som
		if(AudioManager.Instance != null)
		{			
			AudioManager.Instance.Play(_currentLevel.Dots[_dot].SoundName);
		}
		AddDot();
		//Seta o próximo pra piscar
		_instatiatedStarController[_levelsSequence[_currentLevelIndex]][GetNextDot()].SetNext();
	}
	
	/// <summary>
	/// With three dots, _lastDot turns true after the second join, when _dot becomes 2.
	/// </summary>
	private void AddDot()
	{
		if(_dot == _currentLevel.Dots.Length - 1)
			_dot = 0;
		else
			_dot++;
		
		if(_dot == _currentLevel.Dots.Length - 1)
			_lastDot = true;
	}
	/// <summary>
	/// Wraps from the final dot back to dot 0.
	/// </summary>
	private int GetNextDot()
	{
		if(_dot == _currentLevel.Dots.Length - 1)
			return 0;
		else
			return _dot + 1;
	}
	
	/// <summary>
	/// Marks the level completed, fades its stars out over 1.5 s and hides them, then fades the
	/// image in and the line out over 2 s. The image animation is started at speed 0 so it holds
	/// still during the fade, then runs at speed 1.
	/// </summary>
	private IEnumerator FinishLevel()
	{
		if(AudioManager.Instance != null)
		{
			AudioManager.Instance.Play(_currentLevel.Dots[_dot].SoundName);
		}
		
		_levelAnimationFinished = false;
		_currentLevel.Completed = true;
		_instatiatedStarController[_levelsSequence[_currentLevelIndex]][_dot].SetCompleteWithoutPulse();
		_instatiatedStarController[_levelsSequence[_currentLevelIndex]][GetNextDot()].SetCompleteWithoutPulse();
		
		float currentTime = 0f;
		float _hideStarsTime = 1.5f;
		
		while(currentTime < _hideStarsTime)
		{
			foreach(ConnectDotsStarController starController in _instatiatedStarController[_levelsSequence[_currentLevelIndex]])
			{
				starController.SetAlpha(1 - (currentTime/_hideStarsTime));
			}
			
			currentTime += Time.deltaTime;
			yield return null;
		}
		
		// Alpha is restored before hiding so the stars are opaque if the level is replayed.
		foreach(ConnectDotsStarController starController in _instatiatedStarController[_levelsSequence[_currentLevelIndex]])
		{
			starController.SetAlpha(1f);
			starController.gameObject.SetActiveRecursively(false);
		}
		
		if(AudioManager.Instance != null)
			AudioManager.Instance.Play("DrawingFinish");
		
		_currentLevel.ConnectDotsImageController.gameObject.SetActiveRecursively(true);
		currentTime = 0f;
		float _showLevelImageTime = 2f;
		Color aplha = Color.white;
		_currentLevel.ConnectDotsImageController.animation.Play();
		foreach(AnimationState st in _currentLevel.ConnectDotsImageController.animation)
		{
			st.speed = 0f;
		}		
		while(currentTime < _showLevelImageTime)
		{						
			_currentLevel.ConnectDotsImageController.Image01Sprite.color = new Color(1f ,1f ,1f ,0 + (currentTime / _showLevelImageTime));
			line.SetColor(new Color(1f ,1f ,1f , 1f - currentTime  / _showLevelImageTime));			
			aplha.a = 1f - currentTime / _showLevelImageTime;
			
			currentTime += Time.deltaTime;
			yield return null;
		}
		
		foreach(AnimationState st in _currentLevel.ConnectDotsImageController.animation)
		{
			st.speed = 1f;
		}		
		_currentLevel.ConnectDotsImageController.Play();
		
		_levelAnimationFinished = true;
	}
	
	private void BackwardLevel()
	{
		if(_levelAnimationFinished && _levelTransitionFinished)
		{
			StartCoroutine(ChangeLevelBackward());
		}
	}
	
	private void ForwardLevel()
	{
		if(_levelAnimationFinished && _levelTransitionFinished)
		{
			StartCoroutine(ChangeLevelForward());
		}
	}

	/// <summary>
	/// Slides the previous level in from x = -3 while the old level and the drawn line move right
	/// by the same step each frame. The step is 0.05 times the curve value at progress t, which
	/// runs from 0 at x = -3 to 1 at the centre, and the final step is clamped to land on 0.
	/// </summary>
	private IEnumerator ChangeLevelBackward()
	{
		_levelTransitionFinished = false;
		InitLevel();
		ConnectDotsLevel previousLevel = _currentLevel;
		_currentLevel = GetBackwardLevel();
		_currentLevel.gameObject.SetActiveRecursively(true);
		_currentLevel.transform.position = new Vector3(-3 , 0, _currentLevel.transform.position.z);
		
		// A completed level shows its image with stars hidden; otherwise its stars are reset, and
		// the first-dot pulse waits until the slide ends.
		if(_currentLevel.Completed)
		{
			_currentLevel.ConnectDotsImageController.gameObject.SetActiveRecursively(true);
			_currentLevel.ConnectDotsImageController.animation.Play();
			
			foreach(ConnectDotsStarController starController in _instatiatedStarController[_levelsSequence[_currentLevelIndex]])
			{
				starController.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			_currentLevel.ConnectDotsImageController.gameObject.SetActiveRecursively(false);
			InitStars(false);
		}
		
		float x0 = _currentLevel.transform.position.x;
		float x1 = 0;
		while(_currentLevel.transform.position.x < 0)
		{
			float t = (_currentLevel.transform.position.x - x0)/(x1 - x0);
			
			float speed = 0.05f * _levelAnimationCurve.Evaluate(t);
			
			if(_currentLevel.transform.position.x + speed > 0)
				_currentLevel.transform.position = new Vector3(0 , 0, _currentLevel.transform.position.z);
			else
				_currentLevel.transform.position = new Vector3(_currentLevel.transform.position.x + speed , 0, _currentLevel.transform.position.z);
			
			// The drawn line moves with the old level so it leaves the screen with it.
			if(lineIndex > 0)
			{
				int index = 0;
				while(index < lineIndex + 1)
				{
					linePoints[index] = new Vector3(linePoints[index].x + speed, linePoints[index].y, linePoints[index].z);
					index++;
				}
				
				line.minDrawIndex = 0;
				line.maxDrawIndex = lineIndex;
				line.Draw3D();
			}
			
			previousLevel.transform.position = new Vector3(previousLevel.transform.position.x + speed , 0, previousLevel.transform.position.z);
			yield return null;
		}
		
		// The whole line is cleared, and its colour is restored after FinishLevel faded it.
		line.ZeroPoints();
		line.minDrawIndex = 0;
		line.maxDrawIndex = maxPoints - 1;
		line.Draw3D();
		canDraw = true;
		lineIndex = 0;
		checkDotIndex = 0;
		
		line.SetColor(new Color(1f, 1f, 1f, 1f));
		
		previousLevel.transform.position = new Vector3(3 , 0, previousLevel.transform.position.z);
		previousLevel.gameObject.SetActiveRecursively(false);
		
		if(!_currentLevel.Completed)
		{
			StartCoroutine(InitFirstStars(0.1f));
		}
		
		_levelTransitionFinished = true;
	}	
	
	/// <summary>
	/// Mirrors ChangeLevelBackward: the next level enters from x = 3 and everything moves left; at
	/// x = 1.5, t = (3 - 1.5) / 3 = 0.5.
	/// </summary>
	private IEnumerator ChangeLevelForward()
	{
		_levelTransitionFinished = false;
		InitLevel();
		ConnectDotsLevel previousLevel = _currentLevel;
		_currentLevel = GetForwardLevel();
		_currentLevel.gameObject.SetActiveRecursively(true);
		_currentLevel.transform.position = new Vector3(3 , 0, _currentLevel.transform.position.z);
		
		if(_currentLevel.Completed)
		{
			_currentLevel.ConnectDotsImageController.gameObject.SetActiveRecursively(true);
			_currentLevel.ConnectDotsImageController.animation.Play();
			
			foreach(ConnectDotsStarController starController in _instatiatedStarController[_levelsSequence[_currentLevelIndex]])
			{
				starController.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			_currentLevel.ConnectDotsImageController.gameObject.SetActiveRecursively(false);
			InitStars(false);
		}
		
		float x0 = _currentLevel.transform.position.x;
		float x1 = 0;
		while(_currentLevel.transform.position.x > 0)
		{
			float t = (x0 - _currentLevel.transform.position.x)/(x0 - x1);
			float speed = 0.05f * _levelAnimationCurve.Evaluate(t);
			
			if(_currentLevel.transform.position.x - speed < 0)
				_currentLevel.transform.position = new Vector3(0 , 0, _currentLevel.transform.position.z);
			else
				_currentLevel.transform.position = new Vector3(_currentLevel.transform.position.x - speed , 0, _currentLevel.transform.position.z);
			
			if(lineIndex > 0)
			{
				int index = 0;
				while(index < lineIndex + 1)
				{
					linePoints[index] = new Vector3(linePoints[index].x - speed, linePoints[index].y, linePoints[index].z);
					index++;
				}
				
				line.minDrawIndex = 0;
				line.maxDrawIndex = lineIndex;
				line.Draw3D();
			}
			
			previousLevel.transform.position = new Vector3(previousLevel.transform.position.x - speed , 0, previousLevel.transform.position.z);
			yield return null;
		}
		
		line.ZeroPoints();		
		line.minDrawIndex = 0;
		line.maxDrawIndex = maxPoints - 1;
		line.Draw3D();
		canDraw = true;
		lineIndex = 0;
		checkDotIndex = 0;
		
		line.SetColor(new Color(1f, 1f, 1f, 1f));
		
		previousLevel.transform.position = new Vector3(3 , 0, previousLevel.transform.position.z);
		previousLevel.gameObject.SetActiveRecursively(false);
		
		if(!_currentLevel.Completed)
		{
			StartCoroutine(InitFirstStars(0.1f));
		}
		
		_levelTransitionFinished = true;
	}
	
	/// <summary>
	/// Steps back through the shuffled order, wrapping from the first entry to the last.
	/// </summary>
	private ConnectDotsLevel GetBackwardLevel()
	{
		if(_currentLevelIndex == 0)
			_currentLevelIndex = _levels.Length - 1;
		else
			_currentLevelIndex--;
		
		return _levels[_levelsSequence[_currentLevelIndex]];
	}
	
	/// <summary>
	/// Steps forward, wrapping from the last entry to the first.
	/// </summary>
	private ConnectDotsLevel GetForwardLevel()
	{
		if(_currentLevelIndex == _levels.Length - 1)
			_currentLevelIndex = 0;
		else
			_currentLevelIndex++;
		
		return _levels[_levelsSequence[_currentLevelIndex]];
	}
	
	/// <summary>
	/// Builds a random order by redrawing until an unused index comes up, drawing indices 0 to 5.
	/// The star table is created only on the first call, so spawned stars survive reshuffles.
	/// </summary>
	private void GenerateLevelsSequence()
	{		
		_levelsSequence = new List<int>();
		bool shouldInitialize = false;
		if(_instatiatedStarController == null)
		{
			_instatiatedStarController = new ConnectDotsStarController[_levels.Length][];
			shouldInitialize = true;
		}
		
		for(int i = 0; i < _levels.Length; i++)
		{
			System.Random rand = new System.Random();
			
			int levelIndex = 0;
			
			do
			{
				levelIndex = rand.Next(0,6);
			}while(_levelsSequence.Contains(levelIndex));
			
			_levelsSequence.Add(levelIndex);
			
			if(shouldInitialize)
			{
				_instatiatedStarController[levelIndex] = null;
			}
		}
	}
	
	/// <summary>
	/// On first use, spawns one star under each dot, keeping the prefab's local transform so it
	/// sits on the dot; later calls reset the existing stars with SetNormal.
	/// </summary>
	private void InitStars(bool initFirstStars)
	{
		if(_instatiatedStarController[_levelsSequence[_currentLevelIndex]] == null)
		{
			_instatiatedStarController[_levelsSequence[_currentLevelIndex]] = new ConnectDotsStarController[_currentLevel.Dots.Length];
			
			for(int i = 0; i < _currentLevel.Dots.Length; i++)
			{
				GameObject star = Instantiate(_starControllerPrefab.gameObject) as GameObject;
				
				star.transform.SetParent(_currentLevel.Dots[i].gameObject.transform, false);
				
				_instatiatedStarController[_levelsSequence[_currentLevelIndex]][i] = star.GetComponent<ConnectDotsStarController>();
			}
		}
		else
		{
			foreach(ConnectDotsStarController starController in _instatiatedStarController[_levelsSequence[_currentLevelIndex]])
			{
				starController.SetNormal();
			}
		}
		
		if(initFirstStars)
			StartCoroutine(InitFirstStars(0.35f));
	}
	
	/// <summary>
	/// After the delay, pulses dot 0 and marks dot 1 as next, but only if the saved index shows no
	/// level change happened meanwhile; this needs at least two dots.
	/// </summary>
	private IEnumerator InitFirstStars(float time)
	{
		int currentLevelIndex = _currentLevelIndex;
		float currentTime = 0f;
		
		while(currentTime < time)
		{
			currentTime += Time.deltaTime;
			yield return null;
		}
		
		if(currentLevelIndex == _currentLevelIndex)
		{	
			if(AudioManager.Instance != null)
				AudioManager.Instance.Play("Star01");
		
			_instatiatedStarController[_levelsSequence[_currentLevelIndex]][0].SetCompleteWithPulse();
			_instatiatedStarController[_levelsSequence[_currentLevelIndex]][1].SetNext();
		}
	}
	
	/// <summary>
	/// Clears per-level dot progress; the line is reset separately.
	/// </summary>
	private void InitLevel()
	{
		_dot = 0;
		_finishLine = false;
		_lastDot = false;
	}
}
