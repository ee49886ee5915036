/*
 * Poses a random addition with the second term missing and lets the player answer by dragging one
 * of eight numbered pieces onto an answer field, or by choosing one with a controller. Start
 * generates the terms and pieces and fills the labels, then hides the pieces one frame later, once
 * the grid layout has placed them; OnPuzzleStart then reveals the question and the pieces. The
 * touch and controller paths both end in OnPieceTouchEnd, which snaps a piece dropped on the field
 * and marks the puzzle solved if the piece's value equals the second term. Otherwise it shakes the
 * piece back and sets GotWrong. On completion input is disabled and the pieces fade out or follow
 * the camera, then hide.
 */
using System.Collections;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

namespace Puzzles.Math
{
	public class MathPuzzle : AbstractPuzzle
	{
		private const string FIRST_TERM_SUFFIX = " +";
		private const string SOLUTION_PREFIX = "= ";

		/// <summary>
		/// Controller navigation treats the pieces as a grid of PIECE_COUNT cells, and
		/// AssignSolutionValues needs PIECE_COUNT minus one values from 1 to 16 besides the answer,
		/// so the count cannot go above 16.
		/// </summary>
		private const int PIECE_COUNT = 8;

		[SerializeField]
		private MathPuzzlePiece _pieceTemplate;

		[SerializeField]
		private Text _firstTermLabel;

		[SerializeField]
		private Text _solutionLabel;

		[SerializeField]
		private Image _answerField;

		[SerializeField]
		private CanvasGroup _questionContainer;

		[SerializeField]
		private bool _isFirstPuzzle;

		[SerializeField]
		private bool _isFinalPuzzle;

		[Header("Audio")]
		[SerializeField]
		private StudioEventEmitter _pickUpSfx;

		[SerializeField]
		private StudioEventEmitter _putDownSfx;

		[SerializeField]
		private StudioEventEmitter _hoverSfx;

		[Header("Controller")]
		[SerializeField]
		private Transform _selectionBorder;


		private int _firstTerm;

		private int _secondTerm;

		private int _solution;

		private Transform _pieceContainer;

		private Transform _draggingPieceContainer;

		private MathPuzzlePiece[] _pieces;

		/// <summary>
		/// Keeps creation order, which is also grid order and ascending value order. The controller
		/// index and the selection border use this array, while _pieces is shuffled later only to
		/// randomize the order in which pieces are revealed.
		/// </summary>
		private MathPuzzlePiece[] _orderedPieces;

		/// <summary>
		/// The position in _orderedPieces of the piece the controller currently highlights.
		/// </summary>
		private int _index = 0;

		/// <summary>
		/// Set when a piece is picked up or selected, and cleared 0.8 seconds after a drop that
		/// does not solve the puzzle. While it is set, controller navigation and input-type changes
		/// are ignored.
		/// </summary>
		private bool _controllerLocked = false;

		public bool GotWrong { get; private set; }


		// Use this for initialization
		protected override void Start()
		{
			base.Start();

			GenerateQuestion();
			GeneratePieces();

			_firstTermLabel.text = _firstTerm + FIRST_TERM_SUFFIX;
			_solutionLabel.text = SOLUTION_PREFIX + _solution;

			// Requires one frame delay for layout group to properly position buttons
			FrameDelayedCallback(() =>
			         {
				         HideAllPieces();
			         });

			// A held piece is reparented here, out of _pieceContainer, and is moved back when it
			// returns or is rejected.
			_draggingPieceContainer = new GameObject("[DRAGGING PIECE CONTAINER]").transform;
			_draggingPieceContainer.SetParent(transform);


			// The question stays invisible and non-interactive until OnPuzzleStart.
			_questionContainer.alpha = 0;
			_questionContainer.blocksRaycasts = false;

			GameCore.OnInputTypeChanged += InputTypeChanged;

			_selectionBorder.gameObject.SetActive(false);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			GameCore.OnInputTypeChanged -= InputTypeChanged;
		}

