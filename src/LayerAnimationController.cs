/*
 * Forwards a layer animation's finish to the IntroAnimationController that PlayClip assigned,
 * which counts it toward ending the intro.
 */
using UnityEngine;

public class LayerAnimationController : MonoBehaviour {

    public IntroAnimationController _introController;

    public IntroAnimationController IntroController {
        get { return _introController; }
        set { _introController = value; }
    }

	void Start () {
        
	}

    
    private void AnimationFinished() {
        _introController.RegisterAnimationFinished();
    }
}
