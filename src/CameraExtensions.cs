using UnityEngine;

public static class CameraExtensions
{
    // Half the width of an orthographic camera's view, as orthographicSize is half its height.
    public static float GetOrthographicWidth(this Camera camera)
    {
        return camera.orthographicSize * camera.aspect;
    }

    // The height of a perspective camera's view at the given distance.
    public static float GetFrustumHeight(this Camera camera, float distance)
    {
        return 2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }

    // The distance at which a perspective camera's view is the given height.
    public static float GetDistance(this Camera camera, float frustumHeight)
    {
        return frustumHeight * 0.5f / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }
}
