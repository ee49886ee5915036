/*
 * Caches the Camera that RequireComponent guarantees on this object, fetching it on first access.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LevelCameraCamera : AbstractMonoBehaviour
{
    private Camera _camera;

    public Camera Camera
    {
        get
        {
            if (_camera == null)
                _camera = GetComponent<Camera>();
            return _camera;
        }
    }
}
