/*
 * Draws a translucent rectangle over a range of grid cells, to show where a dragged item would
 * land. The owning grid creates it, calls Setup once, then moves and resizes it with SetDimensions
 * and tints it with SetState as the item moves.
 */
using UnityEngine;

namespace Levels.Minigames.Grid
{
	public class GridMinigameCellBackground : AbstractMonoBehaviour
	{
		public enum State
		{
			Valid,
			Invalid
		}

        #region Members
        /// <summary>
        /// These are the fixed tints for the two states. They replace the dim default colour set in
        /// Awake once a state is set.
        /// </summary>
        private static readonly Color COLOR_VALID = new Color32(7, 199, 0, 128);
		private static readonly Color COLOR_INVALID = new Color32(236, 34, 0, 170);
		private GridMinigame _grid;
		private SpriteRenderer _renderer;
		private State _state;
        #endregion

        #region Continuous Methods
        protected override void Awake()
		{
			base.Awake();

			_renderer = gameObject.AddComponent<SpriteRenderer>();
			// This is the top of the 16-bit sorting range, so the background draws above other
			// renderers in its layer.
			_renderer.sortingOrder = 32767;
			_renderer.sortingLayerName = SpriteLayer.Background.ToString();
			// Sliced mode is what makes renderer.size take effect. Both SetDimensions and
			// Setup(Vector2) rely on it.
			_renderer.drawMode = SpriteDrawMode.Sliced;
            _renderer.color = new Color(0f, 0f, 0f, 0.25f);
        }
        #endregion Continuous Methods

        #region Public Methods
        /// <summary>
        /// Awake has already added the renderer, because AddComponent runs Awake at once on an
        /// active object.
        /// </summary>
        public void Setup(GridMinigame grid, Sprite sprite)
		{
			transform.SetParent(grid.transform);
			transform.ResetLocalTransforms();

			_grid = grid;
			_renderer.sprite = sprite;
		}

		public void Setup(Vector2 size)
		{
			_renderer.size = size;
		}

		/// <summary>
		/// The range is clamped into the grid first, so an off-grid preview still shows the part
		/// that overlaps. The rectangle is placed at the top-left corner of the min cell, not its
		/// centre.
		/// </summary>
		public void SetDimensions(Int2 min, Int2 max)
		{
			if (min.x < 0) min.x = 0;
			if (min.y < 0) min.y = 0;
			if (max.x < 0) max.x = 0;
			if (max.y < 0) max.y = 0;

			if (min.x >= _grid.CellCount.x) min.x = _grid.CellCount.x - 1;
			if (min.y >= _grid.CellCount.y) min.y = _grid.CellCount.y - 1;
			if (max.x >= _grid.CellCount.x) max.x = _grid.CellCount.x - 1;
			if (max.y >= _grid.CellCount.y) max.y = _grid.CellCount.y - 1;

			Int2 dimensions = max - min;

			Vector3 position = _grid.GetCellPosition(min);
			position.x -= _grid.CellSize.x * 0.5f;
			position.y += _grid.CellSize.y * 0.5f;
			transform.localPosition = position;

			Vector2 size = Vector2.zero;
			// For example, a range two cells wide (dimensions.x = 1) with 0.1 cells and 0.02
			// spacing is 0.1 * 2 + 0.02 = 0.22 wide.
			size.x = _grid.CellSize.x * (dimensions.x + 1) + _grid.CellSpacing.x * dimensions.x;
			size.y = _grid.CellSize.y * (dimensions.y + 1) + _grid.CellSpacing.y * dimensions.y;
			_renderer.size = size;
        }

		public void SetState(State state)
		{
			_state = state;
			switch (_state)
			{
				case State.Valid:   { _renderer.color = COLOR_VALID; } break;
				case State.Invalid: { _renderer.color = COLOR_INVALID; } break;
				default:            { Debug.LogWarning("State." + _state + " has not been configured"); } break;
			}
		}
        #endregion Public Methods
    }
}
