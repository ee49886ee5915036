/*
 * Runs a rectangular cell grid that items are dragged onto and dropped into. A world position is
 * snapped to the nearest cell, then widened to a cell range the size of the item, and that range
 * must lie inside the grid and be free of other items before the item is committed. Each occupied
 * cell in _gridItems holds a reference to its item. While an item is dragged over the grid, the
 * preview callbacks keep one background per item in _cellBackgrounds, sized and tinted to show
 * where it would land. Cell positions are local offsets from the grid centre, with rows counting
 * downward from the top.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Minigames.Grid
{
	public class GridMinigame : AbstractGridMinigameGrid
	{
        /// <summary>
        /// These IDs are matched case-insensitively against each item's valid grid list; items add
        /// TRAY and STORAGE to that list themselves when they allow trays and storage.
        /// </summary>
        public const string ID_DEFAULT = "DEFAULT";
        public const string ID_TRAY = "TRAY";
        public const string ID_STORAGE = "STORAGE";

        #region Inspector
        /// <summary>
        /// Items test _gridID before a drop is accepted, and placed items get _sortingOrder as
        /// their sorting order.
        /// </summary>
        [SerializeField] private string   _gridID    = ID_DEFAULT;
        [SerializeField] private int      _persistenceID;
        [SerializeField] private int      _sortingOrder;
        [SerializeField] private Sprite   _cellSprite;
        [Header("Cells")]
        [SerializeField] private Int2     _cellCount = new Int2(2, 2);              // The number of cells on the X and Y axis of the grid
        [SerializeField] private Vector2  _cellSize = new Vector2(0.1f, 0.1f);      // The size of each cell
        [SerializeField] private Vector2  _cellSpacing = new Vector2(0.0f, 0.0f);   // The spacing between each cell
        [Header("Cell Background")]
        [SerializeField] private bool     _showCellBackground = true;
        #endregion

        #region Members
        private int _itemCount;
        /// <summary>
        /// Indexed [column, row], with column 0 at the left and row 0 at the top. An item spanning
        /// several cells is stored in every cell it covers.
        /// </summary>
        private GridMinigameItem[,] _gridItems;
        /// <summary>
        /// Holds at most one background per item, created when its preview begins and destroyed
        /// when it ends.
        /// </summary>
        private Dictionary<GridMinigameItem, GridMinigameCellBackground> _cellBackgrounds = new Dictionary<GridMinigameItem, GridMinigameCellBackground>();
		#endregion

		#region Static
		/// <summary>
		/// The depth given to ScreenToWorldPoint is the camera's distance along z. For a camera at
		/// z = -10 the screen point is projected 10 units in front of it, and the z of the result
		/// is dropped.
		/// </summary>
		public static Vector2 ScreenToWorldPosition(Vector2 screenPosition)
		{
			float z = Mathf.Abs(Camera.main.transform.localPosition.z);
			return Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, z));
		}
		#endregion Static

		#region Properties
		public override string GridID { get { return _gridID; } }
        public int PersistenceID { get { return _persistenceID; } }
        public Int2 CellCount { get { return _cellCount; } }
        public Vector2 CellSize { get { return _cellSize; } }
        public Vector2 CellSpacing { get { return _cellSpacing; } }
        public override int ItemCount { get { return _itemCount; } }

        public GridMinigameItem[,] GridItems { get { return _gridItems; } }
        #endregion

        #region Continuous Methods
        /// <summary>
        /// The cell array is sized once here, so changing _cellCount after Awake does not resize
        /// it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _gridItems = new GridMinigameItem[_cellCount.x, _cellCount.y];

            // The collider is sized to the whole grid footprint, spacing included.
            _collider.size = GetGridSize();
            transform.SetLocalPosition(null, null, 0.0001f); // Shove it back a bit
        }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Starts the preview and creates the range background only when backgrounds are enabled.
        /// OnItemPreviewing then keeps that background up to date.
        /// </summary>
        public override void OnItemPreviewBegin(GridMinigameItem item, Vector3 position)
        {
            base.OnItemPreviewBegin(item, position);
            UpdateItemPreviewState(item, position);

            if (!_showCellBackground)
                return;

            CreateCellBG(item);
        }

        /// <summary>
        /// Runs on every drag event while the pointer stays over this grid, and moves and retints
        /// the background to match the range under the pointer.
        /// </summary>
        public override void OnItemPreviewing(GridMinigameItem item, Vector3 position)
        {
            base.OnItemPreviewing(item, position);
            UpdateItemPreviewState(item, position);

            if (!_showCellBackground)
                return;

            UpdateCellBG(item, position);
        }

        /// <summary>
        /// Destroys the item's background on exit or drop, so the next preview starts with a fresh
        /// one.
        /// </summary>
        public override void OnItemPreviewEnd(GridMinigameItem item, Vector3 position)
        {
            base.OnItemPreviewEnd(item, position);

            if (!_showCellBackground)
                return;

            ClearCellBG(item);
        }

        /// <summary>
        /// The world position is snapped to a cell range the size of the item. The item can be
        /// added only if that range is inside the grid and no other item holds any of its cells.
        /// Cells the item already holds count as free.
        /// </summary>
        public override bool CanItemBeAdded(GridMinigameItem item, Vector3 position)
        {
            base.CanItemBeAdded(item, position);

            Int2 min = Int2.Zero;
            Int2 max = Int2.Zero;
            GetCellRange(position, item.Size, out min, out max);

            // The bounds test must run first, because the vacancy check indexes _gridItems
            // directly and would go out of range on an off-grid cell.
            return IsCellRangeValid(min, max) && IsCellRangeVacant(min, max, item);
        }

        /// <summary>
        /// Here position is the top-left cell. For example, a 2x1 item at (1,0) covers the cells
        /// (1,0) to (2,0).
        /// </summary>
        public bool CanItemBeAdded(GridMinigameItem item, Int2 position)
        {
            return(IsCellRangeValid(position, position + item.Size - Int2.One) && IsCellRangeVacant(position, position + item.Size - Int2.One, item));
        }

        /// <summary>
        /// Returns without any change if the snapped range fails the same tests as CanItemBeAdded.
        /// Otherwise it counts the item, gives it its snapped placed position and this grid's
        /// sorting order, and marks every cell in the range.
        /// </summary>
        public override void AddItem(GridMinigameItem item, Vector3 position)
        {
            base.AddItem(item, position);

            Int2 min = Int2.Zero;
            Int2 max = Int2.Zero;
            GetCellRange(position, item.Size, out min, out max);

            if ((!IsCellRangeValid(min, max)) || (!IsCellRangeVacant(min, max, item)))
                return;

            _itemCount++;
            // The placed position is the grid's world position plus the local centre of the range,
            // minus the item's own offset. The local offset is added as is, with no rotation or
            // scale applied.
            item.SetPlacedProperties((Vector2)transform.position + GetCellRangePosition(min, max) - item.CellOffset, 1.0f, _sortingOrder);

            for (int y = min.y; y <= max.y; y++)
            {
                for (int x = min.x; x <= max.x; x++)
                {
                    _gridItems[x, y] = item;
                }
            }
        }

        /// <summary>
        /// Places the item with its top-left cell at position, under the same bounds and vacancy
        /// rules as the world-position overload.
        /// </summary>
        public void AddItem(GridMinigameItem item, Int2 position)
        {
            Int2 min = position;
            Int2 max = position + item.Size - Int2.One;

            if ((!IsCellRangeValid(min, max)) || (!IsCellRangeVacant(min, max, item)))
                return;

            _itemCount++;
            item.SetPlacedProperties((Vector2)transform.position + GetCellRangePosition(min, max) - item.CellOffset, 1.0f, _sortingOrder);

            for (int y = min.y; y <= max.y; y++)
            {
                for (int x = min.x; x <= max.x; x++)
                {
                    _gridItems[x, y] = item;
                }
            }
        }

        /// <summary>
        /// Clears every cell that refers to the item, wherever it lies. The count drops by one on
        /// each call.
        /// </summary>
        public override void RemoveItem(GridMinigameItem item)
        {
            base.RemoveItem(item);

            _itemCount--;

            for (int y = 0; y < _cellCount.y; y++)
            {
                for (int x = 0; x < _cellCount.x; x++)
                {
                    if (_gridItems[x, y] == item)
                    {
                        _gridItems[x, y] = null;
                    }
                }
            }
        }
        #endregion

        #region Item Helpers
        /// <summary>
        /// Points the item's preview state at its current drag position, at scale 0.9 and with
        /// sorting order 31001, one above SORTING_ORDER_DRAG, so the item follows the pointer
        /// unsnapped while over this grid.
        /// </summary>
        private void UpdateItemPreviewState(GridMinigameItem item, Vector3 position)
        {
            Int2 min = Int2.Zero;
            Int2 max = Int2.Zero;
            GetCellRange(position, item.Size, out min, out max);

            item.SetPreviewProperties(item.DragPosition, 0.9f, 31001);
        }
        #endregion

        #region Cell Background Helpers
        /// <summary>
        /// Does nothing for a null item or one that already has a background. The new object is
        /// parented to this grid by Setup.
        /// </summary>
        private void CreateCellBG(GridMinigameItem item)
        {
            if (item == null)
                return;

            if (_cellBackgrounds.ContainsKey(item))
                return;

            GridMinigameCellBackground cellBG = new GameObject("[CellBackground: " + item.gameObject.name + "]").AddComponent<GridMinigameCellBackground>();
            cellBG.Setup(this, _cellSprite);
            // The background starts as one cell at (0,0) until the first UpdateCellBG positions
            // it.
            cellBG.SetDimensions(Int2.Zero, Int2.Zero);
            cellBG.SetState(GridMinigameCellBackground.State.Valid);
            _cellBackgrounds.Add(item, cellBG);
        }

        /// <summary>
        /// Creates the background if it is missing, so Previewing also works without a prior Begin.
        /// </summary>
        private void UpdateCellBG(GridMinigameItem item, Vector3 position)
        {
            if (!_cellBackgrounds.ContainsKey(item))
                CreateCellBG(item);

            Int2 min = Int2.Zero;
            Int2 max = Int2.Zero;
            GetCellRange(position, item.Size, out min, out max);

            GridMinigameCellBackground cellBG = _cellBackgrounds[item];
            cellBG.SetDimensions(min, max);
            // The background is tinted valid only if the range is in bounds, free of other items,
            // and this grid's ID is in the item's allowed list. That is the same set of conditions
            // a drop needs.
            bool isValid = IsCellRangeValid(min, max) && IsCellRangeVacant(min, max, item) && item.IsGridIdValid(GridID);
            cellBG.SetState(isValid ? GridMinigameCellBackground.State.Valid : GridMinigameCellBackground.State.Invalid);
        }

        /// <summary>
        /// The entry is removed before Destroy, and Unity only destroys the object at the end of
        /// the frame, so a new preview in the same frame makes a fresh background.
        /// </summary>
        private void ClearCellBG(GridMinigameItem item)
        {
            if (_cellBackgrounds.ContainsKey(item))
            {
                GameObject obj = _cellBackgrounds[item].gameObject;
                _cellBackgrounds.Remove(item);
                Destroy(obj);
            }
        }
        #endregion

        #region Grid Helpers
        /// <summary>
        /// Each axis is the cells plus the gaps between them. For example, 3 cells of 0.1 with 0.05
        /// spacing give 0.3 + 0.1 = 0.4.
        /// </summary>
        public Vector2 GetGridSize()
        {
            Vector2 result = new Vector2();
            // The Max keeps a zero-cell axis from getting a negative spacing term from (0 - 1).
            result.x = _cellSize.x * _cellCount.x + Mathf.Max(0.0f, _cellSpacing.x * (_cellCount.x - 1));
            result.y = _cellSize.y * _cellCount.y + Mathf.Max(0.0f, _cellSpacing.y * (_cellCount.y - 1));
            return result;
        }

        /// <summary>
        /// The flat index is split with the column count as the row width.
        /// </summary>
        public Vector2 GetCellPosition(int index)
        {
            Vector2 result = MathUtils.IndexTo2D(index, _cellCount.x);
            return GetCellPosition((int)result.x, (int)result.y);
        }

        public Vector2 GetCellPosition(int x, int y)
        {
            return GetCellPosition(new Int2(x, y));
        }

        /// <summary>
        /// The result is the centre of a cell relative to the grid centre: start at the top-left
        /// corner, step half a cell in, then step one cell plus spacing per index. For a 2x2 grid
        /// of 0.1 cells with no spacing, cell (0,0) is (-0.05, 0.05) and cell (1,1) is (0.05,
        /// -0.05).
        /// </summary>
        public Vector2 GetCellPosition(Int2 cell)
        {
            Vector2 gridSize = GetGridSize();
            Vector3 result = new Vector3(-gridSize.x * 0.5f, gridSize.y * 0.5f, 0.0f);
            result.x += _cellSize.x * 0.5f;
            result.y -= _cellSize.y * 0.5f;
            result.x += _cellSize.x * cell.x;
            result.y -= _cellSize.y * cell.y;
            result.x += _cellSpacing.x * cell.x;
            result.y -= _cellSpacing.y * cell.y;
            return result;
        }

        /// <summary>
        /// Checks every cell in turn, so the cost grows with the cell count. A position outside the
        /// grid still maps to the nearest edge cell. Because the test is strict, ties keep the
        /// first cell found, counting from the top-left. A grid with no cells gives (0,0).
        /// </summary>
        private Int2 GetClosestCell(Vector2 position)
        {
            Int2 result = new Int2(0, 0);
            float closestDistance = float.MaxValue;

            for (int y = 0; y < _cellCount.y; y++)
            {
                for (int x = 0; x < _cellCount.x; x++)
                {
                    float distance = Vector2.Distance(position, (Vector2)transform.position + GetCellPosition(x, y));
                    if (distance < closestDistance)
                    {
                        result = new Int2(x, y);
                        closestDistance = distance;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Centres an item-sized range on the closest cell. An odd size spreads evenly: size 3
        /// around column 4 gives columns 3 to 5. The result can extend past the grid, and callers
        /// test it with IsCellRangeValid.
        /// </summary>
        private void GetCellRange(Vector3 position, Int2 size, out Int2 min, out Int2 max)
        {
            Int2 closestCell = GetClosestCell(position);
            Vector2 closestCellPosition = (Vector2)transform.position + GetCellPosition(closestCell);

            Int2 rangeMin = closestCell;
            Int2 rangeMax = closestCell;

            rangeMin.x = closestCell.x - (int)Mathf.Floor(size.x / 2);
            rangeMax.x = closestCell.x + (int)Mathf.Floor(size.x / 2);
            rangeMin.y = closestCell.y - (int)Mathf.Floor(size.y / 2);
            rangeMax.y = closestCell.y + (int)Mathf.Floor(size.y / 2);

            // An even width cannot be centred on one cell. Size 2 around column 4 first gives
            // columns 3 to 4, then shifts to 4 to 5 if the pointer is right of the cell centre.
            if (size.x % 2 == 0)
            {
                rangeMax.x = rangeMin.x + (size.x - 1);
                if (position.x > closestCellPosition.x)
                {
                    rangeMin.x++;
                    rangeMax.x++;
                }
            }

            // Rows count downward, so the range shifts down by one row when the pointer is below
            // the cell centre, which means a smaller y.
            if (size.y % 2 == 0)
            {
                rangeMax.y = rangeMin.y + (size.y - 1);
                if (position.y < closestCellPosition.y)
                {
                    rangeMin.y++;
                    rangeMax.y++;
                }
            }

            min = rangeMin;
            max = rangeMax;
        }

        /// <summary>
        /// The centre of a range is the midpoint of its first and last cell centres. For cells
        /// (0,0) and (1,1) of the 2x2 example, that is (0,0).
        /// </summary>
        public Vector2 GetCellRangePosition(Int2 min, Int2 max)
        {
            Vector2 b = GetCellPosition(min);
            Vector2 a = GetCellPosition(max);
            Vector2 result = Vector2.Lerp(b, a, 0.5f);
            return result;
        }

        /// <summary>
        /// Every corner of the range must fall within 0 to count - 1 on both axes.
        /// </summary>
        private bool IsCellRangeValid(Int2 min, Int2 max)
        {
            if (min.x < 0) return false;
            if (min.y < 0) return false;
            if (max.x < 0) return false;
            if (max.y < 0) return false;

            if (min.x >= _cellCount.x) return false;
            if (min.y >= _cellCount.y) return false;
            if (max.x >= _cellCount.x) return false;
            if (max.y >= _cellCount.y) return false;

            return true;
        }

        /// <summary>
        /// Cells held by ignoreItem count as free, so an item can be moved onto cells it already
        /// covers. With a null ignoreItem, any occupied cell fails.
        /// </summary>
        private bool IsCellRangeVacant(Int2 min, Int2 max, GridMinigameItem ignoreItem)
        {
            for (int y = min.y; y <= max.y; y++)
            {
                for (int x = min.x; x <= max.x; x++)
                {
                    if (ignoreItem != null)
                    {
                        if ((_gridItems[x, y] != null) && (_gridItems[x, y] != ignoreItem))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (_gridItems[x, y] != null)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
#endregion
    }
}
