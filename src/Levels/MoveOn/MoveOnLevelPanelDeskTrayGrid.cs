/*
 * Acts as the tray's grid. Accepted items are stacked in a column below the grid's position and
 * glide toward their slots every frame. Preview callbacks pull a hovered item 30% of the way from
 * the grid's centre toward the pointer and enlarge it. After Freeze, CanItemBeAdded refuses items
 * and AddItem and RemoveItem leave the list as it is, so ItemCount stays fixed.
 */
using System.Collections.Generic;
using Levels.Minigames.Grid;
using UnityEngine;

namespace Levels.MoveOn
{
    public class MoveOnLevelPanelDeskTrayGrid :
        AbstractGridMinigameGrid
    {
        private const float ITEM_SCALE_PLACED = 1.0f;
        private const float ITEM_SCALE_PREVIEW = 1.2f;

        /// <summary>
        /// Index 0 holds the most recently added item, because AddItem inserts at the front.
        /// </summary>
        private List<GridMinigameItem> _items =
            new List<GridMinigameItem>();

        private bool _frozen;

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

        protected override void LateUpdate()
        {
            base.LateUpdate();

            Vector3 originPosition = new Vector3(
                transform.position.x,
                transform.position.y,
                transform.position.z - 0.01f);

            for (int i = 0; i < _items.Count; i++)
            {
                GridMinigameItem item = _items[i];

                // Slot i sits 0.175 + 0.35 * i below the origin: slot 0 at 0.175, slot 1 at 0.525,
                // slot 2 at 0.875. Items are spaced 0.35 apart, starting half a step down.
                Vector3 position = originPosition - new Vector3(
                    0,
                    0.175f + 0.35f * i,
                    0);

                // Covers LocalDeltaTime * 10 of the remaining distance each frame, about 0.167 at
                // 60 frames per second. Vector3.Lerp clamps t, so any frame longer than 0.1
                // seconds snaps the item to its slot.
                position = Vector3.Lerp(
                    item.transform.position,
                    position,
                    LocalDeltaTime * 10);

                // Sorting order 10000 - i draws the newest item, at the front of the list, above
                // older ones; previews use 10001 so they draw above the whole stack.
                item.SetPlacedProperties(
                    position,
                    ITEM_SCALE_PLACED,
                    10000 - i);
            }
        }

        public override void OnItemPreviewBegin(
            GridMinigameItem item,
            Vector3 position)
        {
            base.OnItemPreviewBegin(item, position);

            UpdateItemPreviewState(item, position);
        }

        public override void OnItemPreviewing(
            GridMinigameItem item, Vector3 position)
        {
            base.OnItemPreviewing(item, position);

            UpdateItemPreviewState(item, position);
        }

        public override void OnItemPreviewEnd(
            GridMinigameItem item, Vector3 position)
        {
            base.OnItemPreviewEnd(item, position);

            UpdateItemPreviewState(item, position);
        }

        public override bool CanItemBeAdded(
            GridMinigameItem item, Vector3 position)
        {
            base.CanItemBeAdded(item, position);

            if (_frozen)
            {
                return false;
            }

            return item.CanTray;
        }

        public override void AddItem(GridMinigameItem item, Vector3 position)
        {
            base.AddItem(item, position);

            // Once frozen, the base class is still notified but the local list is left unchanged.
            if (_frozen)
            {
                return;
            }

            // The Contains check keeps an item that is dropped again from being counted twice.
            if (!_items.Contains(item))
            {
                _items.Insert(0, item);
            }

            // Turning off the item's collider stops further touches on it once it is in the tray.
            item.GetComponentInChildren<Collider2D>().enabled = false;
        }

        public override void RemoveItem(GridMinigameItem item)
        {
            base.RemoveItem(item);

            if (_frozen)
            {
                return;
            }

            if (_items.Contains(item))
            {
                _items.Remove(item);
            }
        }

        private void UpdateItemPreviewState(
            GridMinigameItem item,
            Vector3 position)
        {
            Vector3 adjustedPosition = position;
            // Example: with the grid at x 0 and the pointer at x 10, the preview x is 3, so the
            // item leans toward the tray instead of following the pointer exactly.
            adjustedPosition.x = Mathf.Lerp(
                transform.position.x,
                position.x,
                0.3f);
            adjustedPosition.y = Mathf.Lerp(
                transform.position.y,
                position.y,
                0.3f);

            item.SetPreviewProperties(
                adjustedPosition,
                ITEM_SCALE_PREVIEW,
                10001);
        }

        public void Freeze()
        {
            _frozen = true;
        }
    }
}
