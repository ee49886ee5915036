/*
 * Storage tray shelf that keeps shelved items in a list, newest first, and lays them out every
 * frame. Only the first untouched item is shown, placed on the tray and scaled to fit a padded
 * area. The rest are stacked below at scale zero. A touch starting on the tray is handed to the
 * last entry of ShelvedItems, and any item is accepted.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Minigames.Shelf
{
	public class ShelfMinigameTrayStorageShelf : ShelfMinigameAbstractShelf
	{
		// Properties

		public override string ShelfID
		{
			get { return "STORAGE"; }
		}

		// Fields

		private List<ShelfMinigameItem> _trayItems = new List<ShelfMinigameItem>();

		private Rect _rect;
		private Rect _paddedRect;

		// Methods

		protected override void Awake()
		{
			base.Awake();

			_touchable.OnTouchBeginEvent += OnTouchBegin;
			_touchable.OnTouchingEvent += OnTouching;
			_touchable.OnTouchEndEvent += OnTouchEnd;
		}

		protected override void Start()
		{
			base.Start();

			// Only the collider's size matters here. The origin is zero, and the rect is used for
			// width and height only.
			_rect = new Rect(Vector2.zero, _collider.bounds.size);
			_paddedRect = _rect.GetExpandedRect(-0.034f);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			_touchable.OnTouchBeginEvent -= OnTouchBegin;
			_touchable.OnTouchingEvent -= OnTouching;
			_touchable.OnTouchEndEvent -= OnTouchEnd;
		}

		protected override void Update()
		{
			base.Update();

			// The lerp factor is about 0.33 per frame at 60 fps. Above 1, the lerps clamp to their
			// targets.
			SetAllStorageItemProperties(LocalDeltaTime * 20.0f);
		}

		private void SetAllStorageItemProperties(float t)
		{
			int indexOffset = 0;

			for (int i = 0; i < _trayItems.Count; i++)
			{
				ShelfMinigameItem item = _trayItems[i];

				// Items being dragged are skipped and take no slot, so the next item moves to the
				// front.
				if (!item.IsBeingTouched)
				{
					Vector3 position = transform.position - new Vector3(0.0f, _rect.height * (indexOffset + 1), 0.0f);
					float scale = 0.0f;
					// Non-front items get scale zero, which hides them, and sort order 19500.
					int sortOrder = 19500;

					// Front slot: CenterOffset places the item on the tray, sized to the padded
					// rect.
					if (indexOffset == 0)
					{
						position = transform.position + (Vector3) item.CenterOffset;
						scale = item.GetScaleInArea(new Vector2(_paddedRect.width, _paddedRect.height));
					}

					position = Vector3.Lerp(item.ShelfPosition, position, t);
					scale = Mathf.Lerp(item.ShelfScale, scale, t);
					item.UpdateOnShelf(position, scale, sortOrder);

					indexOffset++;
				}
			}
		}

		public override void OnComplete()
		{
			base.OnComplete();
		}

		// Handlers

		private void OnTouchBegin(TouchInfo touch)
		{
			if (ShelvedItems.Length == 0)
            {
				return;
            }

			ShelfMinigameItem targetItem = ShelvedItems[ShelvedItems.Length - 1];
			// Hands the touch to that item, so a drag on the tray picks it up.
			touch.ReTouch(targetItem.gameObject);
		}

		private void OnTouching(TouchInfo touch)
		{
		}

		private void OnTouchEnd(TouchInfo touch)
		{
		}

		protected override bool CanItemFit(ShelfMinigameItem item)
		{
			return true;
		}

		protected override void OnPreviewItemBegin(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			item.BeginPreview(this);
		}

		protected override void OnPreviewItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			float scale = item.GetScaleInArea(new Vector2(_rect.width, _rect.height));
			Rect itemRect = item.Rect;
			// Adds the item's offset from the bottom centre of its Rect to the tray's mid-height
			// point. It is drawn at 30000, above tray items at 19500.
			Vector3 position =
				transform.position + new Vector3(0.0f, _rect.height / 2.0f, 0.0f) + (item.transform.position - new Vector3(itemRect.center.x, itemRect.yMin));
			int sortOrder = 30000;

			item.Preview(position, scale, sortOrder);
		}

		protected override void OnPreviewItemEnd(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			item.EndPreview();
		}

		protected override void OnShelveItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			item.BeginShelf(this);

			if (!_trayItems.Contains(item))
			{
				// Inserted at the front so the newest item becomes the visible one. The Contains
				// check prevents duplicates.
				_trayItems.Insert(0, item);
			}
		}

		protected override void OnUnshelveItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			if (_trayItems.Contains(item))
			{
				_trayItems.Remove(item);
			}
		}
	}
}
