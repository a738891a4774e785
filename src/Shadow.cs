/*
 * Holds a shadow's state and positions and drives its ShadowAnimator. StartAnimation marks the
 * shadow Animating, and Update then advances the animator each frame. When the animator reports an
 * end, the shadow takes the reported state; a None result resets it to its start position, full
 * scale and zero alpha.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {

    public enum ShadowState
    {
        Ready,
        Animating,
        None,
    }

    private ShadowAnimator _animator;
    private int _index;
    private Vector3 _originalPosition;
    private Vector3 _playablePosition;
    private Vector3 _hiddenPosition;
    private UISprite _uiSprite;
    private ShadowState _state = ShadowState.None;

    public ShadowState State
    {
        get { return _state; }
    }

    public int Index
    {
        get { return _index; }
        set { _index = value; }
    }

    public Vector3 OriginalPosition
    {
        get { return _originalPosition; }
    }

    public Vector3 PlayablePosition
    {
        get { return _playablePosition; }
        set 
        {
            _playablePosition = value;
            gameObject.transform.localPosition = value;
        }
    }

    public Vector3 HiddenPosition
    {
        get { return _hiddenPosition; }
        set
        {
            _hiddenPosition = value;
        }
    }

    public UISprite UISprite
    {
        get { return _uiSprite; }
    }

	// Use this for initialization
	void Awake () {
        _animator = GetComponent<ShadowAnimator>();
        _animator.AnimationEnded = AnimationEndedHandler;

        // The start position keeps the local x and z but sits one scaled base screen height below
        // zero on y; the hidden position is the origin at the same depth.
        _originalPosition = new Vector3(gameObject.transform.localPosition.x, -ScreenUtils.Instance.BaseHeight * ScreenUtils.MINIGAME_SCALE, gameObject.transform.localPosition.z);
        _hiddenPosition = new Vector3(0, 0, gameObject.transform.localPosition.z);
        _uiSprite = GetComponentInChildren<UISprite>();
        // Invisible until the enter animation fades it in.
        _uiSprite.alpha = 0f;
	}
	
	// Update is called once per frame
	void Update () {
        switch (_state)
        {
            case ShadowState.Animating:
                _animator.UpdateAnimation(this);
                break;
        }
	}

    public void AnimationEndedHandler(ShadowState state)
    {
        _state = state;
        if (state == ShadowState.None)
        {
            Reset();
        }
        // The animator is set idle after each finished animation.
        _animator.ChangeState(ShadowAnimator.AnimatorState.None);
    }

    public void Reset()
    {
        _state = ShadowState.None;
        _animator.ChangeState(ShadowAnimator.AnimatorState.None);
        gameObject.transform.localPosition = _originalPosition;
        SetScale(1f);
        _uiSprite.alpha = 0f;
    }

    public void SetScale(float scale)
    {
        gameObject.transform.localScale = new Vector3(scale, scale, 1f);
    }

    public void StartAnimation(ShadowAnimator.AnimatorState state)
    {
        _state = ShadowState.Animating;
        _animator.ChangeState(state);
    }

    public bool ExecutingEnterInGameAnimation()
    {
        // Both the enter move and the scale-back count, so callers polling this wait for the whole
        // entry.
        return _animator.State == ShadowAnimator.AnimatorState.EnteringInGame || _animator.State == ShadowAnimator.AnimatorState.ScalingBackToNormal;
    }
}
