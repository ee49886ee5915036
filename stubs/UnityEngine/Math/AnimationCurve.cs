// Stand-in for the Unity engine (UnityEngine): AnimationCurve with Hermite evaluation between keyframes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	[Serializable]
	public struct Keyframe
	{
		/// <summary>
		/// There are no tangent weights or weighted mode, so every segment is plain Hermite.
		/// Unity's keyframes can also carry weighted tangents.
		/// </summary>
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> _keys = new List<Keyframe>();
		public WrapMode preWrapMode, postWrapMode;
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
		public Keyframe[] keys
		{
			get => _keys.ToArray();
			set { _keys.Clear(); if (value != null) _keys.AddRange(value); _keys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			// With equal times this stub builds two keys, so Evaluate returns v1. Unity's Linear
			// builds a single key and returns v0.
			float s = t1 == t0 ? 0 : (v1 - v0) / (t1 - t0);
			return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0));
		}

		public float Evaluate(float time)
		{
			int n = _keys.Count;
			if (n == 0) return 0;
			if (n == 1) return _keys[0].value;
			float start = _keys[0].time, end = _keys[n - 1].time, len = end - start;
			if (time < start) time = Wrap(preWrapMode, time - start, len) + start;
			else if (time > end) time = Wrap(postWrapMode, time - start, len) + start;
			int i = 1;
			while (i < n - 1 && _keys[i].time < time) i++;
			Keyframe a = _keys[i - 1], b = _keys[i];
			float dt = b.time - a.time;
			if (dt <= 0) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return time < b.time ? a.value : b.value;
			float s = Mathf.Clamp01((time - a.time) / dt), s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
		static float Wrap(WrapMode m, float t, float len) => len <= 0 ? 0 : m switch
		{
			WrapMode.Loop => Mathf.Repeat(t, len),
			WrapMode.PingPong => Mathf.PingPong(t, len),
			_ => Mathf.Clamp(t, 0, len)
		};
	}
}
