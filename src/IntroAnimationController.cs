/*
 * Plays a staged intro over several layer groups and removes itself once every counted animation
 * has finished. Start first snaps every child Animation to its zero pose without counting it. A
 * coroutine then waits three frames, moves the layer pivot to PivotPoint on Y and, group by group
 * after each group's delay, plays each child's intro clip while counting it. Each played child's
 * LayerAnimationController reports back through RegisterAnimationFinished. Once the start loop is
 * done and the finished count equals the started count, the camera is reset, the intro is recorded
 * and this object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Syvelix.BravaVo;

[System.Serializable]
public class IntroAnimationClip {
    public GameObject _clip;
    public float _delay;

    public GameObject Clip {
        get { return _clip; }
    }

    public float Delay {
        get { return _delay; }
    }
}

public class IntroAnimationController : MonoBehaviour {
    private const float CameraFinalPositionInY = 0f;
    private const string StartedStateKey = "intro_started";

    public IntroAnimationClip[] _animatedLayers;
    public GameObject _layerPivot;

    public int PivotPoint = -2352;

    private int _animationsStarted = 0;
    private int _animationsFinished = 0;
    private bool _allAnimationsStarted;

    void Start() {
        ResetAllAnimations();
        StartCoroutine(PlayAllAnimations());
    }

    void Update() {

    }

    public void ResetAllAnimations() {
        foreach (IntroAnimationClip animation in _animatedLayers) {    
            Animation[] childrenAnimations = animation.Clip.GetComponentsInChildren<Animation>();
            foreach (Animation anim in childrenAnimations) {
                PlayClip(anim, "ZeroScale", "ZeroFade", false);
            }
        }
    }

    /// <summary>
    /// Prefers animOption1 and falls back to animOption2; a null Animation, or one with neither
    /// clip, is skipped and not counted. The GameObject must carry a LayerAnimationController,
    /// which is pointed at this controller so it can report the finish.
    /// </summary>
    void PlayClip(Animation clip, string animOption1, string animOption2, bool registerStart = true) {
        if (clip != null) {
            AnimationClip option1 = clip.GetClip(animOption1);
            AnimationClip option2 = clip.GetClip(animOption2);
            if (option1 != null || option2 != null) {
                if (registerStart)
                    _animationsStarted++;

                clip.gameObject.GetComponent<LayerAnimationController>().IntroController = this;
                clip.Play(option1 != null ? option1.name : option2.name);
            }
        }
    }

    public IEnumerator PlayAllAnimations() {
        yield return null;
        yield return null;
        yield return null;

        _layerPivot.transform.position = new Vector3(_layerPivot.transform.position.x,
                                                     PivotPoint,
                                                     _layerPivot.transform.position.z);

        foreach (IntroAnimationClip animation in _animatedLayers) {
            yield return new WaitForSeconds(animation.Delay);
            Animation[] childrenAnimations = animation.Clip.GetComponentsInChildren<Animation>();

            foreach (Animation anim in childrenAnimations) {
                PlayClip(anim, "BounceIntro", "FadeIntro");
            }
        }
        _allAnimationsStarted = true;
    }

    public void RegisterAnimationFinished() {
        _animationsFinished++;
        // Both conditions are needed: without the flag, the counts could match while later groups
        // are still waiting on their delays.
        if (_allAnimationsStarted && _animationsFinished == _animationsStarted) {
            AnimationFinished();
        }
    }

    private void AnimationFinished() {
        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x,
                                                     CameraFinalPositionInY,
                                                     Camera.main.transform.position.z);

        WorldManager.IntroExecuted();
        Syvelix.BravaVo.SceneStateUtils.SetSceneState(StartedStateKey, true);
        Destroy(gameObject);
    }
}
