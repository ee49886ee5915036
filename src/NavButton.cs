/*
 * World-space sprite version of the nav button: it builds its container, sprite, circle collider
 * and sorting group, and fades by tinting the sprite's alpha. On a gamepad it swaps the skin for
 * an animated controller prompt whose frames advance on a fixed timing table and hold while
 * pressed. With EnableWhenVisible, it hides itself while its collider is outside the camera
 * frustum. Size and anchoring are computed from the sprite's projected pixel size.
 */
using RektTransform;
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(CircleCollider2D))]
[RequireComponent(typeof(SortingGroup))]
public class NavButton : AbstractNavButton
{
	/// <summary>
	/// Wraps the SpriteRenderer so alpha is applied as a white tint whose alpha channel is the
	/// value; calls are skipped when no renderer is set.
	/// </summary>
	public class Renderer
	{
		private readonly SpriteRenderer _spriteRenderer;

		private static readonly Color COLOR_OPAQUE = Color.white;

		private static readonly Color COLOR_TRANSPARENT = new Color(1f, 1f, 1f, 0f);

		private float _alpha;

		public float Alpha
		{
			get
			{
				return _alpha;
			}
			set
			{
				_alpha = value;
				UpdateAlpha();
			}
		}

		public Renderer(SpriteRenderer spriteRenderer, Material material)
		{
			_spriteRenderer = spriteRenderer;
			SetMaterial(material);
		}

		public void Init()
		{
			_alpha = 1f;
			UpdateAlpha();
		}

		public void SetMaterial(Material material)
		{
			if (!(_spriteRenderer == null))
			{
				_spriteRenderer.material = material;
			}
		}

		public Bounds GetBounds()
		{
			return _spriteRenderer.bounds;
		}

		private void UpdateAlpha()
		{
			if (_spriteRenderer != null)
			{
				// Unclamped lerp: an alpha of 0.25 gives the color (1, 1, 1, 0.25), and values
				// outside 0–1 are passed through as they are.
				_spriteRenderer.color = Color.LerpUnclamped(COLOR_TRANSPARENT, COLOR_OPAQUE, _alpha);
			}
		}
	}

	private const float PRESS_DISTANCE = -0.005f;

	private static readonly Vector3 POSITION_UP = new Vector3(0f, 0f, 0f);

	private static readonly Vector3 POSITION_DOWN = new Vector3(0f, -0.005f, 0f);

	[Header("Required Components")]
	[SerializeField]
	private Transform _container;

	[SerializeField]
	private SpriteRenderer _spriteRenderer;

	[SerializeField]
	[Header("Custom Button Alignment")]
	private CameraRegionComponent _buttonRegion;

	private CircleCollider2D _collider;

	private Renderer _renderer;

	private SortingGroup _sortingGroup;

	/// <summary>
	/// Hold time in seconds for each controller animation state; a state moves on once its elapsed
	/// time exceeds its entry.
	/// </summary>
	private static readonly float[] _buttonAnimationTimings = new float[6] { 1.5f, 0.01f, 0.01f, 0.2f, 0.01f, 0.01f };

	/// <summary>
	/// Starting at 1.3 makes the idle frame (limit 1.5) advance after about 0.2 s instead of the
	/// full 1.5 s.
	/// </summary>
	private float _animationProgress = 1.3f;

	/// <summary>
	/// The last state requested through SetState; visibility tests change only _state, so this
	/// value lets a hidden or disabled button come back as Visible.
	/// </summary>
	private NavButtonState _cachedState;

	private int _animationState;

	protected override string ShaderName => "_GAME/UI/NavButton Sprite";

	protected override float Alpha
	{
		get
		{
			return _renderer.Alpha;
		}
		set
		{
			_renderer.Alpha = value;
		}
	}

	public bool EnableWhenVisible { get; set; }

	protected override void SetPressValue(float value)
	{
		// A full press moves the container 0.005 units down in local space.
		_container.localPosition = Vector3.Lerp(POSITION_UP, POSITION_DOWN, value);
	}

