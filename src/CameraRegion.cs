/*
 * Describes a rectangular area for a camera to frame. Its size is one of two serialized sizes,
 * chosen by GameCore.IsWideScreen, and it sits at Position plus a stored offset. Reading Center or
 * OrthographicSize recomputes that value, and Recalculate refreshes both at once. Static helpers
 * build new regions by growing one to enclose others or by interpolating two. DrawGizmos outlines
 * the area and dashed frames for other screen aspects.
 */
using UnityEngine;

[System.Serializable]
public class CameraRegion
{
	private const float ALPHA_PREVIEW = 0.5f;
	private const float ALPHA_PREVIEW_IOS = 1.0f;

	public static readonly Color GIZMO_COLOR = MoreColors.Gold;
	public static readonly Color GIZMO_COLOR_IOS = MoreColors.Teal;

    public static readonly Vector2 RESOLUTION_IPHONE_PORTRAIT = new Vector2(9.0f, 16.0f);
    public static readonly Vector2 RESOLUTION_IPHONE_LANDSCAPE = new Vector2(RESOLUTION_IPHONE_PORTRAIT.y, RESOLUTION_IPHONE_PORTRAIT.x);

    public static readonly Vector2 RESOLUTION_IPAD_PORTRAIT = new Vector2(3.0f, 4.0f);
    public static readonly Vector2 RESOLUTION_IPAD_LANDSCAPE = new Vector2(RESOLUTION_IPAD_PORTRAIT.y, RESOLUTION_IPAD_PORTRAIT.x);

	/// <summary>
	/// Portrait default of 0.5625 by 1, a 9:16 shape, used while GameCore.IsWideScreen is false.
	/// </summary>
	[SerializeField] private Vector2 _size = new Vector2(0.5625f, 1.0f);
	/// <summary>
	/// Reads and writes only the size for the current screen mode, so edits in one mode leave the
	/// other mode's size unchanged.
	/// </summary>
	public Vector2 Size
	{
		get
		{
			if (GameCore.IsWideScreen)
			{
				return _wideScreenSize;
			}
			return _size;
		}
		set
		{
			if (GameCore.IsWideScreen)
			{
				_wideScreenSize = value;
			}
			else
			{
				_size = value;
			}
		}
	}

	/// <summary>
	/// Landscape default of 1.7778 by 1, close to 16:9.
	/// </summary>
	[SerializeField] private Vector2 _wideScreenSize = new Vector2(1.7778f, 1.0f);

    private float _orthographicSize = 0.0f;
    public float OrthographicSize
    {
        get
        {
            RecalculateSize();

            return _orthographicSize;
        }
    }

    private Vector3 _position = Vector3.zero;
    public Vector3 Position
    {
        get { return _position; }
        set { _position = value; }
    }

    [SerializeField] private Vector2 _offset = Vector2.zero;
    /// <summary>
    /// Exposes the 2D offset as a Vector3; assigning a Vector3 keeps only x and y.
    /// </summary>
    public Vector3 Offset
    {
        get { return _offset; }
        set { _offset = value; }
    }

    private Vector3 _center = Vector3.zero;
    public Vector3 Center
    {
        get
        {
            RecalculatePosition();

            return _center;
        }
    }

    public Bounds Bounds
    {
        get { return new Bounds(Center, Size); }
    }

	public CameraRegion() {}
	public CameraRegion(CameraRegion original)
	{
		_size = original._size;
		_wideScreenSize = original._wideScreenSize;
		_offset = original._offset;

		_orthographicSize = original._orthographicSize;
		_position = original._position;
		_center = original._center;
	}

    public static CameraRegion Encapsulate(CameraRegion a, CameraRegion b)
    {
        // The clone keeps a's offset and the size for the inactive screen mode; only the active
        // mode's size is replaced below.
        CameraRegion result = a.MemberwiseClone() as CameraRegion;

        Bounds bounds = a.Bounds;
        bounds.Encapsulate(b.Bounds);

        // Backing Position off by the offset puts Center on the merged bounds' center.
        result.Position = bounds.center - result.Offset;
        result.Size = bounds.size;

        return result;

    }

    public static CameraRegion Encapsulate(CameraRegion[] regions)
    {
        if (regions == null || regions.Length == 0)
        {
            return null;
        }
        // A single region is returned as is, not copied, so changing the result changes the
        // caller's element.
        if (regions.Length == 1)
        {
            return regions[0];
        }

        CameraRegion result = regions[0];
        for (int i = 1; i < regions.Length; i++)
        {
            // Folds left to right, so the first region's offset carries through to the final
            // result.
            result = Encapsulate(result, regions[i]);
        }

        return result;
    }

    public void Recalculate()
    {
        RecalculateSize();
        RecalculatePosition();
    }

