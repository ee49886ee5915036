/*
 * Tile-matching minigame board. Awake clones a template cell into a shuffled set with equal counts
 * of each icon and spreads the cells over four column containers. Cell clicks toggle membership in
 * a selection. When two cells are selected, matching icons start a solve that pops them and slides
 * the rest of their columns up, while a mismatch shakes them. Both paths hold the Animating state
 * until the selection is cleared. StartGame and CompleteGame set the state that cells check before
 * accepting presses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

namespace Levels.Adulthood3
{
    public class Adulthood3LevelGameMatching : AbstractMonoBehaviour
    {
        public enum State
        {
            Init,
            Interactive,
            Animating,
            Complete
        }

        private const int COLUMN_COUNT = 4;
        private const int CELL_COUNT = 31;
        private const int SELECTION_COUNT = 2;

        [SerializeField] private Adulthood3LevelGameMatchingCell _templateCell;

        private int _matches;
        private State _state;
        private List<Adulthood3LevelGameMatchingCell> _cells;
        private Dictionary<int, RectTransform> _columnContainers;
        private List<Adulthood3LevelGameMatchingCell> _selectedCells;

        public event Action OnSelectionSolved;

        #region Properties
        public State CurrentState
        {
            get
            {
                return _state;
            }
            // Once Complete is reached, every later assignment is ignored. A solve or clear
            // coroutine still running therefore cannot return the board to Interactive.
            private set
            {
                if (_state != State.Complete)
                {
                    _state = value;
                }
            }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();

            _selectedCells = new List<Adulthood3LevelGameMatchingCell>();

            Adulthood3LevelGameMatchingCell.Icon[] icons = EnumUtils.GetValues<Adulthood3LevelGameMatchingCell.Icon>();
            // The template is active while cloning, so each clone is active and runs its Awake
            // before Setup. It is hidden again once all clones exist.
            _templateCell.gameObject.SetActive(true);
            _cells = new List<Adulthood3LevelGameMatchingCell>();
            // Integer division: 31 / 4 icons gives 7, so 7 rounds of 4 icons create 28 cells,
            // seven of each icon.
            int pairs = CELL_COUNT / icons.Length;
            for (int i = 0; i < pairs; i++)
            {
                for (int j = 0; j < icons.Length; j++)
                {
                    Adulthood3LevelGameMatchingCell cell = Instantiate(_templateCell, _templateCell.transform.parent, false);
                    cell.Setup(this, i + j, (Adulthood3LevelGameMatchingCell.Icon)j);
                    cell.OnClickEvent += OnCellClicked;
                    _cells.Add(cell);

                }
            }
            _templateCell.gameObject.SetActive(false);

            _cells.SortRandom();

            _columnContainers = new Dictionary<int, RectTransform>();
            for (int i = 0; i < COLUMN_COUNT; i++)
            {
                RectTransform container = new GameObject("[Column] " + i).AddComponent<RectTransform>();
                container.SetParent(_templateCell.transform.parent, false);
                // Each column copies the template's RectTransform layout and is offset 256 units
                // per column. Cells set only their y, so this offset gives their x.
                container.Copy(_templateCell.GetComponent<RectTransform>());
                container.anchoredPosition = new Vector2(i * 256f, 0f);
                _columnContainers.Add(i, container);
            }

            for (int i = 0; i < _cells.Count; i++)
            {
                Int2 grid = MathUtils.IndexTo2D(i, COLUMN_COUNT);
                // grid.x picks the column container and must match one of the four keys created
                // above. grid.y becomes the cell's row, placed instantly.
                _cells[i].transform.SetParent(_columnContainers[grid.x]);
                _cells[i].UpdatePosition(grid.x, grid.y, true);
            }
        }

        public void StartGame()
        {
            CurrentState = State.Interactive;
        }

        public void CompleteGame()
        {
            CurrentState = State.Complete;
        }

        public bool IsCellSelected(Adulthood3LevelGameMatchingCell cell)
        {
            return _selectedCells.Contains(cell);
        }

        private void OnCellClicked(Adulthood3LevelGameMatchingCell cell)
        {
            // This method does not check the board state. The Interactive check is in the cell's
            // OnPointerDown.
            if (_selectedCells.Contains(cell))
            {
                _selectedCells.Remove(cell);
            }
            else
            {
                _selectedCells.Add(cell);

                // Every selected icon is compared with the first one, and a single difference
                // counts as a mismatch.
                if(_selectedCells.Count >= SELECTION_COUNT)
                {
                    bool match = true;
                    Adulthood3LevelGameMatchingCell.Icon icon = _selectedCells[0].CurrentIcon;
                    foreach (var item in _selectedCells)
                    {
                        if(item.CurrentIcon != icon)
                        {
                            match = false;
                            break;
                        }
                    }

                    if (match)
                    {
                        StartCoroutine(coroutine_SolveSelection());
                    }
                    else
                    {
                        StartCoroutine(coroutine_ClearSelection());
                    }
                }
            }
        }

        private IEnumerator coroutine_SolveSelection()
        {
            if (OnSelectionSolved != null)
            {
                OnSelectionSolved.Invoke();
            }

            CurrentState = State.Animating;
            // The selection is copied because it is cleared after the wait while the popped cells
            // are still animating.
            List<Adulthood3LevelGameMatchingCell> animatingCells = new List<Adulthood3LevelGameMatchingCell>(_selectedCells);
            foreach (var item in animatingCells)
            {
                item.Pop();
            }

            // Pop runs its coroutine up to the first yield at once, so each popped cell is already
            // last in its column. The other cells then read their new sibling index and animate to
            // it. Example: popping row 2 of a seven-cell column moves rows 3–6 up to 2–5, and the
            // popped cell later snaps to row 6.
            foreach (var item in _cells)
            {
                if (!animatingCells.Contains(item))
                {
                    item.UpdatePositionFromSiblingIndex(false);
                }
            }

            yield return WaitForSeconds(0.2f);

            // Selected cells keep their highlight until this clear, because the cell background
            // follows IsCellSelected.
            _selectedCells.Clear();

            CurrentState = State.Interactive;
        }

        private IEnumerator coroutine_ClearSelection()
        {
            CurrentState = State.Animating;

            foreach (var item in _selectedCells)
            {
                item.Shake();
            }

            yield return WaitForSeconds(0.3f);

            _selectedCells.Clear();

            CurrentState = State.Interactive;
        }
    }
}
