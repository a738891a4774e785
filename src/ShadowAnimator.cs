/*
 * Per-frame animation steps for a Shadow, called from Shadow.Update. Entering moves the shadow
 * from its hidden to its playable position while fading it in and growing it from 0.5 to 1.2.
 * Scaling back then shrinks it to 1 with a sound and reports Ready, while matching fades it out
 * and reports None. Each step does its setup when time is exactly zero, advances time by deltaTime
 * and samples _linearCurve at elapsed over duration.
 */
using UnityEngine;

public class ShadowAnimator : MonoBehaviour {
    public enum AnimatorState
    {
        EnteringInGame,
        ScalingBackToNormal,
        Matching,
        None,
    }

    public System.Action<Shadow.ShadowState> AnimationEnded;

    private AnimatorState _state = AnimatorState.None;
    private float _currentTime;
    private Vector3 _initialPosition = new Vector3(0f, 0f, 0f);
    public AnimationCurve _linearCurve;

    public float _enterInGameTime;
    public float _scaleBackToNormalTime;
    public float _matchTime;

    public AnimatorState State
    {
        get { return _state; }
    }

    public void ChangeState(AnimatorState state)
    {
        // Zeroing the time is what lets each step detect its first frame with the equality test.
        _currentTime = 0;
        _state = state;
    }

    public void UpdateAnimation(Shadow shadow)
    {
        switch (_state)
        {
            case AnimatorState.EnteringInGame:
                EnteringInGame(shadow);
                break;
            case AnimatorState.ScalingBackToNormal:
                ScalingBackToNormal(shadow);
                break;
            case AnimatorState.Matching:
                Matching(shadow);
                break;
        }
    }

    void EnteringInGame(Shadow shadow)
    {
        // The end is detected on the frame after time passes the duration. For example, a 0.5
        // duration at 0.2 per frame samples 0.4, 0.8 and 1.2 before switching, and the Lerp calls
        // clamp the 1.2.
        if (_currentTime >= _enterInGameTime)
        {
            ChangeState(AnimatorState.ScalingBackToNormal);
        }
        else
        {
            if (_currentTime == 0)
            {
                _initialPosition = shadow.HiddenPosition;
                shadow.UISprite.alpha = 0;
                shadow.SetScale(0.5f);
            }

            _currentTime += Time.deltaTime;
            float lerp = _linearCurve.Evaluate(_currentTime / _enterInGameTime);

            gameObject.transform.localPosition = Vector3.Lerp(_initialPosition, shadow.PlayablePosition, lerp);
            shadow.UISprite.alpha = Mathf.Lerp(0f, 1f, lerp);
            shadow.SetScale(Mathf.Lerp(0.5f, 1.2f, lerp));
        }
    }

    void ScalingBackToNormal(Shadow shadow)
    {
        if (_currentTime >= _scaleBackToNormalTime)
        {
            // The Shadow's handler then sets this animator back to None.
            AnimationEnded(Shadow.ShadowState.Ready);
        }
        else
        {
            if (_currentTime == 0)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.Play("ShadowPop");
                }
            }

            _currentTime += Time.deltaTime;
            float lerp = _linearCurve.Evaluate(_currentTime / _scaleBackToNormalTime);

            shadow.SetScale(Mathf.Lerp(1.2f, 1f, lerp));
        }
    }

    void Matching(Shadow shadow)
    {
        if (_currentTime >= _matchTime)
        {
            AnimationEnded(Shadow.ShadowState.None);
        }
        else
        {
            if (_currentTime == 0)
            {
                shadow.UISprite.alpha = 1f;
            }

            _currentTime += Time.deltaTime;
            float lerp = _linearCurve.Evaluate(_currentTime / _matchTime);

            shadow.UISprite.alpha = Mathf.Lerp(1f, 0f, lerp);
        }
    }
}
