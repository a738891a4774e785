using UnityEngine;

public class SkinnableInteractiveSpineController : MonoBehaviour {
	
	public string _animationNameWhenClicked = string.Empty;
	public float _recoverTime;
	public string _animationNameRecover = string.Empty;
	public string _animationIdle = string.Empty;
	
	private SkeletonAnimation _object;

	// Use this for initialization
	void Start () {
        _object = gameObject.GetComponent<SkeletonAnimation>();	
	}
	
	void OnClick() {
        if (_object.state.GetCurrent(0).Loop) {
            _object.state.ClearTracks();
            _object.state.SetAnimation(0, _animationNameWhenClicked, false);
            _object.state.AddAnimation(0, _animationNameRecover, false, _recoverTime);
            _object.state.AddAnimation(0, _animationIdle, true, 1f);
        }
	}

    void Update() {
    }
}
