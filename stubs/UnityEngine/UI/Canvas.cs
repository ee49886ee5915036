// Stand-in for the Unity engine (UnityEngine): Canvas, CanvasGroup, CanvasRenderer, Font and the text enums; they hold their values, nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

	public sealed class Font : Object
	{
		public Font() { }
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField] private RenderMode _renderMode;
		[SerializeField] private Camera _worldCamera;
		[SerializeField] private float _scaleFactor = 1;
		[SerializeField] private float _planeDistance = 100;
		public RenderMode renderMode { get => _renderMode; set { _renderMode = value; DriveRoot(); } }
		public Camera worldCamera { get => _worldCamera; set { _worldCamera = value; DriveRoot(); } }
		public float scaleFactor { get => _scaleFactor; set { _scaleFactor = value; DriveRoot(); } }
		[field: SerializeField] public int sortingOrder { get; set; }
		[field: SerializeField] public int sortingLayerID { get; set; }
		[field: SerializeField] public bool overrideSorting { get; set; }
		[field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100;
		/// <summary>
		/// Always 0 here, while Unity reports the canvas's actual render order.
		/// </summary>
		public int renderOrder => 0;
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent) { Canvas c = t.GetComponent<Canvas>(); if (c != null && c.isActiveAndEnabled) root = c; }
				return root;
			}
		}
		public bool isRootCanvas => rootCanvas == this;
		public static void ForceUpdateCanvases() { foreach (Canvas c in FindObjectsOfType<Canvas>()) c.DriveRoot(); }

		private void OnEnable() { DriveRoot(); }

		// A root screen-space canvas covers the screen (overlay: world units are pixels) or the camera's view at planeDistance.
		internal void DriveRoot()
		{
			if (!isActiveAndEnabled || _renderMode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt)) return;
			Camera cam = _renderMode == RenderMode.ScreenSpaceCamera ? _worldCamera : null;
			float sf = _scaleFactor > 0 ? _scaleFactor : 1;
			Vector2 screen = cam != null ? new Vector2(cam.pixelWidth, cam.pixelHeight) : new Vector2(Screen.width, Screen.height);
			rt.anchorMin = rt.anchorMax = Vector2.zero;
			rt.pivot = new Vector2(0.5f, 0.5f);
			rt.sizeDelta = screen / sf;
			float scale = sf;
			if (cam == null)
			{
				rt.rotation = Quaternion.identity;
				rt.position = new Vector3(screen.x * 0.5f, screen.y * 0.5f, 0);
			}
			else
			{
				float h = cam.orthographic ? 2 * cam.orthographicSize : 2 * _planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
				scale = h / screen.y * sf;
				rt.rotation = cam.transform.rotation;
				rt.position = cam.transform.position + cam.transform.forward * _planeDistance;
			}
			Vector3 ps = rt.parent != null ? rt.parent.lossyScale : Vector3.one;
			rt.localScale = ps.x == 0 || ps.y == 0 || ps.z == 0 ? Vector3.one * scale : new Vector3(scale / ps.x, scale / ps.y, scale / ps.z);
		}
	}

	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		[field: SerializeField] public float alpha { get; set; } = 1;
		[field: SerializeField] public bool interactable { get; set; } = true;
		[field: SerializeField] public bool blocksRaycasts { get; set; } = true;
		[field: SerializeField] public bool ignoreParentGroups { get; set; }
		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;
	}

	public sealed class CanvasRenderer : Component
	{
		[System.NonSerialized] private Color _color = Color.white;
		public bool cull { get; set; }
		public Color GetColor() => _color;
		public void SetColor(Color color) => _color = color;
	}
}
