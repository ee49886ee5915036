/*
 * Extension helpers for transforms: partial setters, resets, a plane along a local axis, child
 * clean-up, copying of rect layout and a scale tween. Each partial setter rebuilds the whole
 * vector from the current value through Nullable3 and assigns it back in a single write.
 */
using System.Collections;
using UnityEngine;

// Setters that change only the components given: a component left null keeps its current value.
public static class TransformExtensions
{
    #region Setters
    public static void SetPosition(this Transform transform, float? x = null, float? y = null, float? z = null, bool local = false)
    {
        // local routes to SetLocalPosition, so both spaces follow the same rule for null
        // components.
        if (local)
            transform.SetLocalPosition(x, y, z);
        else
            transform.position = new Nullable3(x, y, z).Resolve(transform.position);
    }

    public static void SetLocalPosition(this Transform transform, float? x = null, float? y = null, float? z = null)
    {
        transform.localPosition = new Nullable3(x, y, z).Resolve(transform.localPosition);
    }

    public static void SetScale(this Transform transform, float? x = null, float? y = null, float? z = null)
    {
        transform.localScale = new Nullable3(x, y, z).Resolve(transform.localScale);
    }

    public static void SetEulerAngles(this Transform transform, float? x = null, float? y = null, float? z = null)
    {
        // Angles read back from a rotation are normalized. A component left unchanged may
        // therefore differ from what was set earlier; for example, -90 comes back as 270.
        transform.eulerAngles = new Nullable3(x, y, z).Resolve(transform.eulerAngles);
    }

    public static void SetLocalEulerAngles(this Transform transform, float? x = null, float? y = null, float? z = null)
    {
        transform.localEulerAngles = new Nullable3(x, y, z).Resolve(transform.localEulerAngles);
    }

    public static void SetRotation(this Transform transform, Quaternion rotation)
    {
        transform.rotation = rotation;
    }

    public static void AddPosition(this Transform transform, float x = 0f, float y = 0f, float z = 0f)
    {
        transform.position += new Vector3(x, y, z);
    }

    public static void ResetLocalTransforms(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    public static void ResetScale(this Transform transform)
    {
        transform.localScale = Vector3.one;
    }
    #endregion

    // The plane through the transform's position that is normal to its given local axis.
    public static Plane GetAxisPlane(this Transform transform, Axis axis)
    {
        // Any axis other than X or Y gives the forward (Z) axis.
        Vector3 normal = axis == Axis.X ? transform.right : axis == Axis.Y ? transform.up : transform.forward;
        return new Plane(normal, transform.position);
    }

    // Inactive children stay: callers hide the children they keep, such as templates and headers.
    public static void DestroyChildren(this Transform transform)
    {
        // Destroy waits until the end of the frame, so the destroyed children still count in
        // childCount during this frame.
        foreach (Transform child in transform)
            if (child.gameObject.activeSelf)
                Object.Destroy(child.gameObject);
    }

    // Takes over the other rect transform's layout: anchors, pivot, size, position, rotation, scale.
    public static void Copy(this RectTransform rectTransform, RectTransform other)
    {
        rectTransform.anchorMin = other.anchorMin;
        rectTransform.anchorMax = other.anchorMax;
        rectTransform.pivot = other.pivot;
        rectTransform.sizeDelta = other.sizeDelta;
        // sizeDelta gives the same size only when the anchors match, which the first two
        // assignments ensure. anchoredPosition3D also carries the local z.
        rectTransform.anchoredPosition3D = other.anchoredPosition3D;
        rectTransform.localRotation = other.localRotation;
        rectTransform.localScale = other.localScale;
    }

    public static IEnumerator tweenScale_cr(this Transform transform, Vector3 start, Vector3 end, float time, Easing.Type ease)
    {
        // Only forwards to Easing. The caller must run the returned enumerator as a coroutine.
        return Easing.tweenScale_cr(transform, start, end, time, ease);
    }
}
