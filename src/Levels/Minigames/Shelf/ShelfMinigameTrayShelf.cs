/*
 * A tray shelf that accepts any item and lays shelved items out across up to _slotCount
 * equal-width slots. Each Update recomputes its world rect from the collider, then pushes a target
 * position, fitted scale and tray sorting order to every item not being touched. Shelving inserts
 * at the front, so the newest item is laid out first. Previewed items float at the top edge, and
 * while any preview is active the shelved items dip by a quarter of the shelf height.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Minigames.Shelf
{
	public class ShelfMinigameTrayShelf : ShelfMinigameAbstractShelf
	{
		private int _slotCount = 1;
		private List<ShelfMinigameItem> _trayItems = new List<ShelfMinigameItem>();

		public override string ShelfID => "TRAY";

		private Rect _rect;
		private Rect[] _rects;

		private float _previewInfluence;

		protected override void Start()
		{
			base.Start();
			CalculateRects();
		}

		private void CalculateRects()
		{
			// The collider size, centered on the transform, becomes a rect whose origin is at the
			// bottom-left.
			_rect = new Rect(transform.position, _collider.bounds.size);
			_rect.x -= _rect.width / 2f;
			_rect.y -= _rect.height / 2f;
			for (var i = 0; i < _slotCount; i++)
			{
				var rect = _rect;
				rect.width = _rect.width / _slotCount;
				rect.x = _rect.x + (rect.width * i);
				_rects[i] = rect;
			}
		}

		protected override void Update()
		{
			base.Update();
			CalculateRects();
			_previewInfluence = Mathf.Lerp(_previewInfluence, PreviewedItems.Length == 0 ? 0f : 1f,
				LocalDeltaTime * 20f);
			var i = 0;
			for (var _i = 0; _i < _trayItems.Count; _i++)
			{
				var item = _trayItems[_i];
				if (item.IsBeingTouched) continue;
				// The slot count used is capped by the item count, so fewer items spread wider: 4
				// slots with 2 items gives each item half the width. i counts only untouched
				// items, so a dragged item leaves no gap.
				var x = Mathf.Min(_slotCount, _trayItems.Count);
				var mod = i % x;
				var index2D = MathUtils.IndexTo2D(i, x);
				var rect = _rect;
				rect.width = _rect.width / x;
				rect.x = _rect.x + (rect.width * (mod));
				var center = rect.center + item.CenterOffset;
				var targetPosition = (Vector3) center;
				// Each unit of the y from IndexTo2D lowers the item by one full shelf height.
				targetPosition.y = targetPosition.y - (_rect.height * index2D.y);
				targetPosition.y = targetPosition.y - (_rect.height / 4f * _previewInfluence);
				// The position is also lerped here, on top of the item's own easing in its Update.
				targetPosition = Vector3.Lerp(item.ShelfPosition, targetPosition, LocalDeltaTime * 20f);
				// The slot rect is shrunk by 10% of its height before fitting the scale, leaving a
				// margin.
				var expanded = rect.GetExpandedRect(-rect.height * 0.1f);
				var targetScale = item.GetScaleInArea(new Vector2(expanded.width, expanded.height));
				var targetSorting = ShelfMinigameItem.SORTING_ORDER_TRAY;
				item.UpdateOnShelf(targetPosition, targetScale, targetSorting);
				i++;
			}
		}

		public void Setup(int slotCount)
		{
			// Clamped to 1..10. The slot rect array is sized here, so Setup must run before Start
			// calls CalculateRects.
			_slotCount = Mathf.Clamp(slotCount, 1, 10);
			_rects = new Rect[_slotCount];
		}

		protected override void OnPreviewItemBegin(ShelfMinigameItem item, Vector2 worldPosition,
			TouchInfo touchInfo)
		{
			item.BeginPreview(this);
		}

		protected override void OnPreviewItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			var rect = item.Rect;
			var position = item.DragPosition;
			// Keeps the drag X but sets the pivot so the item's bounds center sits exactly on the
			// shelf's top edge.
			position.y = _rect.yMax + item.CenterOffset.y;
			var scale = 1f;
			var sorting = ShelfMinigameItem.SORTING_ORDER_TRAY;
			item.Preview(position, scale, sorting);
		}

		protected override void OnPreviewItemEnd(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			item.EndPreview();
		}

		protected override void OnShelveItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			var shelveScale = 1f;
			var sorting = ShelfMinigameItem.SORTING_ORDER_TRAY;
			item.BeginShelf(this);
			// Holds the item where it is until the next Update assigns it a slot.
			item.UpdateOnShelf(item.transform.position, shelveScale, sorting);
			if (_trayItems.Contains(item) == false)
			{
				// Inserted at the front, so the newest item takes the leftmost slot.
				_trayItems.Insert(0, item);
			}
		}

		protected override void OnUnshelveItem(ShelfMinigameItem item, Vector2 worldPosition,
			TouchInfo touchInfo)
		{
			if (_trayItems.Contains(item))
			{
				_trayItems.Remove(item);
			}
		}

		protected override bool CanItemFit(ShelfMinigameItem item)
		{
			return true;
		}
	}
}
