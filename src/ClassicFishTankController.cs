/*
 * Handles clicks on a Spine fish: a click while the track-0 animation loops plays a one-shot
 * animation, then queues the looping idle again.
 */
using UnityEngine;

public class ClassicFishTankController : MonoBehaviour
{
	public SkeletonAnimation _fishAnimation;
	public string[] _normalAnimations;
	public string _specialAnimation;
	public int _numberOfNormalAnimations;

	private int _normalAnimationIndice;

	public string _idleAnimationName = string.Empty;

	void OnClick ()
	{
		// After _numberOfNormalAnimations random clips, for example three, the fourth click plays
		// the special clip and restarts the count.
		if (_fishAnimation.state.GetCurrent(0).Loop && _normalAnimationIndice >= _numberOfNormalAnimations)
		{
			_normalAnimationIndice = 0;

			_fishAnimation.state.SetAnimation(0, _specialAnimation, false);
			_fishAnimation.state.AddAnimation(0, _idleAnimationName, true, 0);

		}
		else if (_fishAnimation.state.GetCurrent(0).Loop)
		{
			int randomAnimationIndice = Random.Range(0, _normalAnimations.Length);
			_fishAnimation.state.SetAnimation(0, _normalAnimations[randomAnimationIndice], false);
			_fishAnimation.state.AddAnimation(0, _idleAnimationName, true, 0);

			_normalAnimationIndice++;
		}
	}

	void Start () {}

	void Update () {}
}
