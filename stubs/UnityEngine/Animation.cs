// Stand-in for Unity's engine: legacy Animation (clips play for their length, curves and events applied) and audio (clips play for their length).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend, Additive }

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
		public string stringParameter { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public SendMessageOptions messageOptions { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<(string path, Type type, string prop, AnimationCurve curve)> _curves = new List<(string, Type, string, AnimationCurve)>();
		readonly List<AnimationEvent> _events = new List<AnimationEvent>();
		float _length;
		public float length => _length;
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
		public AnimationEvent[] events { get => _events.ToArray(); set { _events.Clear(); _events.AddRange(value.OrderBy(e => e.time)); } }
		public void AddEvent(AnimationEvent evt) => events = _events.Append(evt).ToArray();
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			_curves.RemoveAll(c => c.path == relativePath && c.type == type && c.prop == propertyName);
			if (curve != null) _curves.Add((relativePath, type, propertyName, curve));
			_length = _curves.Select(c => c.curve.length > 0 ? c.curve[c.curve.length - 1].time : 0f).DefaultIfEmpty(0f).Max();
		}
		public void ClearCurves() { _curves.Clear(); _length = 0f; }
	}

	public sealed class AnimationState
	{
		internal Animation _owner;
		internal bool _enabled;
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float length => clip.length;
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
		public WrapMode wrapMode { get; set; }
		public bool enabled { get => _enabled; set => _enabled = value; }
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField] List<AnimationClip> _clips = new List<AnimationClip>();
		[SerializeField] List<string> _names = new List<string>();
		[NonSerialized] List<AnimationState> _states;
		[NonSerialized] readonly List<AnimationState> _queue = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		List<AnimationState> States => _states ??= _clips.Select((c, i) => NewState(c, _names[i])).ToList();
		AnimationState NewState(AnimationClip c, string n) => new AnimationState { _owner = this, clip = c, name = n, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
		public AnimationState this[string name] => States.Find(s => s.name == name);
		public IEnumerator GetEnumerator() => States.ToArray().GetEnumerator();
		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			_clips.Add(clip); _names.Add(newName);
			States.Add(NewState(clip, newName));
		}
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame = false) => AddClip(clip, newName);
		public void RemoveClip(string clipName)
		{
			int i = _names.IndexOf(clipName);
			if (i < 0) return;
			_clips.RemoveAt(i); _names.RemoveAt(i); States.RemoveAt(i);
		}
		public void RemoveClip(AnimationClip clip) { foreach (var s in States.Where(s => s.clip == clip).ToArray()) RemoveClip(s.name); }
		public AnimationClip GetClip(string name) => this[name]?.clip;
		public int GetClipCount() => States.Count;
		public bool isPlaying => States.Any(s => s._enabled);
		public bool IsPlaying(string name) => this[name]?._enabled == true;
		public bool Play(PlayMode mode = PlayMode.StopSameLayer)
		{
			if (clip == null) return false;
			if (!States.Any(s => s.clip == clip)) AddClip(clip, clip.name);
			return Play(States.Find(s => s.clip == clip).name, mode);
		}
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			var st = this[animation];
			if (st == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' or call this function only for existing animations."); return false; }
			if (!gameObject.activeInHierarchy) return false;
			foreach (var s in States) if (s != st && (mode == PlayMode.StopAll || s.layer == st.layer)) { s._enabled = false; s.time = 0f; }
			if (!st._enabled) { st.time = 0f; st._enabled = true; }
			st.weight = 1f;
			Sample();
			return true;
		}
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			var st = this[animation];
			if (st == null) return;
			st._enabled = targetWeight > 0f;
			st.weight = targetWeight;
		}
		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			var st = this[animation];
			if (st == null) return null;
			if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode); else _queue.Add(st);
			return st;
		}
		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) => PlayQueued(animation, queue, mode);
		public void Stop() { _queue.Clear(); foreach (var s in States) { s._enabled = false; s.time = 0f; } }
		public void Stop(string name) { var s = this[name]; if (s != null) { s._enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (var s in States) s.time = 0f; }
		public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0f; }
		public void Sample() { foreach (var s in States.Where(s => s._enabled)) Apply(s.clip, s.time); }

		internal override void OnEngineEnable() { if (playAutomatically && clip != null) Play(); }

		internal override void Tick(float dt)
		{
			foreach (var s in States.ToArray())
			{
				if (!s._enabled) continue;
				float before = s.time, len = s.length;
				s.time += dt * s.speed;
				foreach (var e in s.clip.events)
					if (e.time > before && e.time <= s.time || before == 0f && e.time == 0f && dt > 0f) Fire(e);
				var wrap = s.wrapMode;
				if (s.time >= len)
				{
					if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong) s.time = len > 0f ? s.time % len : 0f;
					else if (wrap == WrapMode.ClampForever) s.time = len;
					else { Apply(s.clip, len); s._enabled = false; s.time = 0f; continue; }
				}
				Apply(s.clip, wrap == WrapMode.PingPong && len > 0f ? Mathf.PingPong(before + dt * s.speed, len) : s.time);
			}
			if (_queue.Count > 0 && !isPlaying) { var next = _queue[0]; _queue.RemoveAt(0); Play(next.name); }
		}

		void Fire(AnimationEvent e)
		{
			bool any = false;
			foreach (var c in gameObject.GetComponents<MonoBehaviour>())
			{
				var m = EngineLoop.FindMethod(c.GetType(), e.functionName, true);
				if (m == null) continue;
				any = true;
				var t = m.GetParameters().FirstOrDefault()?.ParameterType;
				EngineLoop.Call(c, m, t == typeof(AnimationEvent) ? e : t == typeof(string) ? e.stringParameter : t == typeof(float) ? e.floatParameter : t == typeof(int) || t?.IsEnum == true ? e.intParameter : (object)e.objectReferenceParameter);
			}
			if (!any && e.messageOptions == SendMessageOptions.RequireReceiver) Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver!");
		}

		void Apply(AnimationClip c, float t)
		{
			foreach (var (path, type, prop, curve) in c._curves)
			{
				var target = path == "" ? transform : transform.Find(path);
				if (target == null) continue;
				float v = curve.Evaluate(t);
				int dot = prop.LastIndexOf('.');
				string member = dot < 0 ? prop : prop.Substring(0, dot), axis = dot < 0 ? "" : prop.Substring(dot + 1);
				if (type == typeof(Transform))
				{
					if (member.EndsWith("LocalPosition") || member == "localPosition") target.localPosition = Set(target.localPosition, axis, v);
					else if (member.EndsWith("LocalScale") || member == "localScale") target.localScale = Set(target.localScale, axis, v);
					else if (member.Contains("ocalEuler")) target.localEulerAngles = Set(target.localEulerAngles, axis, v);
					continue;
				}
				var comp = type == typeof(GameObject) ? null : target.GetComponent(type);
				if (type == typeof(GameObject) && member == "m_IsActive") { target.gameObject.SetActive(v > 0.5f); continue; }
				if (comp == null) continue;
				var f = type.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				var p = f == null ? type.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
				var cur = f != null ? f.GetValue(comp) : p?.GetValue(comp);
				object nv = cur switch
				{
					float _ => v, bool _ => v > 0.5f, int _ => (int)v,
					Vector3 x => Set(x, axis, v), Color col => SetColor(col, axis, v), _ => null
				};
				if (nv == null) continue;
				if (f != null) f.SetValue(comp, nv); else p.SetValue(comp, nv);
			}
		}

		static Vector3 Set(Vector3 x, string axis, float v) { x["xyz".IndexOf(axis) is var i && i >= 0 ? i : 0] = v; return x; }
		static Color SetColor(Color c, string axis, float v) { c["rgba".IndexOf(axis) is var i && i >= 0 ? i : 3] = v; return c; }
	}

	public sealed class AudioClip : Object
	{
		float[] _data = new float[0];
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public bool isReadyToPlay => true;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
		public bool GetData(float[] data, int offsetSamples) { Array.Copy(_data, offsetSamples * channels, data, 0, Math.Min(data.Length, _data.Length - offsetSamples * channels)); return true; }
		public bool SetData(float[] data, int offsetSamples) { Array.Copy(data, 0, _data, offsetSamples * channels, Math.Min(data.Length, _data.Length - offsetSamples * channels)); return true; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool _playing, _paused;
		[NonSerialized] float _delay;
		[NonSerialized] readonly List<float> _shots = new List<float>();
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public bool ignoreListenerPause { get; set; }
		public float time { get; set; }
		public int timeSamples { get => clip == null ? 0 : (int)(time * clip.frequency); set => time = clip == null ? 0f : (float)value / clip.frequency; }
		public bool isPlaying => (_playing && !_paused) || _shots.Count > 0;
		public void Play() { if (clip == null) return; time = 0f; _delay = 0f; _playing = true; _paused = false; }
		public void Play(ulong delay) { Play(); _delay = delay / 44100f; }
		public void PlayDelayed(float delay) { Play(); _delay = delay; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (clip != null) _shots.Add(clip.length); }
		public void Stop() { _playing = false; _paused = false; time = 0f; _shots.Clear(); }
		public void Pause() => _paused = true;
		public void UnPause() => _paused = false;
		internal override void OnEngineEnable() { if (playOnAwake) Play(); }
		internal override void OnEngineDisable() => Stop();
		internal override void Tick(float scaled)
		{
			if (AudioListener.pause && !ignoreListenerPause) return;
			float dt = Time.unscaledDeltaTime * pitch;
			for (int i = _shots.Count - 1; i >= 0; i--) if ((_shots[i] -= dt) <= 0f) _shots.RemoveAt(i);
			if (!_playing || _paused || clip == null) return;
			if (_delay > 0f) { _delay -= dt; return; }
			time += dt;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else { _playing = false; time = 0f; }
		}
	}
}