	protected override void Validate()
	{
		// Reuses the first child as the container and creates one only when there are no children;
		// the sprite, collider and sorting group are found or added in the same way.
		if (_container == null)
		{
			if (base.transform.childCount > 0)
			{
				_container = base.transform.GetChild(0);
			}
			if (_container == null)
			{
				_container = new GameObject("Container").transform;
				_container.transform.SetParent(base.transform);
				_container.ResetLocalTransforms();
			}
		}
		if (_spriteRenderer == null)
		{
			_spriteRenderer = _container.GetComponentInChildren<SpriteRenderer>();
			if (_spriteRenderer == null)
			{
				_spriteRenderer = new GameObject("Sprite").AddComponent<SpriteRenderer>();
				_spriteRenderer.transform.SetParent(_container);
				_spriteRenderer.transform.ResetLocalTransforms();
			}
		}
		if (_collider == null)
		{
			_collider = GetComponent<CircleCollider2D>();
			if (_collider == null)
			{
				_collider = base.gameObject.AddComponent<CircleCollider2D>();
			}
		}
		_collider.radius = 0.05f;
		if (_sortingGroup == null)
		{
			_sortingGroup = GetComponent<SortingGroup>();
			if (_sortingGroup == null)
			{
				_sortingGroup = base.gameObject.AddComponent<SortingGroup>();
			}
		}
		// A new Renderer is built on every Validate call, and Alpha depends on it, so Validate
		// must run before any alpha access.
		_renderer = new Renderer(_spriteRenderer, base.Material);
		_renderer.Init();
		SetSprite();
		SetMaterialColors();
	}

