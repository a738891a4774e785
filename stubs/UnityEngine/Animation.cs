// Stand-in for Unity's engine: legacy Animation (a clip plays for its length, its Transform and widget alpha curves applied) and audio (a clip plays for its length).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		internal readonly List<(string path, Type type, string prop, AnimationCurve curve)> _curves = new List<(string, Type, string, AnimationCurve)>();
		internal readonly List<AnimationEvent> _events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent evt) => _events.Add(evt);
		public float length { get; private set; }
		public WrapMode wrapMode { get; set; }
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			_curves.RemoveAll(c => c.path == relativePath && c.type == type && c.prop == propertyName);
			if (curve != null) _curves.Add((relativePath, type, propertyName, curve));
			length = _curves.Select(c => c.curve.length > 0 ? c.curve._keys[c.curve.length - 1].time : 0f).DefaultIfEmpty(0f).Max();
		}
	}

	// Sent as a message to the animated object when its clip's time passes `time`.
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
	}

	public sealed class AnimationState
	{
		internal bool _on;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float length => clip.length;
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
		public WrapMode wrapMode { get; set; }
		public bool enabled { get => _on; set => _on = value; }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField] List<AnimationClip> _clips = new List<AnimationClip>();
		[SerializeField] List<string> _names = new List<string>();
		[NonSerialized] List<AnimationState> _states;
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		List<AnimationState> States => _states ??= _clips.Select((c, i) => NewState(c, _names[i])).ToList();
		AnimationState NewState(AnimationClip c, string n) => new AnimationState { clip = c, name = n, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
		public AnimationState this[string name] => States.Find(s => s.name == name);
		public IEnumerator GetEnumerator() => States.ToArray().GetEnumerator();
		public void AddClip(AnimationClip clip, string newName)
		{
			int i = _names.IndexOf(newName);
			if (i >= 0) { _clips.RemoveAt(i); _names.RemoveAt(i); States.RemoveAt(i); }
			_clips.Add(clip); _names.Add(newName);
			States.Add(NewState(clip, newName));
		}
		public AnimationClip GetClip(string name) => this[name]?.clip;
		public bool isPlaying => States.Any(s => s._on);
		public bool IsPlaying(string name) => this[name]?._on == true;
		public bool Play()
		{
			if (clip == null) return false;
			if (!States.Any(s => s.clip == clip)) AddClip(clip, clip.name);
			return Play(States.Find(s => s.clip == clip).name);
		}
		public bool Play(string animation)
		{
			var st = this[animation];
			if (st == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			if (!gameObject.activeInHierarchy) return false;
			foreach (var s in States) if (s != st) { s._on = false; s.time = 0f; }
			if (!st._on) { st.time = 0f; st._on = true; }
			Apply(st.clip, 0f);
			return true;
		}
		/// <summary>
		/// The fade length is ignored and the state switches at once, as with Play; Unity blends
		/// the named animation in over fadeLength while the others fade out.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
		public void Stop() { foreach (var s in States) { s._on = false; s.time = 0f; } }
		public void Stop(string name) { var s = this[name]; if (s != null) { s._on = false; s.time = 0f; } }

		internal override void OnEngineEnable() { if (playAutomatically && clip != null) Play(); }

		internal override void Tick(float dt)
		{
			foreach (var s in States.ToArray())
			{
				if (!s._on) continue;
				float len = s.length, from = s.time;
				s.time += dt * s.speed;
				if (from < len) Fire(s.clip, from, s.time >= len ? float.MaxValue : s.time);
				if (s.wrapMode == WrapMode.Loop && s.time >= len) Fire(s.clip, from - len, s.time - len);
				if (s.time >= len)
				{
					if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong) s.time = len > 0f ? s.time % (s.wrapMode == WrapMode.Loop ? len : 2f * len) : 0f;
					else if (s.wrapMode == WrapMode.ClampForever) s.time = len;
					else { Apply(s.clip, len); s._on = false; s.time = 0f; continue; }
				}
				Apply(s.clip, s.wrapMode == WrapMode.PingPong ? Mathf.PingPong(s.time, len) : s.time);
			}
		}

		void Fire(AnimationClip c, float from, float to)
		{
			foreach (var e in c._events.ToArray()) if (e.time >= from && e.time < to) gameObject.SendMessage(e.functionName);
		}

		void Apply(AnimationClip c, float t)
		{
			foreach (var (path, type, prop, curve) in c._curves)
			{
				var target = path == "" ? transform : transform.Find(path);
				if (target == null) continue;
				float v = curve.Evaluate(t);
				// Only an alpha curve on a UIRect component and Transform position, scale and
				// Euler curves take effect here, and other curves are skipped, whereas Unity
				// animates any property the clip names.
				if (type != typeof(Transform)) { if (prop == "alpha" && target.GetComponent(type) is UIRect r) r.alpha = v; continue; }
				int axis = "xyz".IndexOf(prop[prop.Length - 1]);
				if (prop.Contains("Position")) { var p = target.localPosition; p[axis] = v; target.localPosition = p; }
				else if (prop.Contains("Scale")) { var p = target.localScale; p[axis] = v; target.localScale = p; }
				else if (prop.Contains("Euler")) { var p = target.localEulerAngles; p[axis] = v; target.localEulerAngles = p; }
			}
		}
	}

	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool _playing, _paused;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying => _playing && !_paused;
		public void Play() { if (clip == null) return; time = 0f; _playing = true; _paused = false; }
		public void Stop() { _playing = false; _paused = false; time = 0f; }
		public void Pause() => _paused = true;
		internal override void OnEngineEnable() { if (playOnAwake) Play(); }
		internal override void OnEngineDisable() => Stop();
		internal override void Tick(float scaled)
		{
			if (!_playing || _paused || clip == null) return;
			time += Time.unscaledDeltaTime * pitch;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else { _playing = false; time = 0f; }
		}
	}
}
