/*
 * Easing curves, and the coroutines that tween values with them. Curve maps linear progress onto
 * eased progress, and Ease, Vector2Ease and Vector3Ease scale that result onto a range without
 * clamping. As a result, curves that overshoot carry values past the end. Every tween comes down
 * to tweenValue_cr, which advances progress by the time layer's delta each frame. Transform tweens
 * drive it from 0 to 1 and lerp or slerp between their endpoints in its callback.
 */
using System;
using System.Collections;
using UnityEngine;

public static class Easing
{
    /// <summary>
    /// Each name selects a case in Curve. ExpoOut and ExponentialOut share one formula, and Linear,
    /// like any value without a case, leaves progress unchanged.
    /// </summary>
    public enum Type
    {
        Linear,
        QuadIn,
        QuadOut,
        QuadInOut,
        CubicIn,
        CubicOut,
        CubicInOut,
        QuartOut,
        QuartInOut,
        QuintIn,
        SineIn,
        SineOut,
        SineInOut,
        HalfSineOut,
        HalfSineInOut,
        ExpoOut,
        ExpoInOut,
        ExponentialIn,
        ExponentialOut,
        ElasticIn,
        ElasticOut,
        BackIn,
        BackOut,
        BounceOut
    }

    public delegate void UpdateHandler(float value);

    /// <summary>
    /// Sets how far the Back curves pass their ends: BackIn at t = 0.5 gives 0.25 * (2.70158 * 0.5
    /// - 1.70158), about -0.088, which is below the start.
    /// </summary>
    private const float BACK = 1.70158f;
    private const float ELASTIC = 2f * Mathf.PI / 3f;

    #region Curves
    /// <summary>
    /// The result is not clamped: QuadOut at t = 0.5 between 10 and 20 gives 10 + 10 * 0.75 = 17.5,
    /// while BackOut near its peak lands above 20.
    /// </summary>
    public static float Ease(Type type, float start, float end, float t)
    {
        return start + (end - start) * Curve(type, t);
    }

    public static Vector2 Vector2Ease(Type type, Vector2 start, Vector2 end, float t)
    {
        return Vector2.LerpUnclamped(start, end, Curve(type, t));
    }

    public static Vector3 Vector3Ease(Type type, Vector3 start, Vector3 end, float t)
    {
        return Vector3.LerpUnclamped(start, end, Curve(type, t));
    }

    /// <summary>
    /// Uses its own formula instead of Curve: t = 0.5 gives 1 + (-0.5)^5 = 0.96875 of the way.
    /// </summary>
    public static float EaseOutQuint(float start, float end, float t) => start + (end - start) * (1f + Mathf.Pow(t - 1f, 5f));
    public static float EaseOutSine(float start, float end, float t) => Ease(Type.SineOut, start, end, t);
    public static float EaseInSine(float start, float end, float t) => Ease(Type.SineIn, start, end, t);
    public static float EaseOutQuad(float start, float end, float t) => Ease(Type.QuadOut, start, end, t);

