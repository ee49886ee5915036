/*
 * Runs a 3 by 3 pair-matching board of money values. Awake clones the template cell into the grid,
 * and StartGame fills the cells through SetupCells and opens input. Each click goes to
 * OnCellClicked, which toggles the cell in _selectedCells. Once two cells are chosen, it compares
 * their values and runs a coroutine that either solves the pair or flashes and clears it, holding
 * the state at Animating meanwhile. When fewer than two unsolved cells remain, the board is
 * refilled. Controller input and an optional autoplayer both act through the same click path, and
 * CompleteGame locks the state at Complete and solves whatever is left.
 */
using RektTransform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Levels.Minigames.Work
{
	[RequireComponent(typeof(CanvasGroup))]
	public class WorkMinigame : ControllerInputMonoBehaviour
	{
		private const int COLUMN_COUNT = 3;
		private const int ROW_COUNT = 3;

        /// <summary>
        /// When set, the board plays itself through coroutine_Autocomplete, and both pointer input
        /// and the controller highlight are turned off.
        /// </summary>
        [SerializeField] private bool _autocomplete;

        [Header("UI Elements")]
        [SerializeField] private RectTransform _maskPanel;
        [SerializeField] private WorkMinigameCell _templateCell;

        [Header("Audio")]
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxSelect;
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxCorrect;
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxIncorrect;
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxHovered;

        [Header("Controller")]
        [SerializeField] private RectTransform _controllerSelection;

        private CanvasGroup _canvasGroup;
		private State _state;
		private List<WorkMinigameCell> _cells;
		private List<WorkMinigameCell> _selectedCells;
		/// <summary>
		/// Index into _cells, which is filled row by row, so a cell's index in the list is y * 3 +
		/// x.
		/// </summary>
		private int _hoveredCellIndex;
        /// <summary>
        /// Counts mismatched pairs over the component's whole life and is never reset.
        /// </summary>
        private int _wrongCount;

		public State CurrentState
		{
			get => _state;
			// Once the state is Complete, later assignments are ignored, so coroutines that end by
			// setting Interactive cannot reopen a finished game.
			private set
			{
				if (_state != State.Complete)
				{
					_state = value;
				}
			}
		}

		public event Action OnSelectionSolved;
		public event Action OnInteractionEvent;

		protected override void Awake()
		{
			base.Awake();

			_canvasGroup = GetComponent<CanvasGroup>();
			if (_canvasGroup == null)
			{
				_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			}

			_selectedCells = new List<WorkMinigameCell>();

			// Enable for setup
			_templateCell.gameObject.SetActive(true);

			_cells = new List<WorkMinigameCell>();
			// The panel is split evenly, and each cell is anchored at its column times the cell
			// width and its row times the cell height.
			Vector2 cellSize = new Vector2(_maskPanel.GetWidth() / COLUMN_COUNT, _maskPanel.GetHeight() / ROW_COUNT);
			for (int y = 0; y < ROW_COUNT; y++)
			{
				for (int x = 0; x < COLUMN_COUNT; x++)
				{
					var cell = Instantiate(_templateCell, _templateCell.transform.parent, true);
					var position = new Vector2(cellSize.x * x, cellSize.y * y);
					cell.Init(this, cellSize, position, MathUtils.IndexFrom2D(x, y, COLUMN_COUNT));
					cell.OnClickEvent += OnCellClicked;
					_cells.Add(cell);
				}
			}

			// Disable and hide
			_templateCell.gameObject.SetActive(false);

            if (_autocomplete)
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
            }

            GameCore.OnInputTypeChanged += InputTypeChanged;

			// The highlight frame shows only under controller input on a board that is not
			// autoplaying, and it follows later input type changes.
			_controllerSelection.gameObject.SetActive(GameCore.UsingController && !_autocomplete);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			GameCore.OnInputTypeChanged -= InputTypeChanged;
		}

		private void InputTypeChanged(GameCore.InputType type)
		{
			_controllerSelection.gameObject.SetActive(type == GameCore.InputType.Controller && !_autocomplete);
		}

		protected override void LateUpdate()
		{
			// Controller moves and presses are ignored while a pair animates, after completion,
			// and on an autoplaying board.
			if (!ControllerInputEnabled || CurrentState != State.Interactive || _autocomplete)
			{
				return;
			}

			if (ControllerUtils.InteractDown)
			{
				// A press on a solved cell does nothing, which matches the pointer path that also
				// ignores solved cells.
				if (!_cells[_hoveredCellIndex].IsSolved)
				{
					OnCellClicked(_cells[_hoveredCellIndex]);
				}
			}
			else
			{
				int nextIndex = ControllerUtils.GetArrayGridInput(_hoveredCellIndex, _cells.Count, COLUMN_COUNT, false);
				if (nextIndex != _hoveredCellIndex)
				{
					_hoveredCellIndex = nextIndex;
					_controllerSelection.position = _cells[_hoveredCellIndex].transform.position;

					if (_sfxHovered != null)
					{
						_sfxHovered.Play();
					}
				}
			}
		}

		public void StartGame()
		{
			SetupCells();
			CurrentState = State.Interactive;
			ControllerInputEnabled = true;
		}

		public void CompleteGame()
		{
			ControllerInputEnabled = false;
			CurrentState = State.Complete;
			StartCoroutine(coroutine_Complete());
		}

		private void SetupCells()
		{
			// Get all values
			int maxValue = (int)Mathf.Ceil((COLUMN_COUNT * ROW_COUNT) / 2.0f);
			// Ceil of 9 / 2 gives five values, which are doubled below into ten entries for the
			// nine cells.
			float[] values = new float[maxValue];
			for (int i = 0; i < maxValue; i++)
			{
				int randomVariantSetup = UnityEngine.Random.Range(1, 4);
				// The first three slots are forced to one, two and three digits so every board
				// mixes sizes. Integer ranges exclude the upper bound, giving 1-8, 10-98 and
				// 100-198.
				if (i == 0) { randomVariantSetup = 1; }
				if (i == 1) { randomVariantSetup = 2; }
				if (i == 2) { randomVariantSetup = 3; }
				switch (randomVariantSetup)
				{
					case 1: values[i] = UnityEngine.Random.Range(1, 9); break;
					case 2: values[i] = UnityEngine.Random.Range(10, 99); break;
					case 3: values[i] = UnityEngine.Random.Range(100, 199); break;
				}
			}

			// Copy contents
			var selections = new List<float>();
			// Each value goes in twice so that it forms a pair.
			for (int i = 0; i < values.Length; i++)
			{
				selections.Add(values[i]);
				selections.Add(values[i]);
			}

			// Shuffle
			selections.SortRandom();

			// Only the first nine of the ten entries are used, so one value is usually left
			// without a partner, and two slots may also draw the same number and allow extra
			// matches.
			for (int i = 0; i < _cells.Count; i++)
			{
				_cells[i].Setup(selections[i]);
			}

			// Every refill also restarts the autoplayer.
			if (_autocomplete)
			{
				StartCoroutine(coroutine_Autocomplete());
			}
		}

		public bool IsCellSelected(WorkMinigameCell cell)
		{
			return _selectedCells.Contains(cell);
		}

		public bool IsCellHovered(WorkMinigameCell cell)
		{
			if (!GameCore.UsingController || CurrentState != State.Interactive)
			{
				return false;
			}

			// The hover highlight applies only while a controller is in use and the board is
			// interactive.
			return _cells.IndexOf(cell) == _hoveredCellIndex;
		}

		private void OnCellClicked(WorkMinigameCell cell)
		{
			// Raised for every click, including deselects and autoplayer clicks.
			OnInteractionEvent?.Invoke();

			// Clicking a selected cell again deselects it.
			if (_selectedCells.Contains(cell))
			{
				_selectedCells.Remove(cell);
				HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
			}
			else
			{
				_selectedCells.Add(cell);
				// A second pick decides the pair at once. While the coroutine runs, the state is
				// Animating, so pointer and controller input wait until it clears the selection.
				if (_selectedCells.Count >= 2)
				{
					// Check if correct
					if (Mathf.Abs(_selectedCells[0].Value) == Mathf.Abs(_selectedCells[1].Value))
					{
						_sfxCorrect.Play();
						HapticFeedback.Trigger(HapticFeedbackPattern.NotificationSuccess);
						StartCoroutine(coroutine_SolveSelection());
					}
					else
					{
						_sfxIncorrect.Play();
						HapticFeedback.Trigger(HapticFeedbackPattern.NotificationFailure);
						StartCoroutine(coroutine_ClearSelection());

						_wrongCount++;
						// Testing equality rather than a threshold makes this fire once, on the
						// third mistake.
						if (_wrongCount == 3)
						{
							PunkAchievements.AchievementManager.Instance.SetAchievement(PunkAchievements.Achievement.ID.BadAccountant);
						}
					}
				}
				else
				{
					HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);
					_sfxSelect.Play();
				}
			}
		}

		private int GetRemainingCount()
		{
			int count = 0;
			foreach (var cell in _cells)
			{
				if (!cell.IsSolved) { count++; }
			}
			return count;
		}

		/// <summary>
		/// Half a second after completion, every cell that is still unsolved is solved.
		/// </summary>
		private IEnumerator coroutine_Complete()
		{
			yield return WaitForSeconds(0.5f);

			foreach (var cell in _cells)
			{
				if (!cell.IsSolved)
				{
					cell.Solve();
				}
			}
		}

		private IEnumerator coroutine_SolveSelection()
		{
			// Raised before the pair is marked solved.
			OnSelectionSolved?.Invoke();

			CurrentState = State.Animating;

			// Solve
			foreach (var cell in _selectedCells)
			{
				cell.Solve();
			}

			// Wait for animation
			yield return WaitForSeconds(0.2f);

			_selectedCells.Clear();

			// Reset all
			if (_state != State.Complete && GetRemainingCount() < 2)
			{
				// Reached when fewer than two unsolved cells remain (with nine cells, after four
				// pairs) and the game is not complete. The refill re-runs Setup on every cell,
				// which clears their solved flags.
				yield return WaitForSeconds(0.5f);
				SetupCells();
				yield return WaitForSeconds(1.0f);
			}

			// Has no effect if CompleteGame ran in the meantime.
			CurrentState = State.Interactive;
		}

		private IEnumerator coroutine_ClearSelection()
		{
			CurrentState = State.Animating;

			foreach (var cell in _selectedCells)
			{
				cell.Incorrect();
			}

			// Wait for animation
			yield return WaitForSeconds(0.3f);

			_selectedCells.Clear();

			CurrentState = State.Interactive;
		}

        private IEnumerator coroutine_Autocomplete()
        {
			var allChoices = new List<WorkMinigameCell>(_cells);

            yield return WaitForSeconds(1.0f);

            // Runs after the one-second wait so the cells' delayed Setup coroutines (up to 0.3 s)
            // have assigned their values, and it keeps only cells whose value has a partner.
            var choices = allChoices.GroupBy(i => i.Value).Where(group => group.Count() > 1).SelectMany(group => group).ToList();
            while (choices.Count > 1)
            {
                var first = choices.PickRandom();
                var second = first;
                // Takes the last other cell with the same value, and if none is found, second
                // stays equal to first.
                for (int i = 0; i < choices.Count; i++)
                {
                    if (choices[i] != first && (choices[i].Value == first.Value))
                    {
                        second = choices[i];
                    }
                }

                OnCellClicked(first);
                yield return WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
                OnCellClicked(second);

                // Matched cells leave the pool, so the loop ends once fewer than two remain.
                if (first != second && (first.Value == second.Value))
                {
                    if (choices.Contains(first))
                    {
                        choices.Remove(first);
                    }
                    if (choices.Contains(second))
                    {
                        choices.Remove(second);
                    }
                }

                yield return WaitForSeconds(UnityEngine.Random.Range(0.3f, 0.5f));
            }
        }

		/// <summary>
		/// Init lasts until StartGame, Animating blocks input during pair feedback, and Complete is
		/// final.
		/// </summary>
		public enum State
		{
			Init,
			Interactive,
			Animating,
			Complete,
		}
	}
}
