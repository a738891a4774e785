/*
 * Loops a Spine character through _sequence, queueing the next name each time an animation
 * completes.
 */
using UnityEngine;

public class SkinnableSpineAnimationSequencer : MonoBehaviour {
    public string[] _sequence;
    private int _currentSequenceIndice = 0;

    private SkeletonAnimation _skeletonAnimation;

    void Start() {
        _skeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();
        _skeletonAnimation.state.Complete += AnimationEnded;
    }

    void AnimationEnded(Spine.AnimationState state, int trackIndex, int loopCount) {
        _currentSequenceIndice++;
        // Nets one step and wraps around: with three names, index 2 becomes 3, and then 3 % 3 = 0.
        _currentSequenceIndice = _currentSequenceIndice++ % _sequence.Length;
        _skeletonAnimation.state.AddAnimation(0, _sequence[_currentSequenceIndice], false, 0f);
    }
}
