/*
 * A camera rig for each scene that frames CameraRegions. Set moves the rig to the region's centre
 * and fits the view by orthographic size, or, for a perspective camera, by the camera's distance
 * along the rig's z axis. Lerp and Approach blend two regions through CameraRegion.Lerp and apply
 * the result with Set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class LevelCamera : AbstractMonoBehaviour
{
    private static LevelCamera _instance;

    [SerializeField] private LevelCameraCamera _camera;
    [SerializeField] private Physics2DRaycaster _raycaster2D;

    public static LevelCamera Instance
    {
        get
        {
            // A search fills the instance when it is asked for before any LevelCamera has woken.
            if (_instance == null)
                _instance = FindObjectOfType<LevelCamera>();
            return _instance;
        }
    }

    public Camera Camera => _camera.Camera;
    public Physics2DRaycaster Raycaster2D => _raycaster2D;
    public CameraRegion CurrentRegion { get; private set; }

    // The camera sits on the rig's z axis, this far in front of the plane the rig frames.
    public float DistanceZoom
    {
        get { return -Camera.transform.localPosition.z; }
        set { Camera.transform.SetLocalPosition(z: -value); }
    }

    protected override void Awake()
    {
        base.Awake();

        // The first camera to wake stays the instance. OnDestroy clears it only for itself, so a
        // later lookup searches again.
        if (_instance == null)
            _instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_instance == this)
            _instance = null;
    }

    public void Set(CameraRegion region)
    {
        CurrentRegion = region;
        transform.position = region.Center;

        if (Camera.orthographic)
            Camera.orthographicSize = region.OrthographicSize;
        else
            DistanceZoom = -region.GetPerspectiveDistance(Camera);
    }

    // Waits a frame, so the region's own component has placed it.
    public void SetDelayed(CameraRegion region)
    {
        StartCoroutine(coroutine_SetDelayed(region));
    }

    private IEnumerator coroutine_SetDelayed(CameraRegion region)
    {
        yield return null;
        Set(region);
    }

    public void Lerp(CameraRegion from, CameraRegion to, float t)
    {
        Set(CameraRegion.Lerp(from, to, t));
    }

    /// <summary>
    /// Blends from the region set last, so repeated calls each start from where the previous call
    /// left the camera.
    /// </summary>
    public void Approach(CameraRegion region, float amount)
    {
        Lerp(CurrentRegion, region, amount);
    }

    public void SetBackgroundColor(Color color)
    {
        Camera.backgroundColor = color;
    }
}
