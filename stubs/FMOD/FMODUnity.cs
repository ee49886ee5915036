// Stand-in for the FMOD Unity integration (namespace FMODUnity): RuntimeManager systems and the StudioEventEmitter component; no sound.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	public static class RuntimeManager
	{
		public static FMOD.Studio.System StudioSystem => new FMOD.Studio.System();
		public static FMOD.System LowlevelSystem => new FMOD.System();
	}

	public class ParamRef
	{
		public string Name;
		public float Value;
	}

	public class StudioEventEmitter : MonoBehaviour
	{
		public string Event = "";
		public bool AllowFadeout = true;
		public ParamRef[] Params = new ParamRef[0];
		EventInstance _instance;

		public EventInstance EventInstance => _instance;

		public void Play()
		{
			// Any Event string, even an empty one, gives an instance that starts, where FMOD
			// creates instances only for events found in its loaded banks.
			if (!_instance.isValid())
			{
				_instance = new EventInstance(Event);
			}
			foreach (ParamRef param in Params)
			{
				_instance.setParameterValue(param.Name, param.Value);
			}
			_instance.start();
		}

		public void Stop()
		{
			if (!_instance.isValid()) return;
			_instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
			_instance.release();
		}

		public bool IsPlaying()
		{
			_instance.getPlaybackState(out PLAYBACK_STATE state);
			return _instance.isValid() && state != PLAYBACK_STATE.STOPPED;
		}

		// Kept in Params too, so a value set before Play applies when the event starts.
		public void SetParameter(string name, float value)
		{
			ParamRef param = global::System.Array.Find(Params, p => p.Name == name);
			if (param == null)
			{
				param = new ParamRef { Name = name };
				List<ParamRef> list = new List<ParamRef>(Params) { param };
				Params = list.ToArray();
			}
			param.Value = value;
			_instance.setParameterValue(name, value);
		}

		void OnDestroy()
		{
			Stop();
		}
	}
}
