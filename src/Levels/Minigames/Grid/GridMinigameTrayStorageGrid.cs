/*
 * Holds items put into the tray's storage strip as a stack with the newest first, drawn at half
 * scale in a column running down from the grid origin. A press on the grid itself is relayed to
 * the newest item, so dragging the stack pulls that item out. Add and remove raise events the tray
 * uses for sounds, and Freeze turns both into no-ops. The Has queries report whether any stored
 * item carries a given flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Levels.Minigames.Grid
{
	public class GridMinigameTrayStorageGrid : AbstractGridMinigameGrid, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		private const float ITEM_SCALE_PLACED = 0.5f;
		private const float ITEM_SCALE_PREVIEW = 0.8f;

		public delegate void OnItemHandler(GridMinigameItem item);
		public event OnItemHandler OnItemAddedEvent;
		public event OnItemHandler OnItemRemovedEvent;

		private List<GridMinigameItem> _items = new List<GridMinigameItem>();

		private GridMinigameItem _itemRelay = null;
		private bool _frozen = false;

		public override string GridID { get { return "STORAGE"; } }
		public override int GridPriority { get { return 2; } }
		public override int ItemCount { get { return _items.Count; } }

		protected override void LateUpdate()
		{
			base.LateUpdate();

			// Order items
			Vector3 top = new Vector3(transform.position.x, transform.position.y, transform.position.z -0.01f);

			for (int i = 0; i < _items.Count; i++)
			{
				var item = _items[i];
				// Each item sits 0.35 below the previous one: index 0 at the origin, index 2 at
				// -0.70.
				var p = top - new Vector3(0f, 0.35f * i, 0f);
				
				item.SetPlacedProperties(p, ITEM_SCALE_PLACED, 15000);
			}
		}

		public override void OnItemPreviewBegin(GridMinigameItem item, Vector3 position)
		{
			base.OnItemPreviewBegin(item, position);
			
			UpdateItemPreviewState(item, position);
		}

		public override void OnItemPreviewing(GridMinigameItem item, Vector3 position)
		{
			base.OnItemPreviewing(item, position);

			UpdateItemPreviewState(item, position);
		}

		public override void OnItemPreviewEnd(GridMinigameItem item, Vector3 position)
		{
			base.OnItemPreviewEnd(item, position);
		}

		public override bool CanItemBeAdded(GridMinigameItem item, Vector3 position)
		{
			// The outcome depends only on the frozen flag and the item's CanTray.
			base.CanItemBeAdded(item, position);

			// No additions when frozen
			if (_frozen)
				return false;

			return item.CanTray;
		}

		public override void AddItem(GridMinigameItem item, Vector3 position)
		{
			base.AddItem(item, position);

			if (_frozen)
				return;

			// Store into first pos always
			if (!_items.Contains(item))
				_items.Insert(0, item);

			// Fires even when the item was already in the list.
			if (OnItemAddedEvent != null)
				OnItemAddedEvent(item);
		}

		public override void RemoveItem(GridMinigameItem item)
		{
			base.RemoveItem(item);

			if (_frozen)
				return;

			if (_items.Contains(item))
			{
				_items.Remove(item);
			}

			// Raised for any remove while unfrozen, whether or not the item was stored.
			if (OnItemRemovedEvent != null)
				OnItemRemovedEvent(item);
		}

		private void UpdateItemPreviewState(GridMinigameItem item, Vector3 position)
		{
			item.SetPreviewProperties(item.DragPosition, ITEM_SCALE_PREVIEW, 31001);
		}

		public void Freeze()
		{
			_frozen = true;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (_items.Count < 1)
				return;

			// Captures the newest item for the whole gesture, so OnDrag and OnPointerUp reach the
			// same item even if the list changes meanwhile.
			_itemRelay = _items[0];
			_itemRelay.OnPointerDown(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (_itemRelay == null)
				return;

			_itemRelay.OnDrag(eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (_itemRelay == null)
				return;

			_itemRelay.OnPointerUp(eventData);
			// Clearing the relay ends the gesture, and drags without a new press are then ignored.
			_itemRelay = null;
		}

		public bool HasAnyOfKrishesItems()
		{
			foreach (var item in _items)
			{
				if (item.KrishsItem)
					return true;
			}

			return false;
		}

		public bool HasAnyVegemiteJars()
		{
			foreach (var item in _items)
			{
				if (item.VegemiteJar)
					return true;
			}

			return false;
		}

		public bool HasAnyPhotos()
		{
			foreach (var item in _items)
			{
				if (item.Photo)
					return true;
			}

			return false;
		}
	}
}
