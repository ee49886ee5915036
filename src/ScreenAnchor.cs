using UnityEngine;

/// <summary>
/// Anchors any object (including UI) to any corner or edge of the screen.
/// </summary>
public class ScreenAnchor : AbstractMonoBehaviour
{

	#region Editor Fields
	[SerializeField] Camera _camera = null;

	[Header("Anchor")]
	public HorizontalPosition horizontalPosition = HorizontalPosition.Center;
	public VerticalPosition verticalPosition = VerticalPosition.Middle;

	[Header("Offset")]
	public OffsetMode offsetMode = OffsetMode.Normalized;
	public Vector2 offset = Vector2.zero;

	[Header("Z")]
	public bool keepZDistance = true;
	#endregion

	#region Methods

	private Camera _cachedCamera;
	public Camera camera
	{
		get
		{
			if (_cachedCamera == null)
			{
				_cachedCamera = _camera;
			}

			if (_cachedCamera == null)
			{
				_cachedCamera = Camera.main;
			}

			if (_cachedCamera == null)
			{
				var levelCamera = FindObjectOfType<LevelCamera>();
				if (levelCamera != null)
				{
					_cachedCamera = levelCamera.Camera;
				}
			}

			if (_cachedCamera == null)
			{
				_cachedCamera = FindObjectOfType<Camera>();
			}

			return _cachedCamera;
		}
		set
		{
			_cachedCamera = value;
		}
	}

	private float _startZDistance;
	protected override void Start()
	{
		base.Start();

		_startZDistance = GetZDistanceFromCamera(transform.position.z, camera);
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		UpdatePosition();
	}

	void UpdatePosition()
	{
		// figure out z
		float zDistance = GetZDistanceFromCamera(transform.position.z, camera);
		if (keepZDistance)
		{
			zDistance = _startZDistance;
		}

		// translate offset according to offset mode and screen size
		Vector2 offset = GetPixelOffset(camera, offsetMode, this.offset);

		// move to position
		var position = GetPosition(camera, zDistance, verticalPosition, horizontalPosition, offset);
		transform.position = position;
	}

	#endregion

	#region Static

	/// <summary>
	/// Gets the distance between the given world z and the given camera.
	/// </summary>
	public static float GetZDistanceFromCamera(float worldPositionZ, Camera camera)
	{
		return worldPositionZ - camera.transform.position.z;
	}

	/// <summary>
	/// Gets a world position for the given camera using percentage based offsets.
	/// </summary>
	public static Vector3 GetPosition(Camera camera, float distanceFromCamera, VerticalPosition v, HorizontalPosition h)
	{
		return GetPosition(camera, distanceFromCamera, v, h, Vector2.zero);
	}

	/// <summary>
	/// Gets a world position for the given camera using percentage based offsets.
	/// </summary>
	public static Vector3 GetPosition(Camera camera, float distanceFromCamera, VerticalPosition v, HorizontalPosition h, Vector2 pixelOffset)
	{
		var screenPosition = new Vector3(0, 0, distanceFromCamera);

		// horizontal
		switch (h)
		{
			default: Debug.LogError("[ScreenAnchor] HorizontalPosition." + h + " has not been configured"); break;

			case HorizontalPosition.Left: screenPosition.x = 0; break;
			case HorizontalPosition.Center: screenPosition.x = camera.pixelWidth / 2f; break;
			case HorizontalPosition.Right: screenPosition.x = camera.pixelWidth; break;
		}

		// vertical
		switch (v)
		{
			default: Debug.LogError("[ScreenAnchor] VerticalPosition." + v + " has not been configured"); break;

			case VerticalPosition.Bottom: screenPosition.y = 0; break;
			case VerticalPosition.Middle: screenPosition.y = camera.pixelHeight / 2f; break;
			case VerticalPosition.Top: screenPosition.y = camera.pixelHeight; break;
		}

		// apply pixel offset
		screenPosition.x += pixelOffset.x;
		screenPosition.x += camera.pixelRect.x;

		screenPosition.y += pixelOffset.y;
		screenPosition.y += camera.pixelRect.y;

		return camera.ScreenToWorldPoint(screenPosition);
	}

	/// <summary>
	/// Converts offset based on mode.
	/// </summary>
	public static Vector2 GetPixelOffset(Camera camera, OffsetMode mode, Vector2 offset)
	{
		return GetPixelOffset(new Vector2(camera.pixelWidth, camera.pixelHeight), mode, offset);
	}

	/// <summary>
	/// Converts offset based on mode.
	/// </summary>
	public static Vector2 GetPixelOffset(Vector2 pixelDimensions, OffsetMode mode, Vector2 offset)
	{
		Vector2 result;
		switch (mode)
		{
			default:
				result = Vector2.zero;
				Debug.LogError("[ScreenAnchor] OffsetMode." + mode + " has not been configured");
				break;

			case OffsetMode.Normalized:

				result.x = offset.x * pixelDimensions.x;
				result.y = offset.y * pixelDimensions.y;

				break;

			case OffsetMode.Centimeters:

				result.x = offset.x * MathUtils.DotsPerCentimeter;
				result.y = offset.y * MathUtils.DotsPerCentimeter;

				break;
		}

		return result;
	}

	public enum HorizontalPosition { Left, Center, Right }
	public enum VerticalPosition { Top, Middle, Bottom }
	public enum OffsetMode { Normalized, Centimeters }
	#endregion
}
