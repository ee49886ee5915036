/*
 * Transform tweens as extension methods on any component. Each one wraps one property of the
 * component's transform in a getter and a setter, or hands the transform to a rotation tween, and
 * starts the matching Easing coroutine on the behaviour that Host picks. The returned Coroutine
 * belongs to that host, so StopCoroutine has to be called on the same host to stop it. The layered
 * overloads choose the TimeManager layer and whether global time is ignored, and the default
 * overloads forward to them.
 */
using System;
using UnityEngine;

// Tweens of a component's transform. They run on the component itself when it is a MonoBehaviour,
// otherwise on the shared CoroutineRunner.
public static class ComponentExtensions
{
    #region Tweens on a time layer
    /// <summary>
    /// The getter and setter lambdas let coroutine_TweenVector3 read the live position each frame
    /// for axes the tween leaves alone, and read start values that were left null.
    /// </summary>
    public static Coroutine TweenPosition(this Component component, Nullable3 start, Nullable3 end, float time, Easing.Type ease, TimeManager.Layer layer, bool ignoreGlobalTime, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        // The Transform is cached once, so the lambdas do not look up component.transform on every
        // frame.
        Transform t = component.transform;
        return Host(component).StartCoroutine(Easing.coroutine_TweenVector3(() => t.position, v => t.position = v, start, end, time, ease, layer, ignoreGlobalTime, onUpdateCallback, onCompleteCallback));
    }

    public static Coroutine TweenLocalPosition(this Component component, Nullable3 start, Nullable3 end, float time, Easing.Type ease, TimeManager.Layer layer, bool ignoreGlobalTime, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        Transform t = component.transform;
        return Host(component).StartCoroutine(Easing.coroutine_TweenVector3(() => t.localPosition, v => t.localPosition = v, start, end, time, ease, layer, ignoreGlobalTime, onUpdateCallback, onCompleteCallback));
    }

    /// <summary>
    /// Angles are lerped one component at a time, so a tween of y from 350 to 10 passes through 180
    /// at the halfway point and turns the long way round.
    /// </summary>
    public static Coroutine TweenEulerAngles(this Component component, Nullable3 start, Nullable3 end, float time, Easing.Type ease, TimeManager.Layer layer, bool ignoreGlobalTime, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        Transform t = component.transform;
        return Host(component).StartCoroutine(Easing.coroutine_TweenVector3(() => t.eulerAngles, v => t.eulerAngles = v, start, end, time, ease, layer, ignoreGlobalTime, onUpdateCallback, onCompleteCallback));
    }

    public static Coroutine TweenLocalEulerAngles(this Component component, Nullable3 start, Nullable3 end, float time, Easing.Type ease, TimeManager.Layer layer, bool ignoreGlobalTime, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        Transform t = component.transform;
        return Host(component).StartCoroutine(Easing.coroutine_TweenVector3(() => t.localEulerAngles, v => t.localEulerAngles = v, start, end, time, ease, layer, ignoreGlobalTime, onUpdateCallback, onCompleteCallback));
    }

    /// <summary>
    /// Scale is always local, because a transform's world scale cannot be written.
    /// </summary>
    public static Coroutine TweenScale(this Component component, Nullable3 start, Nullable3 end, float time, Easing.Type ease, TimeManager.Layer layer, bool ignoreGlobalTime, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        Transform t = component.transform;
        return Host(component).StartCoroutine(Easing.coroutine_TweenVector3(() => t.localScale, v => t.localScale = v, start, end, time, ease, layer, ignoreGlobalTime, onUpdateCallback, onCompleteCallback));
    }

    /// <summary>
    /// Rotations take whole quaternions, so no axis can be left out, and they are slerped rather
    /// than lerped angle by angle.
    /// </summary>
    public static Coroutine TweenRotation(this Component component, Quaternion start, Quaternion end, float time, Easing.Type ease, TimeManager.Layer layer, bool ignoreGlobalTime, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        return Host(component).StartCoroutine(Easing.coroutine_TweenRotation(component.transform, false, start, end, time, ease, layer, ignoreGlobalTime, onUpdateCallback, onCompleteCallback));
    }

    public static Coroutine TweenLocalRotation(this Component component, Quaternion start, Quaternion end, float time, Easing.Type ease, TimeManager.Layer layer, bool ignoreGlobalTime, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        return Host(component).StartCoroutine(Easing.coroutine_TweenRotation(component.transform, true, start, end, time, ease, layer, ignoreGlobalTime, onUpdateCallback, onCompleteCallback));
    }
    #endregion

    #region Tweens on the default time layer
    /// <summary>
    /// A call that gives only start, end, time and an ease resolves to these overloads, because the
    /// layered ones also need a layer and ignoreGlobalTime; they pass Layer.Default and false.
    /// </summary>
    public static Coroutine TweenPosition(this Component component, Nullable3 start, Nullable3 end, float time, Easing.Type ease = Easing.Type.Linear, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        return component.TweenPosition(start, end, time, ease, TimeManager.Layer.Default, false, onUpdateCallback, onCompleteCallback);
    }

    public static Coroutine TweenLocalPosition(this Component component, Nullable3 start, Nullable3 end, float time, Easing.Type ease = Easing.Type.Linear, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        return component.TweenLocalPosition(start, end, time, ease, TimeManager.Layer.Default, false, onUpdateCallback, onCompleteCallback);
    }

    public static Coroutine TweenLocalEulerAngles(this Component component, Nullable3 start, Nullable3 end, float time, Easing.Type ease = Easing.Type.Linear, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        return component.TweenLocalEulerAngles(start, end, time, ease, TimeManager.Layer.Default, false, onUpdateCallback, onCompleteCallback);
    }

    public static Coroutine TweenScale(this Component component, Nullable3 start, Nullable3 end, float time, Easing.Type ease = Easing.Type.Linear, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        return component.TweenScale(start, end, time, ease, TimeManager.Layer.Default, false, onUpdateCallback, onCompleteCallback);
    }

    public static Coroutine TweenLocalRotation(this Component component, Quaternion start, Quaternion end, float time, Easing.Type ease = Easing.Type.Linear, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
    {
        return component.TweenLocalRotation(start, end, time, ease, TimeManager.Layer.Default, false, onUpdateCallback, onCompleteCallback);
    }
    #endregion

    /// <summary>
    /// Unity's null check also treats a destroyed behaviour as null, so such a host falls back to
    /// the runner. Coroutines on the component stop when its object is deactivated or destroyed,
    /// while those on the runner survive scene loads.
    /// </summary>
    private static MonoBehaviour Host(Component component)
    {
        MonoBehaviour behaviour = component as MonoBehaviour;
        return behaviour != null ? behaviour : CoroutineRunner.Instance;
    }
}
