// Stand-in for the Spine runtime's Unity side (SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation): the skeleton and its animation tracks run each frame; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class SkeletonDataAsset : ScriptableObject
{
	// Animation lengths in seconds by name; any other animation lasts 1 s.
	public Dictionary<string, float> durations = new Dictionary<string, float>();
	// Setup positions of named bones, children of the root.
	public Dictionary<string, Vector2> bones = new Dictionary<string, Vector2>();
	readonly Dictionary<string, Spine.Animation> _animations = new Dictionary<string, Spine.Animation>();

	public Spine.Animation FindAnimation(string name)
	{
		if (!_animations.TryGetValue(name, out var a))
			_animations[name] = a = new Spine.Animation(name, durations.TryGetValue(name, out float d) ? d : 1f);
		return a;
	}
}

public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	[NonSerialized] Skeleton _skeleton;

	public Skeleton skeleton
	{
		get
		{
			if (_skeleton == null) Reset();
			return _skeleton;
		}
	}

	public virtual void Reset()
	{
		_skeleton = new Skeleton(skeletonDataAsset?.bones);
		if (!string.IsNullOrEmpty(initialSkinName)) _skeleton.SetSkin(initialSkinName);
	}

	public virtual void Awake()
	{
		if (_skeleton == null) Reset();
	}

	// Objects attached to slots follow their bones, as the slot's place in this object's space.
	public virtual void LateUpdate()
	{
		skeleton.UpdateWorldTransform();
		foreach (var slot in skeleton.slots)
			if (slot.attachment is GameObjectAttachment a && a.GameObject != null)
			{
				Vector3 p = transform.TransformPoint(slot.bone.worldX, slot.bone.worldY, 0);
				p.z = a.GameObject.transform.position.z;
				a.GameObject.transform.position = p;
			}
	}
}

public class SkeletonAnimation : SkeletonRenderer
{
	public float timeScale = 1;
	public bool loop;
	public string _animationName;
	[NonSerialized] Spine.AnimationState _state;

	public Spine.AnimationState state
	{
		get
		{
			if (_state == null) Reset();
			return _state;
		}
	}

	public string AnimationName
	{
		get => state.GetCurrent(0)?.Animation.Name;
		set
		{
			_animationName = value;
			if (string.IsNullOrEmpty(value)) state.ClearTracks();
			else state.SetAnimation(0, value, loop);
		}
	}

	public override void Reset()
	{
		base.Reset();
		_state = new Spine.AnimationState(n => skeletonDataAsset?.FindAnimation(n) ?? new Spine.Animation(n, 1f));
		if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
	}

	public virtual void Update()
	{
		state.Update(Time.deltaTime * timeScale);
		state.Apply(skeleton);
	}
}
