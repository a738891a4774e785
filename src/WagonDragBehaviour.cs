/*
 * Lets the user drag a horizontal strip with one finger, so that a flick keeps moving after
 * release and slows to a stop. Update does nothing until EnableDrag has computed the scroll
 * limits, and nothing while WagonManager.BlockDrag is set. Otherwise, each frame it applies touch
 * input or leftover velocity, then clamps _offset between the limits. Screen x positions go
 * through _camera into world space and are divided by the root's scale. DisableDrag stops all
 * handling until EnableDrag runs again.
 */
using UnityEngine;

public class WagonDragBehaviour : MonoBehaviour
{
    public enum DragState
    {
        None,
        Dragging
    }

    public Transform _offset;
    public Transform _root;
    public Transform _lastTile;
    public Camera _camera;
    /// <summary>
    /// Seconds over which a flick fades to zero. ApplyVelocity also divides by it.
    /// </summary>
    public float _velocityDecay = 1.0f;
    private float _rightLimit;
    private float _leftLimit;
    private bool _ready;
    private bool _touchStarted;
    private DragState _currentState = DragState.None;
    private Vector3 _initialPoint;
    private Vector3 _currentPoint;
    private Vector3 _currentPosition;
    private Vector3 _scale;
    private float _elapsedTime;
    private float _decayElapsedTime;
    private Vector3 _velocity;

    private void Awake()
    {
        // These are reciprocals of the root's scale, used to turn world-space drag distances into
        // local offsets.
        _scale.x = 1.0f/_root.transform.localScale.x;
        _scale.y = 1.0f/_root.transform.localScale.y;
        _scale.z = 1.0f/_root.transform.localScale.z;
        _elapsedTime = 0.0f;
        // Starting the decay timer at its full length keeps ApplyVelocity idle until a release
        // resets it.
        _decayElapsedTime = _velocityDecay;
    }

    public void DisableDrag()
    {
        _initialPoint = Vector3.zero;
        _currentPoint = Vector3.zero;
        _currentPosition = Vector3.zero;
        _initialPoint = Vector3.zero;
        _currentState = DragState.None;
        _ready = false;
    }

    public void EnableDrag()
    {
        // Each enable puts the strip back at x 0, which is the left limit.
        _offset.transform.position = new Vector3(0, _offset.transform.position.y, _offset.transform.position.z);
        _decayElapsedTime = 0.0f;
        _leftLimit = 0.0f;
        // The right limit is negative: the strip can move left by the last tile's far edge minus
        // the scaled 2*aspect width. For example, a tile at x 10 with width 1, aspect 1.5 and
        // scale 1 gives -(10 + 1 - 3) = -8.
        _rightLimit = -(_lastTile.transform.localPosition.x + _lastTile.transform.localScale.x
                        - ((2.0f*_camera.aspect)*_scale.x));
        _ready = true;
        // A touch already in progress when drag is enabled is ignored until a new touch begins.
        _touchStarted = false;
    }

    private void Update()
    {
        if (_ready && !WagonManager.BlockDrag)
        {
            UpdateTouch();
            CheckBounds();
        }
    }