		private void InputTypeChanged(GameCore.InputType type)
		{
			// Input-type changes are ignored before the puzzle starts, after it is solved, and
			// while a piece is held or moving.
			if (IsSolved || !Started || _controllerLocked)
			{
				return;
			}

			_selectionBorder.gameObject.SetActive(ControllerInputEnabled);
			_selectionBorder.transform.position = _orderedPieces[_index].transform.position;
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			if (!ControllerInputEnabled)
			{
				return;
			}

			if (_controllerLocked)
			{
				return;
			}

			if (ControllerUtils.InteractDown)
			{
				OnPieceSelected(_orderedPieces[_index]);
				return;
			}

			// Only a change of index moves the border and plays the hover sound, so holding still
			// costs nothing.
			int newIndex = ControllerUtils.GetArrayGridInput(_index, PIECE_COUNT, 4, true);
			if (newIndex != _index)
			{
				_index = newIndex;

				_selectionBorder.transform.position = _orderedPieces[_index].transform.position;
				if (_hoverSfx != null)
				{
					_hoverSfx.Play();
				}
			}
		}

		/// <summary>
		/// The integer Random.Range excludes its maximum. The result is either a first term of 10
		/// to 18 with a second term of 2 to 8, or a first term of 2 to 8 with a second term of 6 to
		/// 15. So the answer always lies between 2 and 15, for example 12 + 5 = 17.
		/// </summary>
		private void GenerateQuestion()
		{
			if (Random.value > 0.5f)
			{
				_firstTerm = Random.Range(10, 19);
				_secondTerm = Random.Range(2, 9);
			}
			else
			{
				_firstTerm = Random.Range(2, 9);
				_secondTerm = Random.Range(6, 16);
			}

			_solution = _firstTerm + _secondTerm;
		}

		private void GeneratePieces()
		{
			_pieceContainer = _pieceTemplate.transform.parent;

			_pieces = new MathPuzzlePiece[PIECE_COUNT];
			_orderedPieces = new MathPuzzlePiece[PIECE_COUNT];
			for (int i = 0; i < PIECE_COUNT; i++)
			{
				_pieces[i] = Instantiate(_pieceTemplate, _pieceContainer);
				_pieces[i].name = "[PIECE " + i + "]";

				_pieces[i].OnTouchBeginEvent += OnPieceTouchBegin;
				_pieces[i].OnTouchEndEvent += OnPieceTouchEnd;

				_orderedPieces[i] = _pieces[i];
			}

			AssignSolutionValues();

			_pieceTemplate.gameObject.SetActive(false);
		}

		/// <summary>
		/// The values 1 to 16 minus the answer give 15 candidates, which SortRandom reorders. The
		/// first seven are taken and the answer is added. Sorting then puts all eight in ascending
		/// order, so the answer's slot depends only on its value. For an answer of 5 the result
		/// could be 2, 3, 5, 9, 11, 12, 14, 16.
		/// </summary>
		private void AssignSolutionValues()
		{
			int[] exceptions = { _secondTerm };
			int[] range = Enumerable.Range(1, 16).Except(exceptions).ToArray();
			range.SortRandom();

			int[] values = range.Take(_pieces.Length - 1)
			                    .Concat(exceptions)
			                    .ToArray();

			System.Array.Sort(values);

			for (int i = 0; i < _pieces.Length; i++)
			{
				_pieces[i].Setup(values[i]);
			}
		}

		private void HideAllPieces()
		{
			foreach (MathPuzzlePiece piece in _pieces)
			{
				piece.gameObject.SetActive(false);
			}

			// Turning the layout group off after the pieces are placed stops it from repositioning
			// children when pieces later move, are reparented or are reactivated.
			_pieceContainer.GetComponent<UnityEngine.UI.GridLayoutGroup>().enabled = false;
		}

		private void DisableInput()
		{
			foreach (MathPuzzlePiece piece in _pieces)
			{
				piece.InputEnabled = false;
			}
			ControllerInputEnabled = false;
		}

		/// <summary>
		/// Only the held piece still receives pointer events. ControllerInputEnabled is left as it
		/// is, and _controllerLocked is what stops navigation meanwhile.
		/// </summary>
		private void DisableInputExcept(MathPuzzlePiece exception)
		{
			foreach (MathPuzzlePiece piece in _pieces)
			{
				if (piece != exception)
				{
					piece.InputEnabled = false;
				}
			}

			_selectionBorder.gameObject.SetActive(false);
		}

		private void EnableInput()
		{
			foreach (MathPuzzlePiece piece in _pieces)
			{
				piece.InputEnabled = true;
			}
			ControllerInputEnabled = true;
		}

		private void OnPieceTouchBegin(MathPuzzlePiece piece)
		{
			_controllerLocked = true;
			piece.transform.SetParent(_draggingPieceContainer);

			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);
			_pickUpSfx.Play();