	private void RecalculateSize()
	{
        // The region must fit both ways. orthoSizeY is the half-height needed to show the full
        // width at the camera's aspect, orthoSizeX is half the region's height, and the larger
        // wins. Example: Size 0.5625 by 1 on a 1080x1920 camera gives 0.5625*1.7778*0.5 = 0.5
        // against 0.5, so 0.5.
        float orthoSizeY = Size.x * (LevelCamera.Instance.Camera.pixelHeight / (float)LevelCamera.Instance.Camera.pixelWidth) * 0.5f;
        float orthoSizeX = Size.y * 0.5f;
        _orthographicSize = Mathf.Max(orthoSizeY, orthoSizeX);
    }
    private void RecalculatePosition()
    {
        _center = Position + (Vector3)_offset;
    }

    public float GetPerspectiveDistance(Camera camera)
    {
        // Same fit as RecalculateSize but with full extents; the larger value goes to the camera's
        // GetDistance and is negated.
        float orthoSizeY = Size.x * ((float)camera.pixelHeight / camera.pixelWidth);
        float orthoSizeX = Size.y;
        return -camera.GetDistance(Mathf.Max(orthoSizeY, orthoSizeX));
    }

    public static CameraRegion Lerp(CameraRegion from, CameraRegion to, float t)
    {
        // Size goes through the setter, so only the active mode's size is interpolated and the
        // other keeps its default.
        return new CameraRegion()
        {
            Size = Vector2.Lerp(from.Size, to.Size, t),
            _offset = Vector2.Lerp(from._offset, to._offset, t),
            _position = Vector3.Lerp(from._position, to._position, t),
            _orthographicSize = Mathf.Lerp(from._orthographicSize, to._orthographicSize, t),
        };
    }

    public void DrawGizmos(float alpha, bool drawPreviews)
    {
        Matrix4x4 transform = Gizmos.matrix;
        // Drawing happens around the origin of a matrix moved to Center, and the old matrix is
        // restored afterwards so later gizmos are not shifted.
        Gizmos.matrix = Matrix4x4.TRS(Center, Quaternion.identity, Vector3.one);

        if (drawPreviews)
        {
            DrawPreviewGizmo(1.0f * alpha, CameraRegion.RESOLUTION_IPAD_PORTRAIT, CameraRegion.GIZMO_COLOR_IOS);
            DrawPreviewGizmo(1.0f * alpha, CameraRegion.RESOLUTION_IPHONE_PORTRAIT, CameraRegion.GIZMO_COLOR_IOS);

            Camera camera = Camera.main;
            LevelCameraCamera cameraOverride = Object.FindObjectOfType<LevelCameraCamera>();
            // The LevelCameraCamera's camera is used only when no main camera exists.
            if (camera == null && cameraOverride != null && cameraOverride.Camera != null)
            {
                camera = cameraOverride.Camera;
            }

            if (camera != null)
            {
                DrawPreviewGizmo(ALPHA_PREVIEW * alpha, new Vector2(camera.pixelWidth, camera.pixelHeight), CameraRegion.GIZMO_COLOR);
            }
        }

        DrawCameraRegionGizmo(alpha);

        Gizmos.matrix = transform;
    }

    private void DrawCameraRegionGizmo(float alpha)
    {
        Gizmos.color = GIZMO_COLOR * new Color(1, 1, 1, alpha);
        Gizmos.DrawWireCube(Vector3.zero, Size);
        // The second box keeps the region's width with a 16:10 height, e.g. width 1.6 gives height
        // 1.
        Gizmos.DrawWireCube(Vector3.zero, new Vector2(Size.x, Size.x / 16.0f * 10.0f));

        Rect gizmoRect = RectUtils.NewFromCenter(0, 0, Size.x, Size.y);
        Vector3 gizmoZOffset = new Vector3(0.0f, 0.0f, Size.magnitude / 4.0f);
    }

    private void DrawPreviewGizmo(float alpha, Vector2 screenSize, Color gizmoColor)
    {
        Gizmos.color = gizmoColor * new Color(1, 1, 1, alpha);
        Vector2 size = Size;
        // Stretches the region to the screen's aspect, then scales it up if it came out shorter
        // than the region. Example: region 0.5625 by 1 at 3:4 becomes 0.5625 by 0.75, then is
        // scaled by 1/0.75 to 0.75 by 1.
        if (screenSize.x > screenSize.y)
        {
            size.x = size.y * (screenSize.x / screenSize.y);
        }
        else
        {
            size.y = size.x * (screenSize.y / screenSize.x);
        }
        if (Size.y > size.y)
        {
            size *= Size.y / size.y;
        }
        Rect rect = RectUtils.NewFromCenter(0, 0, size.x, size.y);
        GizmosPlus.DrawLineDashed(new Vector3[] { rect.GetTopLeft(), rect.GetTopRight(), rect.GetBottomRight(), rect.GetBottomLeft(), rect.GetTopLeft() }, 0.025f);
    }
}
