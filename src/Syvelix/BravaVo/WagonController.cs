/*
 * Turns a tapped wagon to the top of the rotating world, then lights its glow and plays the entry
 * sound. When the chosen content's bundle is ready, it also zooms the camera in and loads that
 * scene. A click counts only if the world turned at most 2 degrees since the press; Select stores
 * the offset to 90 degrees, Update eases the world toward it, and the entry runs once the offset
 * reaches zero. The static last-clicked id, shared by all wagons, lets a newly started wagon with
 * that id snap to the top and zoom out.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class WagonController : MonoBehaviour, ISceneLifeCycleListener
    {
        public const SceneData.SceneCategory VideoWagonAction = SceneData.SceneCategory.VideoWagon;

        public const SceneData.SceneCategory PlaygroundAction = SceneData.SceneCategory.Playground;
        
        private const string ClickedObjectNameKey = "WagonClickedKey";

        private const string EnterVideoWagonSong = "EnterWagon";

        private const float VideoDefaultAngle = 0f;

        private const float VideoRotationMaxAngle = 1.5f;

        private const float VideoRotationSpeed = .5f;

        private const float ShakeSpeed = 6f;

        private const float ShakeAngle = -.03f;

        private const float MinMoviment2IgnoreTouchInDegrees = 2f;

        private bool _clicked;

        private float _initialTouchAngle = 0f;

        /// <summary>
        /// Starts true, so a click with no press seen yet is ignored; a press clears it and turning
        /// past 2 degrees sets it again.
        /// </summary>
        private bool _rotateWhileTouching = true;

        private CircleController _circleController;

        private float _rotateFixedAngle = 0f;
        
        private float _rotateAngle = 0f;

        /// <summary>
        /// Static, so one id is shared by every wagon and outlives scene loads.
        /// </summary>
        private static string _lastClickedWagon;
        
        /// <summary>
        /// Update calls it to choose the category to load once a selection finishes turning; the
        /// locomotive has none and is not entered.
        /// </summary>
        private System.Func<SceneData.SceneCategory> _onClickAction;

        public System.Func<SceneData.SceneCategory> OnClickAction { 
            set { _onClickAction = value; } 
        }

        protected string _wagonId;
        public string WagonId {
            get { return _wagonId; }
            set { _wagonId = value; }
        }

        protected int _wagonPosition;
        public int WagonPosition {
            get { return _wagonPosition; }
            set { _wagonPosition = value; }
        }

        public GameObject _glowObject;

        public GameObject _shakeObject;

        protected void Start()
        {
            _circleController = GetComponent<CircleController>();

            // A wagon at 120 degrees makes the world turn by -30 at once, and the next Update of
            // this wagon starts the zoom-out.
            if (_lastClickedWagon != null && _wagonId != null && _wagonId.Equals(_lastClickedWagon))
            {
                WorldManager.RotateWorld((90f - GetComponent<CircleController>().AngleInDegrees));
                _recovering = true;
            }
        }

        void OnDestroy()
        {
            if (_lastClickedWagon != null && _wagonId != null && _wagonId.Equals(_lastClickedWagon))
            {
                ResetLastClickedWagon();
            }
        }

        protected void OnClick()
        {
            if (_rotateWhileTouching == false)
            {
                _clicked = true;
                _lastClickedWagon = _wagonId;
                // 90 minus the current angle is the turn that brings this wagon to the top; at 30
                // degrees it is 60.
                _rotateAngle = (90f - GetComponent<CircleController>().AngleInDegrees);
                Select();
            }
        }

        public void MoveAndSelect()
        {
            // Turns the whole way at once rather than easing, and Select then measures the offset
            // afresh.
            WorldManager.RotateWorld((90f - GetComponent<CircleController>().AngleInDegrees));
            _recovering = true;

            Select();
        }

        public void Select()
        {
            _clicked = true;
            _lastClickedWagon = _wagonId;
            _rotateAngle = (90f - GetComponent<CircleController>().AngleInDegrees);
        }

        private bool _recovering = false;

        private void Update()
        {
            if (_recovering == true)
            {
                StartCoroutine(WorldCameraController.Instance.PlayCameraZoomOut(null));
                _recovering = false;
            }

            // Any press, on any object, records this wagon's angle so OnClick can tell a tap from
            // a drag.
            if (Input.GetMouseButtonDown(0))
            {
                _rotateWhileTouching = false;
                _initialTouchAngle = _circleController.AngleInDegrees;
            }

            if (_rotateWhileTouching == false && Mathf.Abs(_circleController.AngleInDegrees - _initialTouchAngle) > MinMoviment2IgnoreTouchInDegrees)
            {
                _rotateWhileTouching = true;
            }

			if (_shakeObject != null)
			{
				AnimationUtils.Shake(_shakeObject, ShakeAngle, ShakeSpeed);
			}

            UpdateWagonPositionIfNeeded();

			if (_clicked && _rotateAngle == 0f)
			{
                
				_clicked = false;
				if (_onClickAction == null) return;

                if (_glowObject != null)
                {
                    _glowObject.gameObject.SetActive(true);
                }

                AudioManager.Instance.Play(EnterVideoWagonSong);

                SceneData.SceneCategory sceneToLoad = _onClickAction();
                
                // Only these two categories are checked; any other leaves this false, so the glow
                // and sound play but nothing loads.
                bool hasPlayable = false;
                if (sceneToLoad == SceneData.SceneCategory.VideoWagon) {
                    hasPlayable = BundlesManager.Instance.IsVideoWagonBundleReady();
                }
                
                if (sceneToLoad == SceneData.SceneCategory.Playground) {
                    hasPlayable = BundlesManager.Instance.IsPlaygroundBundleReady();
                }

                if (hasPlayable) {
                    StartCoroutine(WorldCameraController.Instance.PlayCameraZoomIn(() => {
                        SceneManager.Instance.LoadScene(sceneToLoad, true);
                    }));
                }
           }
        }

        public void Activated(bool reuse, string lastSceneName)
        {
            string startupSceneName = SkinManager.Instance.GetSceneName(SceneManager.Instance.StartupScene);
            // Coming back from any scene but the startup one turns the glow off and zooms out; a
            // null previous name does nothing.
            if (_glowObject != null && lastSceneName != null && !startupSceneName.Equals(lastSceneName))
            {
                _glowObject.SetActive(false);
                StartCoroutine(WorldCameraController.Instance.PlayCameraZoomOut(null));
            }
        }

        public void Desactived()
        {
            
        }

        public void Destroyed()
        {
            
        }

        private void UpdateWagonPositionIfNeeded()
        {
            if (_rotateAngle != 0)
            {
                // The step is the offset times 0.5 times Time.time, clamped to 1.5 either way.
                // With 60 left and Time.time past 0.05, each step is 1.5, so 39 steps turn 58.5
                // degrees and the last 1.5, no longer above the limit, is zeroed without being
                // turned.
                if (_rotateAngle < -VideoRotationMaxAngle || _rotateAngle > VideoRotationMaxAngle)
                {
                    float amount = _rotateAngle * VideoRotationSpeed * Time.time;

                    if (amount > VideoRotationMaxAngle)
                    {
                        amount = VideoRotationMaxAngle;
                    }

                    if (amount < -VideoRotationMaxAngle)
                    {
                        amount = -VideoRotationMaxAngle;
                    }

                    _rotateAngle -= amount;

                    WorldManager.RotateWorld(amount);
                }
                else
                {
                    _rotateAngle = 0;
                }
            }
        }

        public static void ResetLastClickedWagon()
        {
            _lastClickedWagon = null;
        }
    }
}
