/*
 * Builds two full-area gradient objects at startup, one in day colors and one in night colors, and
 * parents them under this object. It then shows one and hides the other when the day cycle manager
 * signals day or night. It is registered as a listener only while enabled, so switches happen only
 * while the component is active. Each switch also recolors the solid background to the active
 * set's top color.
 */
using Syvelix.BravaVo;
using UnityEngine;

public class BackgroundController : MonoBehaviour, IDayCycleListener
{
    private const int GradientLayer = 9;
    private GameObject _nightGradient;
    private GameObject _dayGradient;

    public GameObject _solidBackground;

    /// <summary>
    /// Both gradients use the same begin and end points, so they cover the same area and switching
    /// simply swaps which one is visible.
    /// </summary>
    private Vector2 _gradientBegin = new Vector2(-3, -1.2f);
    private Vector2 _gradientEnd = new Vector2(3, 0.58f);

    private Color _dayBottomColor = new Color(0.992f, 0.984f, 0.737f);
    private Color _dayMiddleColor = new Color(0.753f, 0.969f, 0.925f);
    private Color _dayTopColor = new Color(0.376f, 0.859f, 0.906f);
    private Color _nightBottomColor = new Color(1, 0.984f, 0.718f);
    private Color _nightMiddleColor = new Color(0.156f, 0.278f, 0.584f);
    private Color _nightTopColor = new Color(0.039f, 0.058f, 0.321f);

    private void Awake()
    {
        _nightGradient = GraphicUtils.CreateGradientObject(GraphicUtils.CreateGradientMesh(
            _nightTopColor, _nightMiddleColor, _nightBottomColor, _gradientBegin, _gradientEnd), GradientLayer);
        _nightGradient.transform.parent = transform;
        // Assigning the parent keeps the world position, so z is forced to 0 afterwards in local
        // space to place the gradient on the parent's plane.
        _nightGradient.transform.localPosition = new Vector3(_nightGradient.transform.localPosition.x,
                                                             _nightGradient.transform.localPosition.y, 0);
        _dayGradient = GraphicUtils.CreateGradientObject(GraphicUtils.CreateGradientMesh(_dayTopColor,
                                                                                         _dayMiddleColor,
                                                                                         _dayBottomColor, _gradientBegin,
                                                                                         _gradientEnd), GradientLayer);
        // The day gradient gets the same parenting and z reset, so both gradients end up at the
        // same local depth.
        _dayGradient.transform.parent = transform;
        _dayGradient.transform.localPosition = new Vector3(_dayGradient.transform.localPosition.x,
                                                           _dayGradient.transform.localPosition.y, 0);

        _nightGradient.tag = "NotDisable";
        _dayGradient.tag = "NotDisable";
    }

    private void OnEnable()
    {
        DayCycleManager.RegisterWorldTimeListener(this);
    }

    private void OnDisable()
    {
        DayCycleManager.UnregisterWorldTimeListener(this);
    }

    public void HandleNight()
    {
        // Exactly one gradient is active after either handler, so the two never draw on top of
        // each other.
        _nightGradient.active = true;
        _dayGradient.active = false;
        // The solid fill takes the top gradient color, so the plain area matches the gradient's
        // upper band.
        _solidBackground.renderer.material.color = _nightTopColor;
    }

    public void HandleDay()
    {
        _nightGradient.active = false;
        _dayGradient.active = true;
        _solidBackground.renderer.material.color = _dayTopColor;
    }
}
