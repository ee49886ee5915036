using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Layered game time: each layer has its own time scale on top of the global Time.timeScale, so the
// game can slow or stop one layer, or all time but the clocks that ignore global time.
public static class TimeManager
{
	public enum Layer
	{
		Default,
		UI
	}

	private static readonly Dictionary<Layer, float> _timeScales = new Dictionary<Layer, float>();

	public static float GetTimeScale(Layer layer) => _timeScales.TryGetValue(layer, out float scale) ? scale : 1f;

	public static void SetTimeScale(Layer layer, float scale)
	{
		_timeScales[layer] = scale;
	}

	public static class Delta
	{
		public static float GetDelta(Layer layer, bool ignoreGlobalTime)
		{
			return (ignoreGlobalTime ? Time.unscaledDeltaTime : Time.deltaTime) * GetTimeScale(layer);
		}
	}

	public static Coroutine WaitForSeconds(MonoBehaviour behaviour, float seconds, Layer layer, bool ignoreGlobalTime)
	{
		return behaviour.StartCoroutine(waitForSeconds_cr(seconds, layer, ignoreGlobalTime));
	}

	private static IEnumerator waitForSeconds_cr(float seconds, Layer layer, bool ignoreGlobalTime)
	{
		for (float t = 0f; t < seconds; t += Delta.GetDelta(layer, ignoreGlobalTime))
			yield return null;
	}
}
