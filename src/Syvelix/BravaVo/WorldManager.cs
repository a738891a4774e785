/*
 * Turns horizontal touch drags into rotation of every registered circle and lets the circles coast
 * with inertia after release. Its state is static and shared: the circle list, the movement gate
 * that IntroExecuted opens, and the drag flags set by the camera zoom. Each Update runs
 * PerformCircleDrag, which on release turns each circle's gathered drag into speed, on press
 * zeroes speeds and samples the finger, and while held rotates the circles. Each circle then
 * applies inertia when untouched, plus its regular speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class WorldManager : MonoBehaviour, IDayCycleListener
    {
        /// <summary>
        /// Scale from a drag measured in screen widths to a rotation amount.
        /// </summary>
        private const int DragSpeed = 55;

        /// <summary>
        /// StopMovement divides drag by frame count over this factor, so speed is twice the average
        /// drag per frame.
        /// </summary>
        private const float InertiaFrameCountToTimeFactor = 2f;

        private static int noShowAgain;

        private static List<CircleController> _circleControllers = new List<CircleController>();

        private static bool _canMove = false;
        
        private static bool _blockDrag = false;
        
		private static bool _dragReleased = true;
        private static CircleController _firstLocomotiveCircleController;
        public static CircleController FirstLocomotiveCircleController {
            get { return _firstLocomotiveCircleController; }
            set { _firstLocomotiveCircleController = value; }
        }
        
        private static CircleController _lastLocomotiveCircleController;
        public static CircleController LastLocomotiveCircleController {
            get { return _lastLocomotiveCircleController; }
            set { _lastLocomotiveCircleController = value; }
        }
        
        public static bool BlockDrag {
            get { return _blockDrag; }
            set { _blockDrag = value; }
        }
        
		public static bool DragReleased {
			get { return _dragReleased; }
			set { _dragReleased = value; }
		}

        private bool _performingTouch;

        private bool _stopOnTouch;

        private float _dragLastPosition;

        private float _frameCounts;

        private bool _quitingApplication;

        private bool _canCheckUpdate;

        private void Awake()
        {
			_dragReleased = true;
            noShowAgain = PlayerPrefs.GetInt("NoShowAgain", 0);
        }

        /// <summary>
        /// The first enable only arms the flag, so update checks run on later re-enables.
        /// </summary>
        private void OnEnable()
        {
            if (_canCheckUpdate)
            {
                LoadDataManager.Instance.CheckForUpdate();
            }

            _canCheckUpdate = true;

            DayCycleManager.RegisterWorldTimeListener(this);
        }

        private void OnDisable()
        {
            DayCycleManager.UnregisterWorldTimeListener(this);
        }

        private void Update()
        {
            PerformCircleDrag();

            // The flag makes a held back key quit only once.
            if (!_quitingApplication && Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))
            {
                _quitingApplication = true;
                Application.Quit();
            }
        }

        private void UpdateCircleMovement()
        {
            foreach (CircleController controller in _circleControllers)
            {
                if (!_performingTouch)
                {
                    controller.PerformInertia();
                }

                controller.PerformRegularSpeed();
            }
        }

        void OnDestroy()
        {
            _firstLocomotiveCircleController = null;

            _lastLocomotiveCircleController = null;

            _circleControllers.Clear();

            DayCycleManager.UnregisterWorldTimeListener(this);
        }

        public static void IntroExecuted()
        {
            // For the content location code "MX" the subscribe popup is shown before the world
            // starts.
            if (LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("MX"))
            {
                ShowSubscribe();
            }

            _canMove = true;
            RandomTvButton.Instance.Enable();
            ParentMenu.Instance.Enable();

            PlayBackground();
            BundlesManager.Instance.UnloadResourceBundles();
            ScenarioManager.Instance.HandleOnOpen();

            if (KiwiManager.Instance.PendingInvalidSubscriptionmessage)
            {
                WindowsManager.Instance.ShowMessagePopup (LocationProvider.Instance.GetString("KiwiSubscriptionFailedTitle"), LocationProvider.Instance.GetString("KiwiSubscriptionFailedMessage"), null);
            }
            AnalyticsManager.Instance.LogEvent("Visited Home", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);

        }

        public static bool WorldStarted()
        {
            return _canMove;
        }

        private void PerformCircleDrag()
        {
            if (_canMove)
            {
				// True when a touch is in progress while a camera zoom has dragging switched off;
				// the touch is then ended as if released.
				bool dragActive = !_dragReleased && _performingTouch;
                if (!_blockDrag)
                {
					if (Input.GetMouseButtonUp(0) || dragActive)
                    {
                        StopMovement();
                    }

                    if (Input.GetMouseButtonDown(0))
                    {
                        StartMovement();
                    }

                    if (Input.GetMouseButton(0) && _performingTouch)
                    {
                        TouchMovement();
                    }
                }

                foreach (CircleController controller in _circleControllers)
                {
                    if (!_performingTouch)
                    {
                        controller.PerformInertia();
                    }
                    else if (_stopOnTouch)
                    {
                        _frameCounts = 1f;

                        controller.DragDistance = 0;
                    }

                    controller.PerformRegularSpeed();
                }

                // Cleared every frame, so TouchMovement must set it again for the reset to repeat.
                _stopOnTouch = false;
            }
        }

        private void StopMovement()
        {
            foreach (CircleController controller in _circleControllers)
            {
                // Example: DragDistance 30 gathered over 10 frames gives 30 / (10 / 2) = 6.
                controller.Speed = _frameCounts > 0f ? controller.DragDistance / (_frameCounts / InertiaFrameCountToTimeFactor) : controller.Speed;
                controller.DragDistance = 0f;
            }

            _frameCounts = 0f;
            _performingTouch = false;

            _dragLastPosition = 0f;
        }

        private void StartMovement()
        {
            _performingTouch = true;

            // Stored as a fraction of screen width, 0 at the left edge.
            _dragLastPosition = Input.mousePosition.x / Screen.width;

            foreach (CircleController controller in _circleControllers)
            {
                controller.Speed = 0f;
            }
        }

        private void TouchMovement()
        {
            float dragDistance;

            float currentDragPosition = Input.mousePosition.x / Screen.width;

            // Zero means no sample, as after StopMovement; a finger at the exact left edge also
            // reads as zero, and that frame moves nothing.
            if (_dragLastPosition == 0f)
            {
                dragDistance = 0f;
            }
            else
            {
                // Moving left is positive: from 0.50 to 0.45 of the width gives 0.05, which
                // becomes 2.75 after the DragSpeed scale.
                dragDistance = _dragLastPosition - currentDragPosition;
            }

            _frameCounts++;

            _dragLastPosition = currentDragPosition;

            dragDistance *= DragSpeed;

            // Stop when stays too long without moving
            _stopOnTouch = System.Math.Abs(dragDistance) < 0.05f && _frameCounts > 15f;

            if (dragDistance != 0)
            {
                foreach (CircleController controller in _circleControllers)
                {
                    // Each circle's drag is weighted by its own angular speed, while Rotate gets
                    // the unweighted amount.
                    controller.DragDistance += dragDistance * controller._angularSpeed;

                    controller.Rotate(dragDistance);

                    controller.PerformInertia();

                    controller.PerformRegularSpeed();
                }
            }
        }

        public static void RotateWorld(float amount)
        {
            // Every circle turns by the same amount, so the world moves as one; wagons use this to
            // reach the top.
            foreach (CircleController controller in _circleControllers)
            {
                controller.Rotate(amount);
            }
        }

        public static void RegisterWorldCircleListener(CircleController circleController)
        {
            _circleControllers.Add(circleController);
        }

        public static void UnregisterWorldCircleListener(CircleController circleController)
        {
            _circleControllers.Remove(circleController);
        }

        /// <summary>
        /// Does nothing without an audio manager; otherwise picks music from the cached night flag.
        /// </summary>
        private static void PlayBackground()
        {
            if (AudioManager.Instance != null)
            {
                if (DayCycleManager.CachedIsNight)
                {
                    AudioManager.Instance.PlayNight();
                }
                else
                {
                    AudioManager.Instance.PlayDay();
                }
            }
        }

        public static void LegalTextDisagree()
        {
             Application.Quit();
        }

        /// <summary>
        /// Music switches only once IntroExecuted has started the world.
        /// </summary>
        public void HandleNight()
        {
            if (WorldStarted())
            {
                PlayBackground();
            }
        }

        public void HandleDay()
        {
            if (WorldStarted())
            {
                PlayBackground();
            }
        }

        public static void ShowSubscribe()
        {
            WindowsManager.Instance.ShowBravaVoPopup();
        }
    }
}
