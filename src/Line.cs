using UnityEngine;

public static class Line
{
    // The point on the segment from start to end that is nearest to the given point.
    public static Vector3 NearestPoint(Vector3 start, Vector3 end, Vector3 point)
    {
        Vector3 direction = end - start;
        float lengthSquared = Vector3.Dot(direction, direction);
        if (lengthSquared <= 0f)
            return start;
        return start + direction * Mathf.Clamp01(Vector3.Dot(point - start, direction) / lengthSquared);
    }
}
