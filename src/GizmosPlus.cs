using UnityEngine;

// Dashed and dotted gizmo lines, made of short Gizmos.DrawLine segments.
public static class GizmosPlus
{
    // Dashes of the given length, with gaps of the same length.
    public static void DrawLineDashed(Vector3 start, Vector3 end, float dashLength)
    {
        DrawSegments(start, end, dashLength, dashLength * 2f);
    }

    public static void DrawLineDashed(Vector3[] points, float dashLength)
    {
        for (int i = 1; i < points.Length; i++)
            DrawLineDashed(points[i - 1], points[i], dashLength);
    }

    // Dots of the given size, one every spacing.
    public static void DrawLineDotted(Vector3 start, Vector3 end, float dotSize, float spacing)
    {
        DrawSegments(start, end, dotSize, spacing);
    }

    private static void DrawSegments(Vector3 start, Vector3 end, float segmentLength, float step)
    {
        float length = Vector3.Distance(start, end);
        if (length <= 0f || step <= 0f)
            return;
        Vector3 direction = (end - start) / length;
        for (float d = 0f; d < length; d += step)
            Gizmos.DrawLine(start + direction * d, start + direction * Mathf.Min(d + segmentLength, length));
    }
}
