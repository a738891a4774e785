/*
 * Places an object on a circular arc around the scene object named "WorldLayersPivot" and turns it
 * so its up axis points away from the center. Init sets the radius, starting angle and arc width.
 * Every later move goes through IncrementPositionAtCircleInDegrees, which advances the angle,
 * wraps it inside the arc and recomputes position and rotation. Rotate, PerformInertia and
 * PerformRegularSpeed are the drivers: a scaled drag offset, a decaying spin speed and a constant
 * per-second drift. Before Init runs, Rotate only adds to the starting angle. The component stays
 * registered with WorldManager from Awake until destruction.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class CircleController : MonoBehaviour
{
    public const float DefaultCircleRadius = 2.5f;
    private const float SpeedThreshold = 0.01f;
    private const float SlowDown = 0.05f;
    private Transform _circleOrigin;
    private float _offsetInDegrees;
    private float _offsetInRadias;
    private float _arcDegrees = 180.0f;
    public int _arcAngle = 90;
    public float _yOffSet;
    public float _angularSpeed = 1.0f;
    private float _radius;
    private float _currentAngle;
    private float _accumulatedAngle;
    private float _speed;
    private float _dragDistance;
    protected bool _initialized;
    public bool _autoInitialize = true;
    public bool _randomizeAngle;
    public float ZRotation;
    public float _radiusOffset;
    public float _angleOffset;
    public float _regularSpeed;
    public bool _canMoveOnStartup;
    private bool _wrapAroundArc = true;

    public float AngleInDegrees
    {
        get { return _currentAngle; }
    }

    public float Radius
    {
        get { return _radius; }
        set { _radius = value; }
    }

    public float AngleInRadians
    {
        get { return Mathf.PI*_currentAngle/180.0f; }
    }

    public float AccumulatedAngle
    {
        get { return _accumulatedAngle; }
    }

    public float Speed
    {
        get { return _speed; }
        set { _speed = value; }
    }

    public float DragDistance
    {
        get { return _dragDistance; }
        set { _dragDistance = value; }
    }

    private void Awake()
    {
        WorldManager.RegisterWorldCircleListener(this);
    }

    private void OnDestroy()
    {
        WorldManager.UnregisterWorldCircleListener(this);
    }

    private void Start()
    {
        if (_autoInitialize)
        {
            var angleOffset = 0;
            if (_randomizeAngle)
            {
                // The int overload of Random.Range excludes its maximum, so the jitter is -15 to
                // 14 degrees.
                angleOffset = Random.Range(-15, 15);
            }
            // _radiusOffset is passed as the radius, and the angle combines the configured offset
            // with the optional jitter.
            Init(_radiusOffset, new Vector2(0, 0), _angleOffset + angleOffset, _arcAngle);
        }
    }

    public void Init(float radius, Vector2 origin, float angle, int arcAngle, bool wrapAround = true)
    {
        _circleOrigin = GameObject.Find("WorldLayersPivot").transform;
        _wrapAroundArc = wrapAround;
        _radius = radius;
        _currentAngle = angle;
        _accumulatedAngle = _currentAngle;
        _arcAngle = arcAngle;
        // This is where the arc starts, measured from the +x axis. For a 90 degree arc it is 90 -
        // 45 = 45 degrees, so the arc spans 45..135 and is centered on the top of the circle.
        // _arcAngle/2 is integer division, so a 45 degree arc uses 22.
        _offsetInRadias = Mathf.PI/2 - Mathf.Deg2Rad*(_arcAngle/2);
        _offsetInDegrees = Mathf.Rad2Deg*_offsetInRadias;
        _arcDegrees = _arcAngle;

        // Only the first Init places the object. Later calls update the parameters, but the object
        // does not move until the next increment.
        if (!_initialized)
        {
            _initialized = true;
            IncrementPositionAtCircleInDegrees(0);
        }
    }

    public void IncrementPositionAtCircleInDegrees(float amount)
    {
        if (_initialized)
        {
            _currentAngle += amount;
            _accumulatedAngle += amount;

            if (_wrapAroundArc)
            {
                // Only one wrap happens per call. With a 90 degree arc (offset 45), 140 becomes 50
                // and 40 becomes 130. A single step larger than the arc can leave the angle
                // outside the range.
                if (_currentAngle >= _arcAngle + _offsetInDegrees)
                {
                    _currentAngle -= _arcAngle;
                }
                else if (_currentAngle <= _offsetInDegrees)
                {
                    _currentAngle += _arcDegrees;
                }
            }

            // The offset is subtracted here in degrees and added back in radians below, so the
            // point lands at _currentAngle degrees from the +x axis.
            var currentAngleInRadias = (Mathf.Deg2Rad*(_currentAngle - _offsetInDegrees));
            var x = _radius*Mathf.Cos(_offsetInRadias + currentAngleInRadias) + _circleOrigin.localPosition.x;
            // Adding _yOffSet and subtracting DefaultCircleRadius shift the whole circle
            // vertically relative to the pivot.
            var y = _radius*Mathf.Sin(_offsetInRadias + currentAngleInRadias) + _circleOrigin.localPosition.y + _yOffSet -
                    DefaultCircleRadius;
            var z = transform.position.z;

            transform.position = new Vector3(x, y, z);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            // Rotation is reset before rotating, so the result is absolute and not accumulated. At
            // 90 degrees, the top of the arc, the only tilt is ZRotation.
            transform.localRotation = Quaternion.identity;
            transform.Rotate(0, 0, _currentAngle - 90 + ZRotation);
        }
    }

    public void Rotate(float offset)
    {
        if (_initialized)
        {
            // Drag offsets are scaled by _angularSpeed once initialized.
            IncrementPositionAtCircleInDegrees(offset*_angularSpeed);
        }
        else
        {
            // Before initialization the offset is stored instead, and Start passes it on to Init.
            _angleOffset += offset;
        }
    }

    public float GetInitialPositionInDegrees()
    {
        return _angleOffset;
    }

    public void PerformInertia()
    {
        if (Mathf.Abs(_speed) > SpeedThreshold)
        {
            // Speed drops 5% per call, so 1.0 becomes 0.95, then 0.9025. It stops moving once the
            // magnitude reaches 0.01, about 90 calls from 1.0.
            _speed *= 1.0f - SlowDown;
            IncrementPositionAtCircleInDegrees(_speed);
        }
    }

    public void PerformRegularSpeed()
    {
        if (_regularSpeed > 0)
        {
            // The negative sign makes the drift lower the angle by _regularSpeed degrees per
            // second, independent of frame rate.
            IncrementPositionAtCircleInDegrees(-_regularSpeed*Time.deltaTime);
        }
    }
}
