// Stand-in for the FMOD Studio API (namespace FMOD.Studio): buses keep volume per path, event instances keep parameters, playback state and timeline position; no sound.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
	public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

	public struct System
	{
		static readonly Dictionary<string, Bus.State> _buses = new Dictionary<string, Bus.State>();

		/// <summary>
		/// Any path gives a bus, made with volume 1 on first request and shared by later requests,
		/// where FMOD returns an error for a path that names no bus.
		/// </summary>
		public RESULT getBus(string path, out Bus bus)
		{
			if (!_buses.TryGetValue(path, out Bus.State state))
			{
				_buses[path] = state = new Bus.State();
			}
			bus = new Bus(state);
			return RESULT.OK;
		}
	}

	public struct Bus
	{
		internal class State
		{
			public float Volume = 1f;
		}

		readonly State _state;

		internal Bus(State state)
		{
			_state = state;
		}

		public RESULT setVolume(float volume)
		{
			if (_state == null) return RESULT.ERR_INVALID_HANDLE;
			_state.Volume = volume;
			return RESULT.OK;
		}

		public RESULT getVolume(out float volume, out float finalvolume)
		{
			volume = finalvolume = _state?.Volume ?? 0f;
			return _state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
	}

	public struct EventInstance
	{
		internal class State
		{
			public readonly string Path;
			public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
			public PLAYBACK_STATE Playback = PLAYBACK_STATE.STOPPED;
			public bool Released;
			public float Position;
			public float StartTime;

			public State(string path)
			{
				Path = path;
			}

			// Milliseconds of (unscaled) game time since start, as the timeline runs on while playing.
			public int Milliseconds => (int)(Playback == PLAYBACK_STATE.PLAYING ? Position + (Time.unscaledTime - StartTime) * 1000f : Position);
		}

		readonly State _state;

		internal EventInstance(string path)
		{
			_state = new State(path);
		}

		public bool isValid() => _state != null && !_state.Released;

		public RESULT start()
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			_state.Playback = PLAYBACK_STATE.PLAYING;
			_state.Position = 0f;
			_state.StartTime = Time.unscaledTime;
			return RESULT.OK;
		}

		/// <summary>
		/// The mode is ignored and playback goes straight to STOPPED, with none of the STOPPING
		/// phase or fade that FMOD has.
		/// </summary>
		public RESULT stop(STOP_MODE mode)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			_state.Position = _state.Milliseconds;
			_state.Playback = PLAYBACK_STATE.STOPPED;
			return RESULT.OK;
		}

		public RESULT release()
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			_state.Released = true;
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			state = isValid() ? _state.Playback : PLAYBACK_STATE.STOPPED;
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		public RESULT setParameterValue(string name, float value)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			_state.Parameters[name] = value;
			return RESULT.OK;
		}

		public RESULT getParameterValue(string name, out float value, out float finalvalue)
		{
			value = finalvalue = 0f;
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			_state.Parameters.TryGetValue(name, out value);
			finalvalue = value;
			return RESULT.OK;
		}

		public RESULT getTimelinePosition(out int position)
		{
			position = isValid() ? _state.Milliseconds : 0;
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}
	}
}
