/*
 * Animates a Spine character that plays random idle actions while the world is running and
 * whistles when clicked. A click, when allowed, blocks random actions until Spine reports an
 * animation complete. The Update timer fires an action only while that flag is clear.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class LupiSkinnableController : MonoBehaviour {

	private const string WhistleAnimationName = "whistling";
	private const string BlinkAnimationName = "blink";
	private const string WaveAnimationName = "wave";
	private const string IdleAnimationName = "idle";
	
	private const int MinActionTime = 5;
	private const int MaxActionTime = 7;

	private float _currentTime;
	public string[] _randomAnimations;
	private float _timeToPlayAnimation;
	
	private SkeletonAnimation _skeletonAnimation;

    private bool _mayDoRandomAction = true;

	void Awake() {
		
		_skeletonAnimation = GetComponent<SkeletonAnimation>();
		// Both bounds are ints, so the int overload of Random.Range is used, which excludes its
		// maximum: the wait is 5 or 6 seconds.
		_timeToPlayAnimation = Random.Range(MinActionTime, MaxActionTime);
        _skeletonAnimation.state.Complete += AnimationEnded;
		
	}

    void AnimationEnded(Spine.AnimationState state, int trackIndex, int loopCount) { 
        _mayDoRandomAction = true;
    }
	
	
	void Update () {
		if (WorldManager.WorldStarted()) {
            _currentTime += Time.deltaTime;
            if (_currentTime > _timeToPlayAnimation && _mayDoRandomAction) {
                PlayRandomAction();
                _currentTime = 0f;
                _timeToPlayAnimation = Random.Range(MinActionTime, MaxActionTime);
            }
        }
	}
	
	private void Animate() {
		_skeletonAnimation.state.SetAnimation(0, WhistleAnimationName, false);
		_skeletonAnimation.state.AddAnimation(0, IdleAnimationName, true, 0f);
        if (AudioManager.Instance != null) {
            AudioManager.Instance.Play("LupiWhistle");
        }
	}
	
	private void OnClick() {
        if(Syvelix.BravaVo.PortabilityConstraints.CanIExecuteWhistle())
        {
			_mayDoRandomAction = false;
			Animate();
		}
	}

    private void PlayRandomAction() {
        // Draws from 0 to Length inclusive. With three animations, 0 to 2 play that animation and
        // then loop idle, while 3 plays the sound instead, a one-in-four chance. An empty array
        // always picks the sound.
        int rand = Random.Range(0, _randomAnimations.Length + 1);
        if (rand < _randomAnimations.Length) {
            _skeletonAnimation.state.SetAnimation(0, _randomAnimations[rand], false);
            _skeletonAnimation.state.AddAnimation(0, IdleAnimationName, true, 0f);
        }
        else {
            rand -= _randomAnimations.Length;
            switch (rand) { 
                case 0:
			        if (AudioManager.Instance != null)	{
				        AudioManager.Instance.Play("LupiAham");
			        }
                    break;
            }
        }
    }
}
