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
		return behaviour.StartCoroutine(runDelayed_cr(action, delay));
	}

	public static Coroutine RunDelayedOneFrame(this MonoBehaviour behaviour, Action action)
	{
		return behaviour.StartCoroutine(runDelayedOneFrame_cr(action));
	}

	private static IEnumerator runDelayed_cr(Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	private static IEnumerator runDelayedOneFrame_cr(Action action)
	{
		yield return null;
		action();
	}
}
