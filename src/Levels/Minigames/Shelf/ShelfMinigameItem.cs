/*
 * A draggable piece that reports touch begin, drag and release as move events and is steered
 * toward a blend of three poses. Touch events from every Touchable in its children set the drag
 * pose. Shelves call BeginPreview and Preview while the item hovers them, and BeginShelf and
 * UpdateOnShelf once it is dropped. Update eases two influence weights toward the touched and
 * previewed states, blends the shelf, drag and preview poses by them, and moves the transform
 * toward the result. The item registers with the shared shelf list while enabled so shelves can
 * find it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Minigames.Shelf
{
	[SelectionBase]
	public class ShelfMinigameItem : AbstractMonoBehaviour
	{
		public delegate void OnChangeHandler(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo);
		public event OnChangeHandler OnMoveBeginEvent;
		public event OnChangeHandler OnMoveEvent;
		public event OnChangeHandler OnMoveEndEvent;
		public event System.Action<int> OnSortingOrderChangeEvent;

		/// <summary>
		/// Dragged items draw above tray items, which draw above storage items.
		/// </summary>
		public const int SORTING_ORDER_DEFAULT = 30000;
		public const int SORTING_ORDER_TRAY = 20000;
		public const int SORTING_ORDER_STORAGE = 19500;

		[SerializeField] private float _width = 0.1f;
		/// <summary>
		/// Lists the shelf IDs this item may be placed on; Awake appends TRAY and STORAGE when the
		/// flags below allow it.
		/// </summary>
		[SerializeField] private string[] _validShelfIDs = new string[]
		{
			"DEFAULT",
		};
		[SerializeField] private bool _trayable = true;
		[SerializeField] private bool _storageable = true;

		public bool IsBeingTouched => _touchInfo != null;
		public bool IsBeingPreviewed => PreviewShelf != null;
		public bool IsShelved => Shelf != null;

		public Vector3 DragPosition { get; private set; }
		public Vector3 ShelfPosition { get; private set; }
		public Vector3 PreviewPosition { get; private set; }
		public float DragScale { get; private set; }
		public float ShelfScale { get; private set; }
		public float PreviewScale { get; private set; }
		public int DragSortingOrder { get; private set; }
		public int ShelfSortingOrder { get; private set; }
		public int PreviewSortingOrder { get; private set; }
		public ShelfMinigameAbstractShelf PreviewShelf { get; private set; }
		public ShelfMinigameAbstractShelf Shelf { get; private set; }
		public string ShelfOrPreviewID => GetShelfID();
		public string ShelfID => Shelf != null ? Shelf.ShelfID : string.Empty;
		public string PreviewShelfID => PreviewShelf != null ? PreviewShelf.ShelfID : string.Empty;
		public bool IsShelvedAndIdle => IsBeingTouched == false && IsBeingPreviewed == false && IsShelved;
		public float Width => _width;

		private SpriteRenderer _spriteRenderer;

		private TouchInfo _touchInfo;

		/// <summary>
		/// Blend weights between 0 and 1 that Update eases toward the touched and previewed states.
		/// </summary>
		private float _touchInfluence;
		private float _previewInfluence;

		protected override void OnEnable()
		{
			base.OnEnable();
			ShelfMinigameAbstractShelf.RegisterItem(this);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			ShelfMinigameAbstractShelf.UnregisterItem(this);
		}

		public Rect Rect => GetRect();
		public Rect StaticRect { get; private set; }
		/// <summary>
		/// Offset from the collider bounds center to the pivot. Shelves add it to a target point so
		/// the bounds center, not the pivot, lands there.
		/// </summary>
		public Vector2 CenterOffset => transform.position - (Vector3) GetRect().center;

		protected override void Awake()
		{
			base.Awake();
			_spriteRenderer = GetComponent<SpriteRenderer>();
			DragPosition = transform.position;
			ShelfPosition = transform.position;
			PreviewPosition = transform.position;
			DragScale = 1f;
			ShelfScale = 1f;
			PreviewScale = 1f;
			DragSortingOrder = SORTING_ORDER_DEFAULT;
			ShelfSortingOrder = SORTING_ORDER_DEFAULT;
			PreviewSortingOrder = SORTING_ORDER_DEFAULT;

			// With the defaults the list becomes DEFAULT, TRAY, STORAGE.
			var shelfIds = new List<string>(_validShelfIDs);
			if (_trayable) shelfIds.Add("TRAY");
			if (_storageable) shelfIds.Add("STORAGE");
			_validShelfIDs = shelfIds.ToArray();

			var touchables = GetComponentsInChildren<Touchable>(true);
			foreach (var touchable in touchables)
			{
				touchable.OnTouchBeginEvent += OnTouchBegin;
				touchable.OnTouchingEvent += OnTouching;
				touchable.OnTouchEndEvent += OnTouchEnd;
			}
		}

		protected override void Start()
		{
			base.Start();
			// Captured once at Start, so later animated scale changes do not feed back into
			// GetScaleInArea.
			StaticRect = GetRect();
		}

		protected override void Update()
		{
			base.Update();
			// The easing depends on frame time: at 60 fps, touch influence covers about 1/6 of the
			// remaining gap per frame and preview influence about 1/3.
			_touchInfluence = Mathf.Lerp(_touchInfluence, IsBeingTouched ? 1f : 0f, LocalDeltaTime * 10f);
			_previewInfluence = Mathf.Lerp(_previewInfluence, IsBeingPreviewed ? 1f : 0f, LocalDeltaTime * 20f);
			// The shelf pose is blended toward the drag pose by touch influence, then that result
			// toward the preview pose by preview influence, so a preview overrides the drag.
			var targetPosition = Vector3.Lerp(ShelfPosition, DragPosition, _touchInfluence);
			var targetScale = Mathf.Lerp(ShelfScale, DragScale, _touchInfluence);
			var targetSorting = DragSortingOrder;
			targetPosition = Vector3.Lerp(targetPosition, PreviewPosition, _previewInfluence);
			targetScale = Mathf.Lerp(targetScale, PreviewScale, _previewInfluence);
			// Preview order beats shelf order. Shelf order applies only when the item is not
			// touched; otherwise the drag order is used.
			if (IsShelved && !IsBeingTouched)
			{
				targetSorting = ShelfSortingOrder;
			}

			if (IsBeingPreviewed)
			{
				targetSorting = PreviewSortingOrder;
			}

			var trackingSpeed = 25f;
			transform.position = Vector3.Lerp(transform.position, targetPosition, LocalDeltaTime * trackingSpeed);
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * targetScale,
				LocalDeltaTime * trackingSpeed);
			SetSortingOrder(targetSorting);
		}

		private Rect GetRect()
		{
			var bounds = gameObject.GetColliderBounds();
			return RectUtils.NewFromCenter(bounds.center.x, bounds.center.y, bounds.size.x, bounds.size.y);
		}

		/// <summary>
		/// Returns the largest uniform scale, capped at 1, that fits StaticRect into the area. For
		/// example, a 0.2 by 0.1 rect in a 0.1 by 0.15 area gives min(0.5, 1.5, 1) = 0.5.
		/// </summary>
		public float GetScaleInArea(Vector2 area)
		{
			var rect = StaticRect;
			var scaleX = area.x / rect.width;
			var scaleY = area.y / rect.height;
			return Mathf.Min(scaleX, scaleY, 1f);
		}

		public bool IsShelfValid(ShelfMinigameAbstractShelf shelf)
		{
			for (var i = 0; i < _validShelfIDs.Length; i++)
			{
				if (shelf.ShelfID == _validShelfIDs[i]) return true;
			}
			return false;
		}

		public void OnComplete()
		{
			var touchables = GetComponentsInChildren<Touchable>(true);
			foreach (var touchable in touchables)
			{
				touchable.enabled = false;
			}
		}

		/// <summary>
		/// The preview shelf takes precedence over the actual shelf; the result is empty when
		/// neither is set.
		/// </summary>
		private string GetShelfID()
		{
			var shelfID = Shelf == null ? "" : Shelf.ShelfID;
			if (PreviewShelf != null)
			{
				shelfID = PreviewShelf.ShelfID;
			}
			return shelfID;
		}

		private void SetSortingOrder(int sortingOrder)
		{
			if (_spriteRenderer != null)
			{
				_spriteRenderer.sortingOrder = sortingOrder;
			}

			OnSortingOrderChangeEvent?.Invoke(sortingOrder);
		}

		public void OnTouchBegin(TouchInfo touch)
		{
			_touchInfo = touch;
			// The screen position is converted to world before the event is raised; listeners get
			// the same TouchInfo that is stored.
			OnMoveBeginEvent?.Invoke(this, ShelfMinigame.ScreenToWorldPosition(touch.position), touch);
		}

		private void OnTouching(TouchInfo touch)
		{
			DragPosition = ShelfMinigame.ScreenToWorldPosition(touch.position);
			DragScale = 1f;
			DragSortingOrder = SORTING_ORDER_DEFAULT;
			// Passes the touch stored at begin, not the argument.
			OnMoveEvent?.Invoke(this, DragPosition, _touchInfo);
		}

		private void OnTouchEnd(TouchInfo touch)
		{
			// Cleared before the event is raised, so handlers already see IsBeingTouched as false.
			_touchInfo = null;
			OnMoveEndEvent?.Invoke(this, ShelfMinigame.ScreenToWorldPosition(touch.position), touch);
		}

		public void BeginPreview(ShelfMinigameAbstractShelf shelf)
		{
			// When switching straight from one preview shelf to another, the drag pose jumps to
			// the old preview pose and preview influence resets. The item therefore eases from
			// where it was shown.
			if (PreviewShelf != null)
			{
				DragPosition = PreviewPosition;
				DragScale = PreviewScale;
				DragSortingOrder = PreviewSortingOrder;
				_previewInfluence = 0f;
			}
			PreviewShelf = shelf;
		}

		public void Preview(Vector3 position, float scale, int sortingOrder)
		{
			PreviewPosition = position;
			PreviewScale = scale;
			PreviewSortingOrder = sortingOrder;
		}

		public void EndPreview()
		{
			PreviewShelf = null;
		}

		public void BeginShelf(ShelfMinigameAbstractShelf shelf)
		{
			PreviewShelf = null;
			Shelf = shelf;
			// The shelf pose starts at the last preview pose, so the item settles from where it
			// was previewed.
			DragPosition = PreviewPosition;
			ShelfPosition = PreviewPosition;
			ShelfScale = PreviewScale;
			ShelfSortingOrder = PreviewSortingOrder;
		}

		public void UpdateOnShelf(Vector3 position, float scale, int sortingOrder)
		{
			ShelfPosition = position;
			ShelfScale = scale;
			ShelfSortingOrder = sortingOrder;
		}
	}
}
