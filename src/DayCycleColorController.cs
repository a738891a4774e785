/*
 * Tints an object's sprite renderer and Spine skeleton to a day color, a night color or a blend of
 * the two. Awake caches the components and softens the night color once. Callers then pick a fixed
 * color with SetAsDay or SetAsNight, or pass a progress t to the transition methods, which
 * Color.Lerp clamps to 0..1.
 */
using UnityEngine;

public class DayCycleColorController : MonoBehaviour {

    private SpriteRenderer _spriteRenderer;
    private SkeletonRenderer _skeletonRenderer;
    private SkeletonAnimation _skeleton;
	
	public Color _dayColor = Color.white;
	public Color _nightColor = Color.white;
	public float _blendFactor = 1f;

	void Awake () {
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_skeleton = GetComponent<SkeletonAnimation>();
        _skeletonRenderer = GetComponent<SkeletonRenderer>();
		// Pulls each night channel toward white by _blendFactor, leaving alpha as it is. A factor
		// of 1 keeps the color and 0 turns it white; r 0.4 with factor 0.5 gives 1 - 0.6 * 0.5 =
		// 0.7.
		_nightColor.r = 1f - (1f-_nightColor.r) * _blendFactor;
		_nightColor.g = 1f - (1f-_nightColor.g) * _blendFactor;
		_nightColor.b = 1f - (1f-_nightColor.b) * _blendFactor;
	}

	public void SetAsDay() {
        SetSpriteRendererColor(_dayColor);
        SetSkeletonRendererColor(_dayColor);	
	}
	
	public void SetAsNight() {
        SetSpriteRendererColor(_nightColor);
        SetSkeletonRendererColor(_nightColor);
	}
	
	public void TransitionDayNight(float t) {
        Color color = Color.Lerp(_dayColor, _nightColor, t);
        SetSpriteRendererColor(color);
        SetSkeletonRendererColor(color);
	}
	
	public void TransitionNightDay(float t) {
        Color color = Color.Lerp(_nightColor, _dayColor, t);
        SetSpriteRendererColor(color);
        SetSkeletonRendererColor(color);
	}

    private void SetSpriteRendererColor(Color color) {
        if(_spriteRenderer != null)
            _spriteRenderer.color = color;
    }
    private void SetSkeletonRendererColor(Color color) {
        if(_skeletonRenderer != null) {
            _skeleton.skeleton.R = 1f;
            _skeleton.skeleton.G = 1f;
            _skeleton.skeleton.B = 1f;
            _skeleton.skeleton.A = color.a;
        }
    }
}
