/*
 * Plays the camera's zoom clips as coroutines the caller must start, holding the world's drag flag
 * off while they run. Zoom-in hides the random TV button and parent menu, waits for the clip, runs
 * the callback and leaves dragging off. Zoom-out runs its callback, turns dragging back on,
 * refreshes the anchors and shows both controls again.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class WorldCameraController : MonoBehaviour
    {
        private static WorldCameraController _instance;

        public static WorldCameraController Instance {
            get { return _instance; }
        }

        public AnimationClip _zoomIn;

        public AnimationClip _zoomOut;

        /// <summary>
        /// The most recently awakened instance is the one Instance returns.
        /// </summary>
        private void Awake()
        {
            _instance = this;
        }

        public IEnumerator PlayCameraZoomIn(Action callback)
        {
            RandomTvButton.Instance.Disable ();
            ParentMenu.Instance.Disable ();

			WorldManager.DragReleased = false;

            animation.clip = _zoomIn;

            animation.Play();

            // Polls once per frame until the legacy Animation component stops playing.
            while (animation.isPlaying)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

			WorldManager.DragReleased = false;
        }

        public IEnumerator PlayCameraZoomOut(Action callback)
        {
			WorldManager.DragReleased = false;
            animation.clip = _zoomOut;

            animation.Play();

            while (animation.isPlaying)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

			WorldManager.DragReleased = true;

            if (ParentMenu.Instance.GetComponentInParent<UIAnchor>() != null)
            {
                Debug.Log("ParentMenu.Instance.GetComponentInParent<UIAnchor> ().name" + ParentMenu.Instance.GetComponentInParent<UIAnchor>().name);
                ParentMenu.Instance.GetComponentInParent<UIAnchor>().forceUpdate();
            }

            ParentMenu.Instance.Enable ();
            RandomTvButton.Instance._anchor.forceUpdate();
            RandomTvButton.Instance.Enable ();
        }
    }
}