			DisableInputExcept(piece);
		}

		private void OnPieceTouchEnd(MathPuzzlePiece piece)
		{
			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);

			// Overlap is tested on the x and y world rectangles of the piece and the answer field,
			// so any partial overlap counts as a drop on the field.
			if (RectOverlaps(piece.RectTransform, _answerField.rectTransform))
			{
				// Snap to answer field
				piece.SetTargetPosition(_answerField.transform.position);

				// Check if correct
				if (piece.Value == _secondTerm)
				{
					// This is the only place the solved state is set. When it is set, the input
					// re-enabling below is skipped, so the puzzle stays locked.
					_isSolved = true;
				}
				else
				{
					// The wrong piece goes back into the piece container and shakes at the answer
					// field before it tweens home.
					piece.transform.SetParent(_pieceContainer);
					piece.ShakeAndReturn(_answerField.transform.position);
					GotWrong = true;
				}
			}
			else
			{
				piece.ReturnToInitialPosition();
				piece.transform.SetParent(_pieceContainer);
			}

			_putDownSfx.Play();

			// Pointer input returns at once, but the selection border and controller navigation
			// wait 0.8 seconds. That matches a shake's 0.5 seconds plus its 0.3 second return, and
			// covers the 0.5 second return of a piece dropped elsewhere.
			if (!_isSolved)
			{
				EnableInput();
				this.RunDelayed(() =>
				           {
					           _selectionBorder.gameObject.SetActive(ControllerInputEnabled);
					           _controllerLocked = false;
				           }, 0.8f);
			}
		}

		/// <summary>
		/// The controller path tweens the piece to the centre of the answer field over 0.5 seconds
		/// and then runs the same drop logic as a touch, which finds it overlapping the field.
		/// Unlike a touch, the other pieces are not disabled here.
		/// </summary>
		private void OnPieceSelected(MathPuzzlePiece piece)
		{
			_controllerLocked = true;
			
			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);
			_pickUpSfx.Play();

			piece.transform.SetParent(_draggingPieceContainer);
			_selectionBorder.gameObject.SetActive(false);

			StartCoroutine(Easing.tweenPosition_cr(
				piece.transform,
				false,
				piece.transform.position,
				_answerField.transform.position,
				0.5f,
				Easing.Type.QuadOut,
				null,
				() =>
				{
					OnPieceTouchEnd(piece);
				}));
		}

		protected override void OnPuzzleStart()
		{
			base.OnPuzzleStart();

			_questionContainer.blocksRaycasts = true;

			// The first puzzle slides in its question and pieces in sequence. Later puzzles show
			// everything at once with a shake and enable controller input themselves.
			StartCoroutine(_isFirstPuzzle ? coroutine_ShowPuzzle() : coroutine_ShowNextPuzzle());
		}


		protected override void OnPuzzleComplete()
		{
			base.OnPuzzleComplete();

			DisableInput();

			if (_isFinalPuzzle)
			{
				StartCoroutine(coroutine_Hide());
			}
			else
			{
				StartCoroutine(coroutine_CrossfadeBetweenPuzzles());
			}

			HapticFeedback.Trigger(HapticFeedbackPattern.NotificationSuccess);
		}

		private static bool RectOverlaps(RectTransform rect1, RectTransform rect2)
		{
			// GetWorldCorners fills corners in the order bottom-left, top-left, top-right,
			// bottom-right, so the first and third corners give the rect's minimum and its size; z
			// is dropped.
			Vector3[] corners = new Vector3[4];
			Vector3[] corners2 = new Vector3[4];

			rect1.GetWorldCorners(corners);
			rect2.GetWorldCorners(corners2);

			Rect rect =  new Rect(corners[0], (Vector2) (corners[2] - corners[0]));

			Rect rect_2 =  new Rect(corners2[0], (Vector2) (corners2[2] - corners2[0]));
			return rect.Overlaps(rect_2);
		}

		private IEnumerator coroutine_ShowPuzzle()
		{
			// Only the reveal order is randomized. _orderedPieces and the grid positions are
			// unaffected.
			_pieces.SortRandom();
			yield return Easing.TweenLocalPosition(_questionContainer.transform, _questionContainer.transform.localPosition + Vector3.down * 32, _questionContainer.transform.localPosition, 0.5f, Easing.Type.Linear, (float value) => { _questionContainer.alpha = value; }, null);

			for (int i = 0; i < _pieces.Length; i++)
			{
				MathPuzzlePiece piece = _pieces[i];
				piece.gameObject.SetActive(true);
				// Each piece rises from 1024 units below its place, starting 0.01 seconds after
				// the previous one. These tweens are not awaited.
				Easing.TweenLocalPosition(piece.transform, piece.transform.localPosition + Vector3.down * 1024, piece.transform.localPosition, 0.5f, Easing.Type.QuadOut);
				yield return new WaitForSeconds(0.01f);
			}

			yield return new WaitForSeconds(0.5f);

			// The border appears only after the wait, by which time the last piece's 0.5 second
			// tween has finished.
			_selectionBorder.gameObject.SetActive(ControllerInputEnabled);
			_selectionBorder.transform.position = _orderedPieces[_index].transform.position;
		}

		private IEnumerator coroutine_ShowNextPuzzle()
		{
			Easing.TweenLocalPosition(_questionContainer.transform, _questionContainer.transform.localPosition + Vector3.down * 32, _questionContainer.transform.localPosition, 0.5f, Easing.Type.Linear, (float value) => { _questionContainer.alpha = value; }, null);

			// coroutine_Hide later fades out this CanvasGroup through GetComponent.
			_pieceContainer.gameObject.AddComponent<CanvasGroup>().alpha = 1;

			foreach (MathPuzzlePiece piece in _pieces)
			{
				piece.gameObject.SetActive(true);
				StartCoroutine(coroutine_ShakePiece(piece.transform, 0.5f));
			}

			ControllerInputEnabled = true;
			_selectionBorder.gameObject.SetActive(ControllerInputEnabled);
			_selectionBorder.transform.position = _orderedPieces[_index].transform.position;
			yield break;
		}

		private IEnumerator coroutine_ShakePiece(Transform piece, float time)
		{
			float startTime = Time.time;
			// The shake has two halves: the piece tilts from 0 to 10 degrees, then eases back to 0
			// with BackOut. A time of 0.5 gives 0.25 seconds for each half.
			float endTime = startTime + time * 0.5f;
			while (Time.time < endTime)
			{
				float t = Mathf.InverseLerp(startTime, endTime, Time.time);
				piece.transform.SetLocalEulerAngles(z: Easing.Ease(Easing.Type.QuadOut, 0, 10, t));
				yield return null;
			}

			startTime = Time.time;
			endTime = startTime + time * 0.5f;
			while (Time.time < endTime)
			{
				float t = Mathf.InverseLerp(startTime, endTime, Time.time);
				piece.transform.SetLocalEulerAngles(z: Easing.Ease(Easing.Type.BackOut, 10, 0, t));
				yield return null;
			}
		}

		private IEnumerator coroutine_Hide()
		{
			CanvasGroup canvasGroup = _pieceContainer.gameObject.GetComponent<CanvasGroup>();
			Vector3 startPosition = _pieceContainer.transform.localPosition;
			Vector3 endPosition = startPosition + Vector3.down * 64;

			float startTime = Time.time;
			float endTime = startTime + 0.5f;
			while (Time.time < endTime)
			{
				float t = Mathf.InverseLerp(startTime, endTime, Time.time);
				float value = Easing.Ease(Easing.Type.QuadOut, 0, 1, t);
				_pieceContainer.transform.localPosition = Vector3.Lerp(startPosition, endPosition, value);
				// Alpha falls linearly with t while the position uses the eased value.
				canvasGroup.alpha = 1 - t;
				yield return null;
			}

			_pieceContainer.transform.localPosition = endPosition;
			canvasGroup.alpha = 0;
		}

		private IEnumerator coroutine_CrossfadeBetweenPuzzles()
		{
			// The offset is captured before the one-second wait. For the following second the
			// container is held at that height relative to the camera, and is then deactivated.
			float cameraOffset = _pieceContainer.transform.position.y - LevelCamera.Instance.transform.position.y;
			yield return new WaitForSeconds(1f);

			float startTime = Time.time;
			float endTime = startTime + 1f;
			while (Time.time < endTime)
			{
				yield return null;
				_pieceContainer.transform.SetPosition(y: LevelCamera.Instance.transform.position.y + cameraOffset);
			}

			_pieceContainer.gameObject.SetActive(false);
		}
	}
}
