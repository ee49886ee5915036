using System.Collections;
using UnityEngine;

// Game time by layer: a layer's clock runs on the global Time.timeScale, or on unscaled time for the
// clocks that ignore global time.
public static class TimeManager
{
    public enum Layer
    {
        Default,
        UI
    }

    public static class Delta
    {
        public static float GetDelta(Layer layer, bool ignoreGlobalTime)
        {
            return ignoreGlobalTime ? Time.unscaledDeltaTime : Time.deltaTime;
        }
    }

    public static Coroutine WaitForSeconds(MonoBehaviour behaviour, float seconds, Layer layer, bool ignoreGlobalTime)
    {
        return behaviour.StartCoroutine(coroutine_WaitForSeconds(seconds, layer, ignoreGlobalTime));
    }

    private static IEnumerator coroutine_WaitForSeconds(float seconds, Layer layer, bool ignoreGlobalTime)
    {
        for (float t = 0f; t < seconds; t += Delta.GetDelta(layer, ignoreGlobalTime))
            yield return null;
    }
}
