/*
 * Moves one clickable sprite around the camera view. After Spawn fades it in, Update runs a small
 * state machine. Walking wanders by random 45-degree turns and bounces off the view edges. A click
 * switches to running, which zigzags along an axis until an edge is crossed, then fades the sprite
 * out and raises OnEscape. Both modes share the direction index, the decision timer and the last
 * in-bounds position, and FlipUpdate mirrors the sprite in both; the view bounds are read from the
 * main camera once in Awake.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class AntController : MonoBehaviour
{
	private enum State
	{
		Walking,
		Running,
		None
	}
	
	public UIPanel _panel;
	public UISprite _sprite;

	private int _currentDirection = 0;
	private float _flipPeriod = 0.2f;
	private float _lastFlipElapsedTime = 0.0f;
	private float _decisionPeriod = 0.5f;
	private float _lastDecisionElapsedTime = 0.0f;

	private Vector3 _lastPosition;

	private Vector3 _originalDirection = new Vector3(1f, 0f, 0f);

	/// <summary>
	/// Eight steps of length about 1, counter-clockwise from +x in 45-degree steps. Direction
	/// indices stay in 0..7 through + 8 and % 8, and adding 4 gives the opposite direction.
	/// </summary>
	private Vector3[] _directions = new Vector3[]{
		new Vector3(1f, 0f, 0f),
		new Vector3(0.707f, 0.707f, 0f),
		new Vector3(0f, 1f, 0f),
		new Vector3(-0.707f, 0.707f, 0f),
		new Vector3(-1f, 0f, 0f),
		new Vector3(-0.707f, -0.707f, 0f),
		new Vector3(0f, -1f, 0f),
		new Vector3(0.707f, -0.707f, 0f)
	};
    
	/// <summary>
	/// Offsets added to the heading while running, one per decision tick, so a run with heading 2
	/// goes 1, 2, 3, 2 and repeats.
	/// </summary>
	private int[] _runDirectionsIndices = new int[]{
		-1,0,1,0
	};
	
	private float _cameraLimitTop;
	private float _cameraLimitBottom;
	private float _cameraLimitRight;
	private float _cameraLimitLeft;

	private float _width;
	private float _height;


	public float Width { get { return _width; } }
	public float Height { get { return _height; } }

	public System.Action<AntController> OnEscape;

	private string[] _clickAudioKeys = new string[] {
		"AntPressed01",
		"AntPressed02"
	};

	private State _state = State.None;
	
	private void Awake()
	{
		// World-space size, since lossyScale includes parent scaling; both movement speeds are
		// multiples of this width.
		_width = _sprite.width * _sprite.transform.lossyScale.x;
		_height = _sprite.height * _sprite.transform.lossyScale.y;

		// The view is taken as 1 unit above and below the camera and aspect units to either side,
		// fixed here, so later camera moves are not followed.
		_cameraLimitTop = Camera.main.transform.position.y + 1;
		_cameraLimitBottom = Camera.main.transform.position.y - 1;
		_cameraLimitRight = Camera.main.transform.position.x + Camera.main.aspect;
		_cameraLimitLeft = Camera.main.transform.position.x - Camera.main.aspect;
	}
	
	private void Update()
	{
		switch(_state)
		{
		case State.Walking:
			FlipUpdate();
			WalkUpdate();
			break;
		case State.Running:
			FlipUpdate();
			RunUpdate();
			break;
		}
	}

	private int _currentRunDirectionIndex = 0;
	
	/// <summary>
	/// Beyond the turn to an axis, the rounding works like this: 3 becomes 4, 7 becomes 8 % 8 = 0,
	/// and even indices stay unchanged.
	/// </summary>
	private void Run()
	{
		
		//If the ant is trying to escape in a odd direction, this code has to modify current direction to smart escape.
		_currentDirection = (_currentDirection + _currentDirection%2) % 8;
		_state = State.Running;
	}
	
	public IEnumerator Spawn(Vector2 spawnPosition)
	{
		Vector3 position = transform.position;
		position.x = spawnPosition.x;
		position.y = spawnPosition.y;
		transform.position = position;
		
		// Integer Range excludes the upper bound, so any of the eight headings can be picked.
		_currentDirection = UnityEngine.Random.Range(0, 8);
		
		// None during the 0.5 s fade-in keeps Update from moving the ant and OnClick from starting
		// a run.
		_state = State.None;
		yield return StartCoroutine(_panel.AlphaFade(0f, 1f, 0.5f));
		
		_state = State.Walking;
	}
	
	private void RunUpdate()
	{
		float runningSpeed = 8.0f;
		// Adding 8 keeps the sum non-negative before % 8, e.g. heading 0 with offset -1 gives 7.
		int dirIdx = (_currentDirection + _runDirectionsIndices[_currentRunDirectionIndex] + 8) % 8;
		
		// Eight sprite widths per second, scaled by frame time.
		Vector3 movement = _width * _directions[dirIdx] * runningSpeed * Time.deltaTime;

		transform.localRotation = Quaternion.FromToRotation(_originalDirection, _directions[dirIdx]);
		transform.Translate(movement, Space.World);

		
		_lastDecisionElapsedTime += Time.deltaTime;
		
		// Zigzag steps every 1/16 s (0.5 / 8), much faster than walking turns.
		if(_lastDecisionElapsedTime > _decisionPeriod / 8.0f)
		{
			_lastDecisionElapsedTime = 0.0f;
			_currentRunDirectionIndex = (_currentRunDirectionIndex + 1) % _runDirectionsIndices.Length;
		}
		
		// Running does not bounce: the first frame past an edge starts the escape, and its state
		// change stops further run updates.
		CheckBoundaries(Escape);
		
		if(AudioManager.Instance != null)
		{
			AudioManager.Instance.PlayIfDifferent("AntRunning");
		}
		
		_lastPosition = transform.position;
	}
	
	public void WalkUpdate()
	{
		float walkingSpeed = 1.0f;
		
		// One sprite width per second.
		Vector3 movement = _width * _directions[_currentDirection] * walkingSpeed * Time.deltaTime;
		
		transform.localRotation = Quaternion.FromToRotation(_originalDirection, _directions[_currentDirection]);
		transform.Translate(movement, Space.World);
		
		_lastDecisionElapsedTime += Time.deltaTime;
		
		// Every 0.5 s, turns by -1, 0 or +1 step at random.
		if(_lastDecisionElapsedTime > _decisionPeriod)
		{
			_lastDecisionElapsedTime = 0.0f;
			int relativeDirection = UnityEngine.Random.Range(-1, 2);
			_currentDirection = (_currentDirection + relativeDirection + 8) % 8;
		}
		
		CheckBoundaries(Reflect);
		
		_lastPosition = transform.position;
	}
	
	private void FlipUpdate()
	{
		_lastFlipElapsedTime += Time.deltaTime;
		// Every 0.2 s, negates the y scale, mirroring the sprite across its heading.
		if(_lastFlipElapsedTime > _flipPeriod)
		{
			_lastFlipElapsedTime = 0.0f;
			Vector3 antScale = transform.localScale;
			antScale.y = -antScale.y;
			transform.localScale = antScale;
		}
	}

	private void CheckBoundaries(System.Action onOutOfBounds)
	{
		// Checks an axis-aligned box of the unrotated size around the centre, so a rotated ant is
		// tested with the same extents.
		float top = transform.position.y + _height / 2;
		float bottom = transform.position.y - _height / 2;
		float left = transform.position.x - _width / 2;
		float right = transform.position.x + _width / 2;
		
		if (left < _cameraLimitLeft || right > _cameraLimitRight 
		    || top > _cameraLimitTop || bottom < _cameraLimitBottom)
		{
			onOutOfBounds.Fire();
		}
	}
	
	private void Escape()
	{
		_state = State.None;

		StartCoroutine(Escaping());
	}
	
	private IEnumerator Escaping()
	{
		yield return StartCoroutine(FadeOut());
	
		if (OnEscape != null)
			OnEscape(this);
	}
	
	public IEnumerator FadeOut()
	{	
		yield return StartCoroutine(_panel.AlphaFade(1f, 0f, 0.5f));
	}
	
	/// <summary>
	/// Reverses the heading (1 becomes 5) and restores the last in-bounds position, so the next
	/// frame starts inside the view; the timer reset delays the next random turn by a full period.
	/// </summary>
	private void Reflect()
	{
		_lastDecisionElapsedTime = 0.0f;
		_currentDirection = (_currentDirection + 4) % 8;
		transform.position = _lastPosition;
	}
	
	private string GetClickAudioKey()
	{
		int randomIndex = UnityEngine.Random.Range(0, _clickAudioKeys.Length);
		return _clickAudioKeys[randomIndex];
	}
	
	/// <summary>
	/// The click sound plays in any state, but a run starts only while walking or running.
	/// </summary>
	private void OnClick()
	{
		if(AudioManager.Instance != null)
		{
			AudioManager.Instance.Play(GetClickAudioKey());
		}
		
		if (_state != State.None)
			Run();
	}
	
	public void Stop ()
	{
		_state = State.None;
	}
}
