// Stand-in for the Spine runtime (Skeleton, Bone, Slot, attachments, animations, timelines, AnimationState): bones, slots and tracks are kept for real, nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class BoneData
	{
		public string name;
		public BoneData parent;
		public float x, y, rotation, scaleX = 1, scaleY = 1;
		public BoneData(string name, BoneData parent) { this.name = name; this.parent = parent; }
	}

	public class Bone
	{
		public BoneData data;
		public Bone parent;
		public float x, y, rotation, scaleX, scaleY;
		public float m00, m01, m10, m11, worldX, worldY, worldRotation, worldScaleX, worldScaleY;
		public float WorldX => worldX;

		public Bone(BoneData data, Bone parent)
		{
			this.data = data;
			this.parent = parent;
			SetToSetupPose();
		}

		public void SetToSetupPose()
		{
			x = data.x; y = data.y; rotation = data.rotation; scaleX = data.scaleX; scaleY = data.scaleY;
		}

		// Parents first: a bone's world position is its local one carried through its parent's world transform.
		public void UpdateWorldTransform()
		{
			if (parent != null)
			{
				worldX = x * parent.m00 + y * parent.m01 + parent.worldX;
				worldY = x * parent.m10 + y * parent.m11 + parent.worldY;
				worldScaleX = parent.worldScaleX * scaleX;
				worldScaleY = parent.worldScaleY * scaleY;
				worldRotation = parent.worldRotation + rotation;
			}
			else
			{
				worldX = x; worldY = y; worldScaleX = scaleX; worldScaleY = scaleY; worldRotation = rotation;
			}
			float r = worldRotation * Mathf.Deg2Rad, cos = Mathf.Cos(r), sin = Mathf.Sin(r);
			m00 = cos * worldScaleX; m10 = sin * worldScaleX;
			m01 = -sin * worldScaleY; m11 = cos * worldScaleY;
		}
	}

	public class Attachment
	{
		public string Name { get; }
		public Attachment(string name) { Name = name; }
	}

	// An attachment that carries a scene object: the skeleton's renderer keeps the object on its slot's bone.
	public class GameObjectAttachment : Attachment
	{
		public GameObject GameObject;
		public GameObjectAttachment(GameObject gameObject, string name) : base(name) { GameObject = gameObject; }
	}

	public class SlotData
	{
		public string Name;
		public BoneData BoneData;
		public float R = 1, G = 1, B = 1, A = 1;
		public SlotData(string name, BoneData boneData) { Name = name; BoneData = boneData; }
	}

	public class Slot
	{
		public SlotData Data;
		public Bone bone;
		public Attachment attachment;
		public Bone Bone => bone;
		public Attachment Attachment { get => attachment; set => attachment = value; }
		public Slot(SlotData data, Bone bone) { Data = data; this.bone = bone; }
	}

	public class Skin
	{
		public string Name { get; }
		public Skin(string name) { Name = name; }
	}

	public class Event { }

	// Bones are the root plus one per setup position given; a slot or bone asked for by a name not given is made at the root (the data is a placeholder skeleton).
	public class Skeleton
	{
		public List<Bone> bones = new List<Bone>();
		public List<Slot> slots = new List<Slot>();
		public Skin Skin;
		public float R = 1, G = 1, B = 1, A = 1;

		public Skeleton(IDictionary<string, Vector2> bonePositions)
		{
			bones.Add(new Bone(new BoneData("root", null), null));
			if (bonePositions != null)
				foreach (var p in bonePositions)
				{
					var b = FindBone(p.Key);
					b.data.x = p.Value.x;
					b.data.y = p.Value.y;
					b.SetToSetupPose();
				}
			UpdateWorldTransform();
		}

		public Bone FindBone(string name)
		{
			var bone = bones.Find(b => b.data.name == name);
			if (bone == null)
			{
				bone = new Bone(new BoneData(name, bones[0].data), bones[0]);
				bones.Add(bone);
				bone.UpdateWorldTransform();
			}
			return bone;
		}

		public Slot FindSlot(string name)
		{
			var slot = slots.Find(s => s.Data.Name == name);
			if (slot == null)
			{
				var bone = FindBone(name);
				slots.Add(slot = new Slot(new SlotData(name, bone.data), bone));
			}
			return slot;
		}

		/// <summary>
		/// Any attachment name gives a new plain Attachment of that name, with no skin lookup; the
		/// Spine runtime takes the attachment from the skin or default skin and throws when the
		/// slot or attachment is not found.
		/// </summary>
		public void SetAttachment(string slotName, string attachmentName) => FindSlot(slotName).Attachment = attachmentName == null ? null : new Attachment(attachmentName);

		/// <summary>
		/// Any name gives a new empty Skin in this stub, whereas the Spine runtime looks the skin
		/// up in the skeleton data and throws when it is not found.
		/// </summary>
		public void SetSkin(string skinName) => Skin = new Skin(skinName);

		public void UpdateWorldTransform()
		{
			foreach (var b in bones) b.UpdateWorldTransform();
		}
	}

	public interface Timeline
	{
		void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);
	}

	// Each segment between two keys has a curve: linear (default), stepped, or a bezier sampled in BEZIER_SEGMENTS points.
	public abstract class CurveTimeline : Timeline
	{
		protected const float LINEAR = 0, STEPPED = 1, BEZIER = 2;
		protected const int BEZIER_SEGMENTS = 10, BEZIER_SIZE = BEZIER_SEGMENTS * 2 - 1;
		float[] _curves;

		public CurveTimeline(int frameCount) { _curves = new float[(frameCount - 1) * BEZIER_SIZE]; }

		public abstract void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);

		public void SetStepped(int frameIndex) => _curves[frameIndex * BEZIER_SIZE] = STEPPED;

		public void SetCurve(int frameIndex, float cx1, float cy1, float cx2, float cy2)
		{
			float subdiv1 = 1f / BEZIER_SEGMENTS, subdiv2 = subdiv1 * subdiv1, subdiv3 = subdiv2 * subdiv1;
			float pre1 = 3 * subdiv1, pre2 = 3 * subdiv2, pre4 = 6 * subdiv2, pre5 = 6 * subdiv3;
			float tmp1x = -cx1 * 2 + cx2, tmp1y = -cy1 * 2 + cy2, tmp2x = (cx1 - cx2) * 3 + 1, tmp2y = (cy1 - cy2) * 3 + 1;
			float dfx = cx1 * pre1 + tmp1x * pre2 + tmp2x * subdiv3, dfy = cy1 * pre1 + tmp1y * pre2 + tmp2y * subdiv3;
			float ddfx = tmp1x * pre4 + tmp2x * pre5, ddfy = tmp1y * pre4 + tmp2y * pre5;
			float dddfx = tmp2x * pre5, dddfy = tmp2y * pre5;
			int i = frameIndex * BEZIER_SIZE;
			_curves[i++] = BEZIER;
			float x = dfx, y = dfy;
			for (int n = i + BEZIER_SIZE - 1; i < n; i += 2)
			{
				_curves[i] = x;
				_curves[i + 1] = y;
				dfx += ddfx; dfy += ddfy;
				ddfx += dddfx; ddfy += dddfy;
				x += dfx; y += dfy;
			}
		}

		public float GetCurvePercent(int frameIndex, float percent)
		{
			int i = frameIndex * BEZIER_SIZE;
			float type = _curves[i];
			if (type == LINEAR) return percent;
			if (type == STEPPED) return 0;
			i++;
			float x = 0;
			for (int start = i, n = i + BEZIER_SIZE - 1; i < n; i += 2)
			{
				x = _curves[i];
				if (x >= percent)
				{
					float prevX = i == start ? 0 : _curves[i - 2], prevY = i == start ? 0 : _curves[i - 1];
					return prevY + (_curves[i + 1] - prevY) * (percent - prevX) / (x - prevX);
				}
			}
			float y = _curves[i - 1];
			return y + (1 - y) * (percent - x) / (1 - x);
		}
	}

	// Keys a bone's position as time, x, y triples, relative to its setup position.
	public class TranslateTimeline : CurveTimeline
	{
		protected const int LAST_FRAME_TIME = -3, FRAME_X = 1, FRAME_Y = 2;
		public int boneIndex;
		public float[] frames;

		public TranslateTimeline(int frameCount) : base(frameCount) { frames = new float[frameCount * 3]; }

		public void SetFrame(int frameIndex, float time, float x, float y)
		{
			frameIndex *= 3;
			frames[frameIndex] = time;
			frames[frameIndex + 1] = x;
			frames[frameIndex + 2] = y;
		}

		public override void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha)
		{
			float[] frames = this.frames;
			if (time < frames[0]) return;
			Bone bone = skeleton.bones[boneIndex];
			if (time >= frames[frames.Length - 3])
			{
				bone.x += (bone.data.x + frames[frames.Length - 2] - bone.x) * alpha;
				bone.y += (bone.data.y + frames[frames.Length - 1] - bone.y) * alpha;
				return;
			}
			int frameIndex = Animation.binarySearch(frames, time, 3);
			float lastFrameX = frames[frameIndex - 2], lastFrameY = frames[frameIndex - 1], frameTime = frames[frameIndex];
			float percent = 1f - (time - frameTime) / (frames[frameIndex + LAST_FRAME_TIME] - frameTime);
			percent = GetCurvePercent(frameIndex / 3 - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));
			bone.x += (bone.data.x + lastFrameX + (frames[frameIndex + FRAME_X] - lastFrameX) * percent - bone.x) * alpha;
			bone.y += (bone.data.y + lastFrameY + (frames[frameIndex + FRAME_Y] - lastFrameY) * percent - bone.y) * alpha;
		}
	}

	public class Animation
	{
		public string Name;
		public List<Timeline> Timelines = new List<Timeline>();
		public float Duration;

		public Animation(string name, float duration) { Name = name; Duration = duration; }

		public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events)
		{
			if (loop && Duration != 0)
			{
				time %= Duration;
				lastTime %= Duration;
			}
			foreach (var t in Timelines) t.Apply(skeleton, lastTime, time, events, 1);
		}

		// Index of the first key (keys are step floats apart, time first) whose time is after target.
		public static int binarySearch(float[] values, float target, int step)
		{
			int low = 0, high = values.Length / step - 2;
			if (high == 0) return step;
			int current = (int)((uint)high >> 1);
			while (true)
			{
				if (values[(current + 1) * step] <= target) low = current + 1;
				else high = current;
				if (low == high) return (low + 1) * step;
				current = (int)((uint)(low + high) >> 1);
			}
		}
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float Delay, Time, LastTime = -1, EndTime;
		public TrackEntry Next;
	}

	// One entry playing per track, with a queue behind it: a queued entry starts once the current one has played for its delay; a non-looping entry with nothing queued ends at its duration.
	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public event CompleteDelegate Complete;

		readonly Func<string, Animation> _find;
		readonly List<TrackEntry> _tracks = new List<TrackEntry>();
		readonly List<Event> _events = new List<Event>();

		public AnimationState(Func<string, Animation> findAnimation) { _find = findAnimation; }

		public TrackEntry GetCurrent(int trackIndex) => trackIndex < _tracks.Count ? _tracks[trackIndex] : null;

		public void Update(float delta)
		{
			for (int i = 0; i < _tracks.Count; i++)
			{
				TrackEntry current = _tracks[i];
				if (current == null) continue;
				float time = current.Time + delta, endTime = current.EndTime;
				current.Time = time;
				if (current.Loop ? current.LastTime % endTime > time % endTime : current.LastTime < endTime && time >= endTime)
					Complete?.Invoke(this, i, (int)(time / endTime));
				if (GetCurrent(i) != current) continue;
				TrackEntry next = current.Next;
				if (next != null)
				{
					next.Time = current.LastTime - next.Delay;
					if (next.Time >= 0) _tracks[i] = next;
				}
				else if (!current.Loop && current.LastTime >= endTime) _tracks[i] = null;
			}
		}

		public void Apply(Skeleton skeleton)
		{
			foreach (var current in _tracks)
			{
				if (current == null) continue;
				float time = current.Time;
				if (!current.Loop && time > current.EndTime) time = current.EndTime;
				current.Animation.Apply(skeleton, current.LastTime, time, current.Loop, _events);
				current.LastTime = current.Time;
			}
		}

		public void ClearTracks() => _tracks.Clear();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while (_tracks.Count <= trackIndex) _tracks.Add(null);
			return _tracks[trackIndex] = Entry(animationName, loop);
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = Entry(animationName, loop), last = GetCurrent(trackIndex);
			if (last == null) return SetAnimation(trackIndex, animationName, loop);
			while (last.Next != null) last = last.Next;
			last.Next = entry;
			entry.Delay = delay <= 0 ? delay + last.EndTime : delay;
			return entry;
		}

		TrackEntry Entry(string name, bool loop)
		{
			var a = _find(name);
			return new TrackEntry { Animation = a, Loop = loop, EndTime = a.Duration };
		}
	}
}