    /// <summary>
    /// Mouse counterpart of UpdateTouch as a two-state machine on the Fire1 button. It uses the
    /// same drag and fling math.
    /// </summary>
    private void UpdateEditor()
    {
        switch (_currentState)
        {
            case DragState.None:
                if (Input.GetButtonDown("Fire1"))
                {
                    _elapsedTime = 0.0f;
                    _velocity = Vector3.zero;
                    var mousePosition = Vector3.zero;
                    mousePosition.x = Input.mousePosition.x;
                    // Only x is taken from the screen position, so vertical pointer motion has no
                    // effect.
                    _initialPoint = _camera.ScreenToWorldPoint(mousePosition);
                    _currentPosition = _offset.localPosition;
                    _currentState = DragState.Dragging;
                }
                else
                {
                    ApplyVelocity();
                }

                break;
            case DragState.Dragging:
                if (Input.GetButtonUp("Fire1"))
                {
                    _currentState = DragState.None;
                    // If the button is released in the frame it was pressed, _elapsedTime is 0 and
                    // a zero drag gives NaN. The check then keeps the velocity zeroed on press.
                    var newVelocity = ((_currentPoint - _initialPoint)*_scale.x)/_elapsedTime;
                    if (!float.IsNaN(newVelocity.x) && !float.IsNaN(newVelocity.y) && !float.IsNaN(newVelocity.z))
                    {
                        _velocity = newVelocity;
                    }
                    _decayElapsedTime = 0.0f;
                }
                else
                {
                    _elapsedTime += Time.deltaTime;
                    var mousePosition = Vector3.zero;
                    mousePosition.x = Input.mousePosition.x;
                    _currentPoint = _camera.ScreenToWorldPoint(mousePosition);
                    var dragOffset = Vector3.zero;
                    dragOffset.x = (_currentPoint.x - _initialPoint.x)*_scale.x;
                    // The position is the press-time position plus the total travel, not a
                    // per-frame step, so rounding does not accumulate.
                    _offset.localPosition = _currentPosition + dragOffset;
                }
                break;
        }
    }

    private void UpdateTouch()
    {
        if (Input.touchCount > 0)
        {
            var currentTouch = Input.GetTouch(0);
            if (currentTouch.phase == TouchPhase.Began)
            {
                _touchStarted = true;
                _elapsedTime = 0.0f;
                _velocity = Vector3.zero;
                var mousePosition = Vector3.zero;
                mousePosition.x = currentTouch.position.x;
                _initialPoint = _camera.ScreenToWorldPoint(mousePosition);
                // Dragging is measured from where the strip stood at touch start.
                _currentPosition = _offset.localPosition;
            }
            if (_touchStarted)
            {
                if (currentTouch.phase == TouchPhase.Moved)
                {
                    _elapsedTime += Time.deltaTime;
                    var mousePosition = Vector3.zero;
                    mousePosition.x = currentTouch.position.x;
                    _currentPoint = _camera.ScreenToWorldPoint(mousePosition);
                    var dragOffset = Vector3.zero;
                    dragOffset.x = (_currentPoint.x - _initialPoint.x)*_scale.x;
                    _offset.localPosition = _currentPosition + dragOffset;
                }
                else if (currentTouch.phase == TouchPhase.Ended)
                {
                    // Velocity is set only if the drag lasted longer than one frame, so a quick
                    // tap does not fling. For example, 2 world units over 0.25 s at scale 1 gives
                    // 8 units per second.
                    if (_elapsedTime > Time.deltaTime)
                    {
                        _velocity.z = 0.0f;
                        _velocity.y = 0.0f;
                        _velocity.x = ((_currentPoint.x - _initialPoint.x)*_scale.x)/_elapsedTime;
                        _decayElapsedTime = 0.0f;
                    }
                }
            }
        }
        else
        {
            _touchStarted = false;
            // Leftover velocity runs only while no finger is down.
            ApplyVelocity();
        }
    }

    private void ApplyVelocity()
    {
        // The step uses the velocity before the Lerp. The Lerp factor grows as elapsed/decay, so
        // the slowdown compounds. With a 1 s decay at 60 fps the first frame keeps about 98%, and
        // velocity reaches exactly zero at 1 s.
        if (_decayElapsedTime < _velocityDecay)
        {
            var step = Vector3.zero;
            _decayElapsedTime += Time.deltaTime;
            step = _velocity*Time.deltaTime;
            _velocity.x = Mathf.Lerp(_velocity.x, 0, _decayElapsedTime/_velocityDecay);
            _offset.localPosition += step;
        }
    }

    private void CheckBounds()
    {
        var localPosition = _offset.localPosition;
        // Left limit 0 is the maximum and the negative right limit is the minimum. Only one clamp
        // is applied per frame.
        if (localPosition.x > _leftLimit)
        {
            localPosition.x = _leftLimit;
            _offset.localPosition = localPosition;
        }
        else
        {
            if (localPosition.x < _rightLimit)
            {
                localPosition.x = _rightLimit;
                _offset.localPosition = localPosition;
            }
        }
    }
}
