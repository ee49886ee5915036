/*
 * Tray grid that accepts any item allowed in a tray and stacks the items in a column below its own
 * position, newest on top. While an item is previewed over it, the item is drawn larger and pulled
 * toward the tray's center. After Freeze, no more items are accepted and the list stops changing,
 * although the base add and remove calls still run.
 */
using System.Collections.Generic;
using Levels.Minigames.Grid;
using UnityEngine;

namespace Levels.MovingOut3
{
	public class MovingOut3LevelBoxTrayGrid : AbstractGridMinigameGrid
	{
		#region Constants

		private const float ITEM_SCALE_PLACED = 1.0f;
		private const float ITEM_SCALE_PREVIEW = 1.2f;

		#endregion
		#region Members

		private List<GridMinigameItem> _items = new List<GridMinigameItem>();

		private bool _frozen;

		#endregion
		#region Properties
		public override string GridID
		{
			get { return "TRAY"; }
		}

		public override int GridPriority
		{
			get { return 1; }
		}

		public override int ItemCount
		{
			get { return _items.Count; }
		}

		#endregion
		#region Methods

		protected override void Update()
		{
			base.Update();


			Vector3 pos = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.01f);
			for(int i = 0; i < _items.Count; i++)
			{
				var item = _items[i];
				// Slots start 0.175 down and are 0.35 apart, so index 0 sits at 0.175 and index 2
				// at 0.875. Sort order 10000-i draws newer items above older ones.
				var targetPosition = pos - new Vector3(0, 0.175f + 0.350f * i, 0);
				// Moves only part of the way each frame, so items glide into their slots.
				targetPosition = Vector3.Lerp(item.transform.position, targetPosition, LocalDeltaTime * 10);
				item.SetPlacedProperties(targetPosition, ITEM_SCALE_PLACED, 10000-i);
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

			UpdateItemPreviewState(item, position);
		}

		public override bool CanItemBeAdded(GridMinigameItem item, Vector3 position)
		{
			base.CanItemBeAdded(item, position);

			if(_frozen) return false;

			return item.CanTray;
		}

		public override void AddItem(GridMinigameItem item, Vector3 position)
		{
			base.AddItem(item, position);
			if(_frozen) return;

			if(!_items.Contains(item))
			{
				// Inserting at the front puts the newest item in the top slot.
				_items.Insert(0, item);
			}
		}

		public override void RemoveItem(GridMinigameItem item)
		{
			base.RemoveItem(item);
			if(_frozen) return;

			if(_items.Contains(item))
			{
				_items.Remove(item);
			}
		}

		private void UpdateItemPreviewState(GridMinigameItem item, Vector3 position)
		{
			// Moves the item 30% of the way from the tray's center toward the pointer, so tray x 0
			// and pointer x 1 give 0.3. Sort order 10001 draws it above every placed item.
			position.x = Mathf.Lerp(transform.position.x, position.x, 0.3f);
			position.y = Mathf.Lerp(transform.position.y, position.y, 0.3f);
			item.SetPreviewProperties(position, ITEM_SCALE_PREVIEW, 10001);
		}

		public void Freeze()
		{
			_frozen = true;
		}

		#endregion
	}
}
