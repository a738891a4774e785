/*
 * Plays a click reaction on a Spine character, then queues a recover animation with a delay of
 * _recoverTime and a looping idle with a delay of one second.
 */
using UnityEngine;

public class SkinnableInteractiveSpineController : MonoBehaviour {
	
	public string _animationNameWhenClicked = string.Empty;
	public float _recoverTime;
	public string _animationNameRecover = string.Empty;
	public string _animationIdle = string.Empty;
	
	private SkeletonAnimation _skeletonAnimation;

	// Use this for initialization
	void Start () {
        _skeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();	
	}
	
	void OnClick() {
        // Reacts only while track 0 is looping, so clicks during the reaction sequence are ignored
        // until idle resumes.
        if (_skeletonAnimation.state.GetCurrent(0).Loop) {
            _skeletonAnimation.state.ClearTracks();
            _skeletonAnimation.state.SetAnimation(0, _animationNameWhenClicked, false);
            _skeletonAnimation.state.AddAnimation(0, _animationNameRecover, false, _recoverTime);
            _skeletonAnimation.state.AddAnimation(0, _animationIdle, true, 1f);
        }
	}

    void Update() {
    }
}
