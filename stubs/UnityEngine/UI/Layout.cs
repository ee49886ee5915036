// Stand-in for Unity UI (UnityEngine.UI): layout components, CanvasScaler, Mask and the mesh effects hold their values; only the grid lays out its children (from the upper left, row by row).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		[field: SerializeField] public float minHeight { get; set; } = -1;
		[field: SerializeField] public float preferredWidth { get; set; } = -1;
		[field: SerializeField] public float preferredHeight { get; set; } = -1;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[field: SerializeField] public RectOffset padding { get; set; } = new RectOffset();
	}
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[field: SerializeField] public float spacing { get; set; }
	}
	/// <summary>
	/// Neither group arranges its children in this stub. Unity's horizontal and vertical groups
	/// size and place them along their axis.
	/// </summary>
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		[field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		[field: SerializeField] public Vector2 spacing { get; set; }
		[field: SerializeField] public Constraint constraint { get; set; }
		[field: SerializeField] public int constraintCount { get; set; } = 2;

		protected virtual void LateUpdate()
		{
			RectTransform rt = (RectTransform)transform;
			Vector2 step = cellSize + spacing;
			// Only FixedColumnCount is honoured here, and FixedRowCount falls back to the flexible
			// column count. Unity derives the columns from the fixed number of rows instead.
			int columns = constraint == Constraint.FixedColumnCount ? constraintCount : Mathf.Max(1, Mathf.FloorToInt((rt.rect.width - padding.horizontal + spacing.x) / step.x));
			int i = 0;
			for (int c = 0; c < rt.childCount; c++)
			{
				if (!(rt.GetChild(c) is RectTransform child) || !child.gameObject.activeSelf) continue;
				child.anchorMin = child.anchorMax = new Vector2(0, 1);
				child.sizeDelta = cellSize;
				child.anchoredPosition = new Vector2(padding.left + i % columns * step.x + cellSize.x * child.pivot.x, -padding.top - i / columns * step.y - cellSize.y * (1 - child.pivot.y));
				i++;
			}
		}
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Does nothing in this stub. Unity's version rebuilds the layout under the given root at
		/// once.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}

	// Sets the scale factor of its root screen-space canvas from the screen size each frame.
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		[field: SerializeField] public ScaleMode uiScaleMode { get; set; }
		[field: SerializeField] public float scaleFactor { get; set; } = 1;
		[field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100;
		[field: SerializeField] public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
		[field: SerializeField] public ScreenMatchMode screenMatchMode { get; set; }
		[field: SerializeField] public float matchWidthOrHeight { get; set; }

		protected override void OnEnable() { base.OnEnable(); Handle(); }
		protected virtual void Update() { Handle(); }
		protected virtual void Handle()
		{
			Canvas c = GetComponent<Canvas>();
			if (c == null || !c.isRootCanvas || c.renderMode == RenderMode.WorldSpace) return;
			// ConstantPhysicalSize gives a scale factor of 1 here. Unity derives it from the
			// screen's DPI.
			float sf = uiScaleMode == ScaleMode.ConstantPixelSize ? scaleFactor : 1;
			if (uiScaleMode == ScaleMode.ScaleWithScreenSize)
			{
				float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
				sf = screenMatchMode == ScreenMatchMode.Expand ? Mathf.Min(w, h) : screenMatchMode == ScreenMatchMode.Shrink ? Mathf.Max(w, h)
					: Mathf.Pow(2, Mathf.Lerp(Mathf.Log(w, 2), Mathf.Log(h, 2), matchWidthOrHeight));
			}
			if (c.scaleFactor != sf) c.scaleFactor = sf;
			c.referencePixelsPerUnit = referencePixelsPerUnit;
		}
	}

	// Raycasts through a mask only hit inside its rect.
	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour, ICanvasRaycastFilter
	{
		public RectTransform rectTransform => transform as RectTransform;
		public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
	}
	public class Shadow : BaseMeshEffect
	{
		[field: SerializeField] public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
		[field: SerializeField] public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
	}
	public class Outline : Shadow { }
}