	protected override void Update()
	{
		// Frustum culling applies only when the button was last asked to be Visible. It calls the
		// base SetState, which leaves _cachedState unchanged, so going off-screen is reversible.
		if (EnableWhenVisible && GameCore.UsingController && base.ControllerInputEnabled && _cachedState == NavButtonState.Visible)
		{
			base.SetState(GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(base.Camera), _collider.bounds) ? NavButtonState.Visible : NavButtonState.Hidden);
		}
		base.Update();
		if (_state != NavButtonState.Visible || !base.ControllerInputEnabled || base.UsesCursorWithGamepad)
		{
			return;
		}
		UpdateControllerButtonAnimation();
	}

	private void UpdateControllerButtonAnimation()
	{
		// While pressed, state 0 pins its progress at its limit so it advances on the next check;
		// state 3 stays pinned and returns, which holds that frame until release.
		if (IsBeingPressed)
		{
			if (_animationState == 0)
			{
				_animationProgress = _buttonAnimationTimings[0];
			}
			else if (_animationState == 3)
			{
				_animationProgress = _buttonAnimationTimings[3];
				return;
			}
		}
		_animationProgress += base.LocalDeltaTime;
		if (_buttonAnimationTimings[_animationState] < _animationProgress)
		{
			_animationProgress = 0f;
			_animationState++;
			if (_animationState >= _buttonAnimationTimings.Length)
			{
				_animationState = 0;
			}
			// Only a change of state swaps the sprite; after the last entry the state wraps to 0.
			_spriteRenderer.sprite = GetControllerButtonSkinSprite(_animationState);
		}
	}

	public override void SetState(NavButtonState newState)
	{
		_cachedState = newState;
		base.SetState(newState);
	}

	private void SetSprite()
	{
		InputTypeChanged(GameCore.Instance.CurrentInput);
	}

	protected override void OnStateChanged()
	{
		base.OnStateChanged();
		_collider.enabled = _state == NavButtonState.Visible;
	}

	protected override void InputTypeChanged(GameCore.InputType inputType)
	{
		base.InputTypeChanged(inputType);
		// Reset to the idle frame with the same shortened first wait as at start.
		_animationProgress = 1.3f;
		_animationState = 0;
		if (inputType == GameCore.InputType.Controller && !base.UsesCursorWithGamepad)
		{
			_spriteRenderer.sprite = GetControllerButtonSkinSprite(0);
			if (EnableWhenVisible && _state == NavButtonState.Visible)
			{
				base.SetState((!GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(base.Camera), _collider.bounds)) ? NavButtonState.Hidden : NavButtonState.Visible);
			}
		}
		else if (inputType == GameCore.InputType.Touch || inputType == GameCore.InputType.Mouse || base.UsesCursorWithGamepad)
		{
			// The checkmark skin is used only when a gamepad drives a cursor; touch and mouse use
			// the configured skin.
			_spriteRenderer.sprite = GetSkinSprite((inputType != GameCore.InputType.Controller) ? _skin : NavButtonSkin.Checkmark);
			// Undoes a Disabled state applied while the last requested state was Visible. Calling
			// the override also sets _cachedState again.
			if (_cachedState == NavButtonState.Visible && _state == NavButtonState.Disabled)
			{
				SetState(NavButtonState.Visible);
			}
		}
	}

	/// <summary>
	/// Projects two opposite corners of the sprite bounds to the screen; the absolute differences
	/// give its on-screen width and height in pixels.
	/// </summary>
	protected Vector2 GetPixelSize(Camera camera)
	{
		Bounds bounds = _renderer.GetBounds();
		Vector3 center = bounds.center;
		Vector3 vector = center + new Vector3(bounds.extents.x, bounds.extents.y, 0f);
		Vector3 vector2 = center - new Vector3(bounds.extents.x, bounds.extents.y, 0f);
		Vector3 vector3 = camera.WorldToScreenPoint(vector);
		Vector3 vector4 = camera.WorldToScreenPoint(vector2);
		return new Vector2(Mathf.Abs(vector4.x - vector3.x), Mathf.Abs(vector4.y - vector3.y));
	}

	public override void SetSizeRelativeToScreenWidth(float percentageOfWidth)
	{
		if (!(base.Camera == null))
		{
			// The parent is detached while measuring so the scale is set in world terms, then
			// reattached with the world transform kept.
			Transform parent = base.transform.parent;
			base.transform.SetParent(null, true);
			base.transform.localScale = Vector3.one;
			Vector2 vector = new Vector2(base.Camera.pixelWidth, base.Camera.pixelHeight);
			Vector2 pixelSize = GetPixelSize(base.Camera);
			// Scale equals the fit-to-screen factor times _scalePercentage.Value. Example: a
			// 1920×1080 camera and a 100×100 px sprite give min(19.2, 10.8) × 0.175 = 1.89.
			Vector3 localScale = Vector3.one * Mathf.Min(vector.x / pixelSize.x, vector.y / pixelSize.y) * _scalePercentage.Value;
			// A zero pixel size makes the factor infinite; the button is then reparented with its
			// scale left at one.
			if (float.IsInfinity(localScale.x) || float.IsInfinity(localScale.y) || float.IsInfinity(localScale.z))
			{
				base.transform.SetParent(parent, true);
				return;
			}
			base.transform.localScale = localScale;
			base.transform.SetParent(parent, true);
		}
	}

	public override void AnchorToCameraBounds(ScreenAnchor.VerticalPosition v, ScreenAnchor.HorizontalPosition h)
	{
		if (!(base.Camera == null))
		{
			Vector2 pixelSize = GetPixelSize(base.Camera);
			float zDistanceFromCamera = ScreenAnchor.GetZDistanceFromCamera(base.transform.position.z, base.Camera);
			Vector2 pixelOffset = Vector3.zero;
			// Moves the button in by its own pixel size from each anchored edge: up for Bottom,
			// down for Top, right for Left, left for Right.
			if (v == ScreenAnchor.VerticalPosition.Bottom)
			{
				pixelOffset.y = pixelSize.y;
			}
			else if (v == ScreenAnchor.VerticalPosition.Top)
			{
				pixelOffset.y = 0f - pixelSize.y;
			}
			if (h == ScreenAnchor.HorizontalPosition.Left)
			{
				pixelOffset.x = pixelSize.x;
			}
			else if (h == ScreenAnchor.HorizontalPosition.Right)
			{
				pixelOffset.x = 0f - pixelSize.x;
			}
			Vector3 position = ScreenAnchor.GetPosition(base.Camera, zDistanceFromCamera, v, h, pixelOffset);
			if (_buttonRegion != null)
			{
				// With a region set, the point is taken into camera-local space and then out
				// through the region's transform.
				position = _buttonRegion.transform.TransformPoint(base.Camera.transform.InverseTransformPoint(position));
			}
			position.z = base.transform.position.z;
			base.transform.position = position;
		}
	}
}
