/*
 * Keys a bone's scale as time, x, y triples, laid out like its base translate timeline. Apply
 * blends the bone toward its setup scale adjusted by the keyed values and interpolates between
 * keys with the segment's curve.
 */
using System.Collections.Generic;

namespace Spine
{
    public class ScaleTimeline : TranslateTimeline
    {
        public ScaleTimeline(int frameCount)
            : base(frameCount)
        {
        }

        override public void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha)
        {
            float[] frames = this.frames;
            if (time < frames[0]) return; // Time is before first frame.

            Bone bone = skeleton.bones[boneIndex];

            if (time >= frames[frames.Length - 3])
            { // Time is after last frame.
                // Keyed values are relative, and 1 keeps the setup scale: setup 2 with a key of
                // 1.5 gives 2 - 1 + 1.5 = 2.5, and alpha sets how far the bone moves there.
                bone.scaleX += (bone.data.scaleX - 1f + frames[frames.Length - 2] - bone.scaleX) * alpha;
                bone.scaleY += (bone.data.scaleY - 1f + frames[frames.Length - 1] - bone.scaleY) * alpha;
                return;
            }

            // Interpolate between the previous frame and the current frame.
            int frameIndex = Animation.binarySearch(frames, time, 3);
            // frameIndex is used as the time slot of the key after time; the previous key's x and
            // y are the two slots just before it.
            float lastFrameX = frames[frameIndex - 2];
            float lastFrameY = frames[frameIndex - 1];
            float frameTime = frames[frameIndex];
            float percent = 1f - (time - frameTime) / (frames[frameIndex + LAST_FRAME_TIME] - frameTime);
            // frameIndex / 3 - 1 selects the curve of the segment that starts at the previous key.
            percent = GetCurvePercent(frameIndex / 3 - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));
            bone.scaleX += (bone.data.scaleX - 1f + lastFrameX + (frames[frameIndex + FRAME_X] - lastFrameX) * percent - bone.scaleX) * alpha;
            bone.scaleY += (bone.data.scaleY - 1f + lastFrameY + (frames[frameIndex + FRAME_Y] - lastFrameY) * percent - bone.scaleY) * alpha;

        }
    }
}
