/*
 * Keys a bone's rotation in a flat array of time and angle pairs. Apply moves the bone toward its
 * setup rotation plus the keyed angle, taking the shorter way round and blending by alpha; between
 * keys it interpolates with the curve of that segment.
 */
using System.Collections.Generic;

namespace Spine
{
    public class RotateTimeline : CurveTimeline
    {
        /// <summary>
        /// Offsets from a key's time slot: -2 reaches the previous key's time, 1 reaches this key's
        /// angle.
        /// </summary>
        protected static int LAST_FRAME_TIME = -2, FRAME_VALUE = 1;

        internal int boneIndex;

        internal float[] frames;

        public int BoneIndex
        {
            get { return boneIndex; }
            set { boneIndex = value; }
        }

        public float[] Frames
        {
            get { return frames; }
            set { frames = value; }
        }

        public RotateTimeline(int frameCount)
            : base(frameCount)
        {
            frames = new float[frameCount * 2];
        }

        public void SetFrame(int frameIndex, float time, float angle)
        {
            frameIndex *= 2;
            frames[frameIndex] = time;
            frames[frameIndex + 1] = angle;
        }

        override public void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha)
        {
            float[] frames = this.frames;
            if (time < frames[0]) return; // Time is before first frame.

            Bone bone = skeleton.bones[boneIndex];

            if (time >= frames[frames.Length - 2])
            { // Time is after last frame.
                // Wrapping to -180..180 turns the bone the short way; alpha 1 sets the rotation,
                // 0.5 moves it halfway.
                float amount = bone.data.rotation + frames[frames.Length - 1] - bone.rotation;
                for (; amount > 180; amount -= 360f) ;
                for (; amount < -180; amount += 360f) ;
                bone.rotation += amount * alpha;
                return;
            }

            // Interpolate between the last frame and the current frame.
            int frameIndex = Animation.binarySearch(frames, time, 2);
            // frameIndex is used as the time slot of the key after time, so the previous key's
            // angle sits just before it.
            float lastFrameValue = frames[frameIndex - 1];
            float frameTime = frames[frameIndex];
            // Fraction through the segment: keys at 1.0 and 2.0 with time 1.5 give 1 - (-0.5 / -1)
            // = 0.5.
            float percent = 1f - (time - frameTime) / (frames[frameIndex + LAST_FRAME_TIME] - frameTime);
            percent = GetCurvePercent(frameIndex / 2 - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));

            float segmentAmount = frames[frameIndex + FRAME_VALUE] - lastFrameValue;
            // Keys of 10 and 350 differ by 340, wrapped to -20, so halfway gives 0 rather than
            // 180.
            for (; segmentAmount > 180; segmentAmount -= 360f) ;
            for (; segmentAmount < -180; segmentAmount += 360f) ;
            segmentAmount = bone.data.rotation + (lastFrameValue + segmentAmount * percent) - bone.rotation;
            for (; segmentAmount > 180; segmentAmount -= 360f) ;
            for (; segmentAmount < -180; segmentAmount += 360f) ;

            bone.rotation += segmentAmount * alpha;
        }
    }
}
