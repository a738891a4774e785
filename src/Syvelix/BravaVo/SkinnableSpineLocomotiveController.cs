/*
 * Puts a GameObject into a Spine slot and switches the skeleton's light attachment between on and
 * off. The light is off after Awake, turns on at night and off by day through the day-cycle
 * events. A click toggles it and plays a matching sound, and the next day or night event overrides
 * a clicked state.
 */
using UnityEngine;
using Syvelix.BravaVo;

namespace Syvelix.BravaVo {
    public class SkinnableSpineLocomotiveController : MonoBehaviour, IDayCycleListener {

        public string LupiAttachmentName = "Lupi";


        public string LightSlotName = "light";
	    public string LupiSlotName = "lupi_position";

        public GameObject _lupi;
        public string lightOnAttachmentName;
        public string lightOffAttachmentName;

        private SkeletonAnimation _skeletonAnimation;
	    private Spine.Slot _slot;
        private bool _lightOn;

	
	    void Awake () {
		    _skeletonAnimation = GetComponent<SkeletonAnimation>();
		    // LupiSlotName must name an existing slot, since the slot found is written to straight
		    // away.
		    _slot = _skeletonAnimation.skeleton.FindSlot(LupiSlotName);
		    _slot.Attachment = new Spine.GameObjectAttachment(_lupi,LupiAttachmentName);

            _lightOn = false;
            _skeletonAnimation.skeleton.SetAttachment(LightSlotName, lightOffAttachmentName);
	    }

        void OnEnable() {
            DayCycleManager.RegisterWorldTimeListener(this);
        }

        void OnDisable() {
            DayCycleManager.UnregisterWorldTimeListener(this);
        }

        public void HandleDay() {
            TurnLight(false);
        }

        public void HandleNight() {
            TurnLight(true);
        }

        private void TurnLight(bool on) {
            // _lightOn guards both branches, so a repeated day or night event does not set the
            // same attachment again.
            if (on && !_lightOn) {
                _lightOn = true;
                _skeletonAnimation.skeleton.SetAttachment(LightSlotName, lightOnAttachmentName);
            } else if (!on && _lightOn) {
                _lightOn = false;
                _skeletonAnimation.skeleton.SetAttachment(LightSlotName, lightOffAttachmentName);
            }
        }

        void OnClick() {
            if (_lightOn) {
                TurnLight(false);
                AudioManager.Instance.Play("TrainLightOff");
            }
            else {
                TurnLight(true);
                AudioManager.Instance.Play("TrainLightOn");
            }
        }
    }
}
