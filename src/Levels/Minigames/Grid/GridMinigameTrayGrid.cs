/*
 * Keeps the tray's items in a list ordered bottom to top, and each LateUpdate moves every item to
 * its slot inside the grid's collider. Setup waits two frames before placing the starting items.
 * Until then items are appended in arrival order, and afterwards a dropped item is inserted by its
 * height. Freeze makes add and remove no-ops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Minigames.Grid
{
	public class GridMinigameTrayGrid : AbstractGridMinigameGrid
	{
		// Preview
		private const float ITEM_SCALE_PREVIEW = 0.9f;

		private List<GridMinigameItem> _items = new List<GridMinigameItem>();
		public override string GridID { get { return "TRAY"; } }
		public override int GridPriority { get { return 1; } }
		public override int ItemCount { get { return _items.Count; } }

		private bool _frozen = false;
		private bool _isSetup = false;

		private float _initInfluence = 0f;

		public void Setup(GridMinigameItem[] items)
		{
			// A null placeholder keeps ItemCount at 1 until the delayed callback swaps in a fresh
			// list. LateUpdate skips null entries.
			_items.Add(null);

			FrameDelayedCallback(2, () =>
			{
				// Update screen rect for slot position up setup
				UpdateScreenRect();

				_items = new List<GridMinigameItem>();

				if (items != null)
				{
					for (int i = 0; i < items.Length; i++)
					{
						items[i].AddToGrid(this, items[i].transform.position);
					}
				}

				// Flag as setup to store order in tray 'X' - order of position unreliable here so we order as required when added
				_isSetup = true;
			});
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			// Init influence
			_initInfluence = MathUtils.FrameLerp(_initInfluence, 0.5f, true);

			// Update items based on our internal list 'shuffle'
			for (int i = 0; i < _items.Count; i++)
			{
				var item = _items[i];

				if (item == null)
					continue;

				// The slot's Y is then pulled toward the item's current Y by LocalDeltaTime × 20.
				// With a step of 0.016 the target sits about a third of the way back toward the
				// item, so it settles over a few frames.
				var itemGridPosition = GetItemPosition(i);

				// Ease-in init
				itemGridPosition.y = Mathf.Lerp(itemGridPosition.y, item.transform.position.y, LocalDeltaTime *20f);

				// The sort value drops by one per slot: 10100 for slot 0 and 10099 for slot 1.
				item.SetPlacedProperties(itemGridPosition, 1f, 10100- i);
			}
		}

		private Vector3 GetItemPosition(int i)
		{
			// At most three slots share the collider height. With a height of 3 and two items,
			// slots are 1.5 tall and centred at -0.75 and +0.75; with five items, indices 3 and 4
			// land above the top. Near _initInfluence 0, every slot is raised one collider height.
			float maxVisibleItems = Mathf.Min(3, _items.Count);
			float height = _collider.size.y / maxVisibleItems;

			return new Vector3(transform.position.x, transform.position.y -(_collider.size.y /2) + (height /2), transform.position.z -0.01f) + new Vector3(0, height *i, 0) + (Vector3)Vector2.Lerp(new Vector2(0, _collider.size.y), Vector2.zero, Easing.Ease(Easing.Type.SineOut, 0f, 1f, _initInfluence));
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

		public override bool CanItemBeAdded(GridMinigameItem item, Vector3 position)
		{
			base.CanItemBeAdded(item, position);

			// Don't if flagged as frozen
			if (_frozen)
				return false;

			return item.CanTray;
		}

		public override void AddItem(GridMinigameItem item, Vector3 position)
		{
			base.AddItem(item, position);

			if (_frozen)
				return;

			if (_items.Contains(item))
				return;

			if (!_isSetup)
			{
				// If not setup we must add items in order - due to position being unreliable
				var i = ItemCount;
				// Before setup the index is the current count, so items stack in arrival order and
				// snap straight to their slot.
				_items.Insert(Mathf.Clamp(i, 0, ItemCount), item);

				// Also setup the item positions at the correct order
				var endY = GetItemPosition(i);
				item.transform.position = endY;
				item.SetPlacedPropertiesInstantly(endY, 1);
			}
			else
			{
				// Takes the lowest index whose item is higher. With items at y 0, 1 and 2, a drop
				// at 0.5 gets index 1. If none is higher, int.MaxValue clamps to the count and the
				// item goes on top.
				var i = GetItemGridIndex(item);
				_items.Insert(Mathf.Clamp(i, 0, ItemCount), item);
			}
		}

		private int GetItemGridIndex(GridMinigameItem item)
		{
			int order = int.MaxValue;

			for (int i = 0; i < _items.Count; i++)
			{
				if (item.transform.position.y < _items[i].transform.position.y)
				{
					if (i < order)
						order = i;
				}
			}

			return order;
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
		}

		private void UpdateItemPreviewState(GridMinigameItem item, Vector3 position)
		{
			item.SetPreviewProperties(item.DragPosition, ITEM_SCALE_PREVIEW, 31001);
		}

		public void Freeze()
		{
			_frozen = true;
		}
	}
}
