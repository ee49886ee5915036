// Stand-in for the Unity engine (UnityEngine): Animator/Animation that store parameters and report state as set, and a ParticleSystem that holds its values; nothing is animated or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class AnimationClip : Object
	{
		/// <summary>
		/// length and isLooping can be set here; in Unity both are read-only and come from the
		/// clip's keys and settings.
		/// </summary>
		[field: SerializeField] public float length { get; set; }
		[field: SerializeField] public bool isLooping { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal string _name;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public bool IsName(string name) => _name != null && (name == _name || name.EndsWith("." + _name));
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _params = new Dictionary<string, object>();
		readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();
		[field: SerializeField] public float speed { get; set; } = 1;
		[field: SerializeField] public AnimatorUpdateMode updateMode { get; set; }

		/// <summary>
		/// Any parameter name is stored, even one the controller does not define; Unity logs a
		/// warning for an unknown parameter and changes nothing. Nothing here reads these values
		/// back, and a trigger stays true because it is never consumed.
		/// </summary>
		public void SetBool(string name, bool value) => _params[name] = value;
		public void SetFloat(string name, float value) => _params[name] = value;
		public void SetInteger(string name, int value) => _params[name] = value;
		public void SetTrigger(string name) => _params[name] = true;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int l = Math.Max(0, layer);
			float t = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
			// Every state gets length 1 and speed 1 whatever its clip, unlike Unity, which takes
			// them from the state, so in this stub Update adds deltaTime times Animator.speed to
			// normalizedTime.
			_states[l] = new AnimatorStateInfo { _name = stateName, normalizedTime = t, length = 1, speed = 1 };
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _states.TryGetValue(layerIndex, out var s) ? s : default;
		public void Update(float deltaTime)
		{
			foreach (int l in new List<int>(_states.Keys))
			{
				var s = _states[l];
				if (s.length > 0) s.normalizedTime += deltaTime * speed / s.length;
				_states[l] = s;
			}
		}
		/// <summary>
		/// Empty in this stub; in Unity this leaves the recorder's playback mode.
		/// </summary>
		public void StopPlayback() { }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
		[NonSerialized] AnimationClip _playing;
		[NonSerialized] float _startTime;
		[field: SerializeField] public AnimationClip clip { get; set; }
		[field: SerializeField] public bool playAutomatically { get; set; } = true;
		public bool isPlaying => _playing != null && (_playing.isLooping || Time.time - _startTime < _playing.length);
		public void AddClip(AnimationClip clip, string newName) { if (clip != null) _clips[newName] = clip; }
		public AnimationClip GetClip(string name) => _clips.TryGetValue(name, out var c) ? c : null;
		public bool Play(string animation) => Start(GetClip(animation));
		bool Start(AnimationClip c)
		{
			if (c == null) return false;
			_playing = c; _startTime = Time.time;
			return true;
		}
		public void Stop() => _playing = null;
	}

	public struct MinMaxCurve
	{
		public float constant { get => constantMax; set { constantMin = constantMax = value; } }
		public float constantMin { get; set; }
		public float constantMax { get; set; }
		public MinMaxCurve(float constant) : this() { this.constant = constant; }
		public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
	}

	public class ParticleSystem : Component
	{
		float _duration = 5;
		bool _loop = true;
		MinMaxCurve _startLifetime = 5;

		public struct MainModule
		{
			readonly ParticleSystem _s;
			internal MainModule(ParticleSystem s) { _s = s; }
			public float duration { get => _s._duration; set => _s._duration = value; }
			public bool loop { get => _s._loop; set => _s._loop = value; }
			public MinMaxCurve startLifetime { get => _s._startLifetime; set => _s._startLifetime = value; }
		}

		public MainModule main => new MainModule(this);
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public float time { get; set; }
		[field: SerializeField] public bool useAutoRandomSeed { get; set; } = true;
		[field: SerializeField] public uint randomSeed { get; set; }

		public void Play() => Play(true);
		public void Play(bool withChildren) { isPlaying = true; isPaused = false; }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { isPlaying = false; isPaused = false; time = 0; }
		public void Pause() => Pause(true);
		public void Pause(bool withChildren) { if (isPlaying) { isPlaying = false; isPaused = true; } }
		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
		{
			time = restart ? t : time + t;
			isPlaying = false; isPaused = true;
		}
	}
}