    // Maps linear progress t (0 at the start, 1 at the end) onto the curve of the ease type.
    private static float Curve(Type type, float t)
    {
        // u measures progress back from the end, so the out halves mirror the in halves. QuadInOut
        // at t = 0.75 gives u = -0.25, and 1 - 2 * 0.0625 = 0.875.
        float u = t - 1f;
        switch (type)
        {
            case Type.QuadIn: return t * t;
            case Type.QuadOut: return t * (2f - t);
            case Type.QuadInOut: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
            case Type.CubicIn: return t * t * t;
            case Type.CubicOut: return u * u * u + 1f;
            case Type.CubicInOut: return t < 0.5f ? 4f * t * t * t : 1f + 4f * u * u * u;
            case Type.QuartOut: return 1f - u * u * u * u;
            case Type.QuartInOut: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * u * u * u * u;
            case Type.QuintIn: return t * t * t * t * t;
            case Type.SineIn: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case Type.SineOut: return Mathf.Sin(t * Mathf.PI * 0.5f);
            case Type.SineInOut: return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
            // The half sine curves sit halfway between linear and their sine curve.
            case Type.HalfSineOut: return 0.5f * (t + Mathf.Sin(t * Mathf.PI * 0.5f));
            case Type.HalfSineInOut: return 0.5f * (t + 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI));
            case Type.ExpoOut:
            // Pinned to exactly 1 at the end, because 1 - 2^-10 on its own stops at about 0.999.
            case Type.ExponentialOut: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case Type.ExponentialIn: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
            case Type.ExpoInOut:
                // The ends are pinned to 0 and 1 because the exponentials never reach them
                // exactly. At t = 0.5 both halves give 0.5, so the curve has no jump.
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * t);
            // For t at or past either end, t passes through unchanged, so the curve lands exactly
            // on 0 and 1.
            case Type.ElasticIn: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * ELASTIC);
            case Type.ElasticOut: return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * ELASTIC) + 1f;
            case Type.BackIn: return t * t * ((BACK + 1f) * t - BACK);
            case Type.BackOut: return 1f + u * u * ((BACK + 1f) * u + BACK);
            // Four parabolic arcs, each meeting 1 at its edges and dipping to 0.75, 0.9375 and
            // 0.984375. The compound assignment shifts t before the second factor reads it, so t =
            // 0.5 becomes about -0.045 and the result is about 0.766.
            case Type.BounceOut:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
            default: return t;
        }
    }
    #endregion

    #region Tweens
    // Tweens started here, without a behaviour, run on the shared CoroutineRunner.
    public static Coroutine TweenValue(float start, float end, float duration, Type traversalType, UpdateHandler func, Action doneCallback = null)
    {
        // Only StopCoroutine on CoroutineRunner.Instance stops this handle; calling it on another
        // behaviour has no effect.
        return CoroutineRunner.Instance.StartCoroutine(tweenValue_cr(start, end, duration, traversalType, func, doneCallback));
    }

    public static Coroutine TweenPosition(Transform transform, Nullable3 start, Nullable3 end, float time, Type ease = Type.Linear, UpdateHandler onUpdate = null, Action onComplete = null)
    {
        return CoroutineRunner.Instance.StartCoroutine(tweenPosition_cr(transform, false, start, end, time, ease, onUpdate, onComplete));
    }

    public static Coroutine TweenLocalPosition(Transform transform, Nullable3 start, Nullable3 end, float time, Type ease = Type.Linear, UpdateHandler onUpdate = null, Action onComplete = null)
    {
        return CoroutineRunner.Instance.StartCoroutine(tweenPosition_cr(transform, true, start, end, time, ease, onUpdate, onComplete));
    }

    /// <summary>
    /// A null or destroyed behaviour compares equal to null, so the tween then runs on the shared
    /// runner.
    /// </summary>
    public static Coroutine TweenLocalPosition(Transform transform, Nullable3 start, Nullable3 end, float time, Type ease, UpdateHandler onUpdate, Action onComplete, TimeManager.Layer layer, bool ignoreGlobalTime, MonoBehaviour behaviour)
    {
        IEnumerator tween = coroutine_TweenVector3(() => transform.localPosition, v => transform.localPosition = v, start, end, time, ease, layer, ignoreGlobalTime, onUpdate, onComplete);
        return (behaviour != null ? behaviour : CoroutineRunner.Instance).StartCoroutine(tween);
    }

    public static Coroutine TweenScale(Transform transform, Vector3 from, Vector3 to, float duration, Type type, UpdateHandler updateCallback = null, Action doneCallback = null)
    {
        return CoroutineRunner.Instance.StartCoroutine(coroutine_TweenVector3(() => transform.localScale, v => transform.localScale = v, from, to, duration, type, TimeManager.Layer.Default, false, updateCallback, doneCallback));
    }

    public static Coroutine TweenLocalRotation(Transform transform, Quaternion start, Quaternion end, float time, Type ease, UpdateHandler onUpdate = null, Action onComplete = null)
    {
        return CoroutineRunner.Instance.StartCoroutine(coroutine_TweenRotation(transform, true, start, end, time, ease, TimeManager.Layer.Default, false, onUpdate, onComplete));
    }

    /// <summary>
    /// Eases from 0 to 1 and lerps without clamping, so func sees the overshoot of Back or Elastic
    /// types and is last called with end exactly.
    /// </summary>
    public static Coroutine TweenVector3(Vector3 start, Vector3 end, float time, Type ease, Action<Vector3> func, Action onComplete = null)
    {
        return TweenValue(0f, 1f, time, ease, t => func(Vector3.LerpUnclamped(start, end, t)), onComplete);
    }
    #endregion

    #region Coroutines
    public static IEnumerator tweenValue_cr(float start, float end, float time, Type traversalType, UpdateHandler func, Action onComplete = null)
    {
        return tweenValue_cr(start, end, time, traversalType, func, TimeManager.Layer.Default, false, onComplete);
    }

    // Calls func with the eased value every frame, starting at once with the start value, and with
    // the end value once the time has run out on the layer's clock.
    public static IEnumerator tweenValue_cr(float start, float end, float time, Type traversalType, UpdateHandler func, TimeManager.Layer layer, bool ignoreGlobalTime, Action onComplete = null)
    {
        // Progress advances by the layer's delta after each yield. With a time of 1 and a steady
        // delta of 0.25, func gets the eases of 0, 0.25, 0.5 and 0.75 on four frames, then end on
        // the fifth. A time of zero or less skips the loop entirely.
        for (float t = 0f; t < time; t += TimeManager.Delta.GetDelta(layer, ignoreGlobalTime))
        {
            func?.Invoke(Ease(traversalType, start, end, t / time));
            yield return null;
        }
        // The last call passes end itself rather than an eased value, so every type finishes
        // exactly on end before onComplete runs.
        func?.Invoke(end);
        onComplete?.Invoke();
    }

    // The update handler of the transform tweens receives the eased progress from 0 to 1.
    public static IEnumerator tweenPosition_cr(Transform transform, bool local, Nullable3 start, Nullable3 end, float time, Type ease = Type.Linear, UpdateHandler onUpdate = null, Action onComplete = null)
    {
        if (local)
            return coroutine_TweenVector3(() => transform.localPosition, v => transform.localPosition = v, start, end, time, ease, TimeManager.Layer.Default, false, onUpdate, onComplete);
        return coroutine_TweenVector3(() => transform.position, v => transform.position = v, start, end, time, ease, TimeManager.Layer.Default, false, onUpdate, onComplete);
    }

    public static IEnumerator tweenScale_cr(Transform transform, Vector3 start, Vector3 end, float time, Type ease, UpdateHandler onUpdate = null, Action onComplete = null)
    {
        return coroutine_TweenVector3(() => transform.localScale, v => transform.localScale = v, start, end, time, ease, TimeManager.Layer.Default, false, onUpdate, onComplete);
    }

    // Missing start components are read when the tween starts; a component missing from both start
    // and end is left as it is on every frame.
    internal static IEnumerator coroutine_TweenVector3(Func<Vector3> get, Action<Vector3> set, Nullable3 start, Nullable3 end, float time, Type ease, TimeManager.Layer layer, bool ignoreGlobalTime, UpdateHandler onUpdate, Action onComplete)
    {
        // This runs on the first step, which StartCoroutine takes at once. end is resolved against
        // the resolved start, not against the live value.
        Vector3 from = start.Resolve(get());
        Vector3 to = end.Resolve(from);
        IEnumerator tween = tweenValue_cr(0f, 1f, time, ease, t =>
        {
            Vector3 current = get();
            Vector3 value = Vector3.LerpUnclamped(from, to, t);
            set(new Vector3(start.x == null && end.x == null ? current.x : value.x, start.y == null && end.y == null ? current.y : value.y, start.z == null && end.z == null ? current.z : value.z));
            onUpdate?.Invoke(t);
        }, layer, ignoreGlobalTime, onComplete);
        // Yielding the inner iterator's values, rather than the iterator itself, keeps the tween
        // in one coroutine that advances on the same frames as tweenValue_cr.
        while (tween.MoveNext())
            yield return tween.Current;
    }

    /// <summary>
    /// Both rotations are fixed at the call and nothing is read from the transform. SlerpUnclamped
    /// carries eased values outside 0..1 past the end rotations.
    /// </summary>
    internal static IEnumerator coroutine_TweenRotation(Transform transform, bool local, Quaternion start, Quaternion end, float time, Type ease, TimeManager.Layer layer, bool ignoreGlobalTime, UpdateHandler onUpdate, Action onComplete)
    {
        return tweenValue_cr(0f, 1f, time, ease, t =>
        {
            Quaternion rotation = Quaternion.SlerpUnclamped(start, end, t);
            if (local)
                transform.localRotation = rotation;
            else
                transform.rotation = rotation;
            onUpdate?.Invoke(t);
        }, layer, ignoreGlobalTime, onComplete);
    }
    #endregion
}
