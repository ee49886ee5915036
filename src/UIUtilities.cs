/*
 * Extension and coroutine helpers for Unity UI. They tween a graphic's colour and scale, map a
 * rect's corners into another transform's space, and use that mapping to turn a scroll distance
 * into a ScrollRect normalized position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class UIUtilities
{
    /// <summary>
    /// A shared buffer for GetWorldCorners, reused by every call to avoid allocating an array.
    /// </summary>
    static Vector3[] corners = new Vector3[4];

    public static IEnumerator coroutine_ChangeColourAndScale(Transform transform, Graphic graphic, Color targetColour, Vector3 hoverScale, System.Action onComplete = null)
    {
        var startColour = graphic.color;
        var startScale = transform.localScale;
        // t grows by four times the frame time, so the tween lasts about 0.25 s; the lines after
        // the loop snap to the exact targets, which the loop never reaches.
        for (float t = 0; t < 1.0f; t = t + (Time.deltaTime * 4))
        {
            graphic.color = Color.Lerp(startColour, targetColour, t);
            transform.localScale = Vector3.Lerp(startScale, hoverScale, t);
            yield return null;
        }

        transform.localScale = hoverScale;
        graphic.color = targetColour;
        onComplete?.Invoke();
    }

    public static Bounds TransformBoundsTo(this RectTransform source, Transform target)
    {
        // A null source returns an empty Bounds at the origin.
        var bounds = new Bounds();

        if (source != null)
        {
            source.GetWorldCorners(corners);

            var vmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var vmax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            var matrix = target.worldToLocalMatrix;
            for (int i = 0; i < 4; i++)
            {
                var v = matrix.MultiplyPoint3x4(corners[i]);
                vmin = Vector3.Min(v, vmin);
                vmax = Vector3.Max(v, vmax);
            }

            // The result is the axis-aligned box around all four corners in the target's local
            // space, so a rotated source gives a larger box.
            bounds = new Bounds(vmin, Vector3.zero);
            bounds.Encapsulate(vmax);
        }

        return bounds;
    }

    public static float NormalizeScrollDistance(this ScrollRect scrollRect, int axis, float distance)
    {
        var viewport = scrollRect.viewport;

        var viewRect = viewport != null ? viewport : scrollRect.GetComponent<RectTransform>();
        var viewBounds = new Bounds(viewRect.rect.center, viewRect.rect.size);
        var content = scrollRect.content;
        var contentBounds = content != null ? content.TransformBoundsTo(viewRect) : new Bounds();

        var contentSize = contentBounds.size[axis];
        var viewSize = viewBounds.size[axis];
        // hidden is the scrollable length: content 1000 and view 400 leave 600, so a distance of
        // 150 maps to 0.25.
        float hidden = contentSize - viewSize;
        if (hidden <= 0)
            return 0;
        return distance / hidden;
    }

    public static void ScrollToCeneter(this ScrollRect scrollRect, RectTransform target)
    {
        var viewport = scrollRect.viewport;

        var viewRect = viewport != null ? viewport : scrollRect.GetComponent<RectTransform>();
        var viewBounds = viewRect.rect;

        var targetBounds = target.TransformBoundsTo(viewRect);

        // Positive when the target sits below the view centre, since UI y grows upward.
        var difference = viewBounds.center.y - targetBounds.center.y;

        var normalizedDifference = scrollRect.NormalizeScrollDistance(1, difference);

        var position = scrollRect.verticalNormalizedPosition;
        // Vertical normalized position is 1 at the top, so a target 150 below centre with 600
        // hidden lowers it by 0.25; clamping keeps it inside the content.
        position -= normalizedDifference;
        scrollRect.verticalNormalizedPosition = Mathf.Clamp(position, 0, 1);
    }
}
