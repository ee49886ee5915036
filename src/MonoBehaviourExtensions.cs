/*
 * Starts tween and delayed-action coroutines on a given behaviour, so they run and stop with that
 * behaviour's GameObject. Each method returns the Coroutine, which can be passed to StopCoroutine
 * on the same behaviour.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    public static Coroutine TweenValue(this MonoBehaviour behaviour, float start, float end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback, TimeManager.Layer layer, bool ignoreGlobalTime, Action onCompleteCallback = null)
    {
        return behaviour.StartCoroutine(Easing.tweenValue_cr(start, end, time, ease, onUpdateCallback, layer, ignoreGlobalTime, onCompleteCallback));
    }

    public static Coroutine RunDelayed(this MonoBehaviour behaviour, Action action, float delay)
    {
        return behaviour.StartCoroutine(coroutine_RunDelayed(action, delay));
    }

    public static Coroutine RunDelayedOneFrame(this MonoBehaviour behaviour, Action action)
    {
        return behaviour.StartCoroutine(coroutine_RunDelayedOneFrame(action));
    }

    private static IEnumerator coroutine_RunDelayed(Action action, float delay)
    {
        // WaitForSeconds counts scaled time, so a time scale of zero holds the action back.
        yield return new WaitForSeconds(delay);
        action();
    }

    private static IEnumerator coroutine_RunDelayedOneFrame(Action action)
    {
        // Yielding null resumes on the next frame, after that frame's Update.
        yield return null;
        action();
    }
}
