/*
 * Runs a scrolling level of stacked jigsaw puzzles. The first touch that ends after a one-second
 * grace period completes the year card, and scrolling is enabled once the fade time has passed.
 * Update watches the scroll position and floats in the current puzzle's pieces once the strip
 * reaches that puzzle. When a puzzle completes, its colliders turn off and it shrinks. The next
 * puzzle slides in, the finished puzzle's reason cards rise into view, and earlier puzzles,
 * borders, reasons and the title card shift down before the scroller recalculates. After the last
 * puzzle the end button appears, and pressing it completes the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Puzzles.Jigsaw;

namespace Levels.Fragments
{
    public class FragmentsLevel : AbstractLevel
    {

        /// <summary>
        /// Touches that end while Time.time is under this value are ignored.
        /// </summary>
        private const float TOUCH_GRACE_PERIOD = 1.0f;
        private const float FADE_TIME = 1.0f;
        private const float PUZZLE_SCALE = 0.5f;
        private const float BORDER_SCALE = 1.00352f;

        [Header("Years intro")]
        [SerializeField]
        private ContentSequence _contentSequence;
        [SerializeField]
        private ContentNode _yearCard;

        [Header("Object references")]
        [SerializeField]
        private RectTransform _titleCard;
        [SerializeField]
        private JigsawPuzzle[] _puzzles;
        [SerializeField]
        private Transform[] _borders;
        [SerializeField]
        private NavButton _endButton;
        [SerializeField]
        private StripScroller _stripScroller;

        [Header("Reasons image references")]
        [SerializeField]
        private RectTransform[] _reasonGroup1;
        [SerializeField]
        private RectTransform[] _reasonGroup2;
        [SerializeField]
        private RectTransform[] _reasonGroup3;

        private int _currentPuzzleIndex = 0;
        private bool _currentPuzzleShown = false;

        /// <summary>
        /// Built in Start from the three serialized groups. Entry i holds the cards revealed after
        /// puzzle i is completed, which then move down with that puzzle.
        /// </summary>
        private RectTransform[][] _reasonGroups;

        protected override void Start()
        {
            base.Start();

            _endButton.OnClickEvent += OnEndButtonPress;

            foreach (JigsawPuzzle p in _puzzles)
            {
                p.OnPuzzleCompleteEvent += OnPuzzleComplete;
                p.gameObject.SetActive(false);
            }

            foreach(Transform t in _borders)
            {
                t.gameObject.SetActive(false);
            }

            // Only the first puzzle and its border start active. Its pieces stay hidden until the
            // strip is scrolled to it.
            _puzzles[0].ContentNode.StartNode();
            _puzzles[0].gameObject.SetActive(true);
            _borders[0].gameObject.SetActive(true);

            foreach(JigsawPuzzlePiece piece in _puzzles[0].Pieces)
            {
                piece.gameObject.SetActive(false);
            }

            _endButton.SetStateImmediate(NavButtonState.Hidden);

            TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;

            _reasonGroups = new RectTransform[][] { _reasonGroup1, _reasonGroup2, _reasonGroup3 };
            foreach(RectTransform[] group in _reasonGroups)
            {
                foreach(RectTransform reason in group)
                {
                    reason.gameObject.SetActive(false);
                }
            }
        }

        protected override void Update()
        {
            base.Update();

            // This fires once per puzzle: _currentPuzzleShown blocks repeats and is cleared on
            // completion. For example, if the region centre y is -5, it fires when ScrollPosition
            // reaches 4.9, because of the 0.1 tolerance.
            if(_currentPuzzleIndex < _puzzles.Length && _puzzles[_currentPuzzleIndex] != null && !_currentPuzzleShown &&
                _stripScroller.ScrollPosition >= -_puzzles[_currentPuzzleIndex].CameraRegion.Center.y - 0.1f)
            {
                _currentPuzzleShown = true;
                OnPuzzleScrolledTo(_puzzles[_currentPuzzleIndex]);
            }
        }

        private void OnTouchEnd(TouchInfo touch)
        {
            if (Time.time < TOUCH_GRACE_PERIOD)
                return;

            // The handler unsubscribes itself, so only the first qualifying touch has an effect.
            TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
            _yearCard.CompleteNode();
            TimeDelayedCallback(FADE_TIME, () => {
                // Enable scrolling
                _stripScroller.EnableScrolling();
            });
        }

        private void OnEndButtonPress()
        {
            CompleteLevel();
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            Debug.Log("Completing puzzle " + puzzle.Name);
            // Turning off the finished puzzle's colliders keeps its pieces from being hit after
            // completion.
            foreach(Collider2D c in puzzle.GetComponentsInChildren<Collider2D>())
            {
                c.enabled = false;
            }

            _currentPuzzleIndex++;
            _currentPuzzleShown = false;
            // With three puzzles, completing puzzle 0 starts puzzle 1's node, shrinks puzzle 0,
            // slides puzzle 1 in, reveals reason group 0 and shifts earlier content down.
            // Completing the last puzzle only shrinks it, shifts earlier content and shows the end
            // button; no reason group is revealed for it.
            if (_currentPuzzleIndex < _puzzles.Length)
            {
                _puzzles[_currentPuzzleIndex].ContentNode.StartNode();
                ZoomPuzzle(_currentPuzzleIndex - 1);
                ShowPuzzle(_currentPuzzleIndex);
                StartCoroutine(coroutine_MoveReasonsUp(_reasonGroups[_currentPuzzleIndex-1]));
                StartCoroutine(coroutine_MoveEverythingDown(_currentPuzzleIndex - 1));
            }
            else
            {
                ZoomPuzzle(_currentPuzzleIndex - 1);
                StartCoroutine(coroutine_MoveEverythingDown(_currentPuzzleIndex - 1));
                
                _endButton.SetState(NavButtonState.Visible);
                _endButton.GetComponent<ContentNode>().StartNode();
            }
        }

        private void ZoomPuzzle(int index)
        {
            // Both scales take 3.4 s. coroutine_MoveEverythingDown waits 3.6 s, so the shift
            // starts after the zoom ends.
            Easing.TweenScale(_puzzles[index].transform, _puzzles[index].transform.localScale, Vector3.one * PUZZLE_SCALE, 3.4f, Easing.Type.QuadInOut);
            Easing.TweenScale(_borders[index].transform, _borders[index].transform.localScale, Vector3.one * BORDER_SCALE, 3.4f, Easing.Type.QuadInOut);
        }

        private void ShowPuzzle(int index)
        {
            _puzzles[index].gameObject.SetActive(true);
            _borders[index].gameObject.SetActive(true);
            // The puzzle and border rise from one unit below their placed position over 1 s. The
            // pieces are hidden here and are activated by the float-in.
            Easing.TweenPosition(_puzzles[index].transform, _puzzles[index].transform.position + Vector3.down * 1f, _puzzles[index].transform.position, 1f, Easing.Type.QuadOut);
            Easing.TweenPosition(_borders[index].transform, _borders[index].transform.position + Vector3.down * 1f, _borders[index].transform.position, 1f, Easing.Type.QuadOut);

            foreach(JigsawPuzzlePiece piece in _puzzles[index].Pieces)
            {
                piece.gameObject.SetActive(false);
            }
        }

        private void OnPuzzleScrolledTo(JigsawPuzzle puzzle)
        {
            StartCoroutine(coroutine_PiecesFloatIn(puzzle));
        }

        private IEnumerator coroutine_MoveReasonsUp(RectTransform[] group)
        {
            // After a 2.5 s delay, each card rises 1024 local units from below into its placed
            // position over 2.4 s.
            yield return new WaitForSeconds(2.5f);

            foreach(RectTransform card in group)
            {
                card.gameObject.SetActive(true);
                Easing.TweenLocalPosition(card, card.transform.localPosition + Vector3.down * 1024f, card.transform.localPosition, 2.4f, Easing.Type.QuadOut);
            }

            yield return null;
        }

        /// <summary>
        /// Works like the Growing float-in, except that each piece is also activated here, because
        /// Start and ShowPuzzle hid it. Each piece starts at its unit direction from the origin and
        /// eases to zero over 1–2 s, with bounds limiting off for 2 s.
        /// </summary>
        private IEnumerator coroutine_PiecesFloatIn(JigsawPuzzle puzzle)
        {
            puzzle.limitPiecesToBounds = false;

            puzzle.Show();

            foreach (JigsawPuzzlePiece piece in puzzle.Pieces)
            {
                piece.gameObject.SetActive(true);
                Vector3 outPosition = piece.transform.localPosition.normalized;
                piece.PositionOffset = outPosition;
                piece.SetPositionsInstantly();

                float delay = UnityEngine.Random.Range(1f, 2f);
                Easing.TweenValue(0f, 1f, delay, Easing.Type.CubicOut, (t) => {
                    piece.PositionOffset = Vector3.Lerp(outPosition, Vector3.zero, t);
                }, () => {
                    piece.PositionOffset = Vector3.zero;
                });
            }

            yield return new WaitForSeconds(2.0f);

            puzzle.limitPiecesToBounds = true;
        }

        /// <summary>
        /// Index is the puzzle just completed, and only puzzles before it move. For example,
        /// completing puzzle 2 moves puzzles 0 and 1 with their borders and reason cards. Puzzles
        /// shift 0.20507812 in their local space, while borders, reasons and the title card shift
        /// 420, because they sit in a different space. The title card moves only from the second
        /// completion onward. The scroller recalculates after the 1.4 s tweens end.
        /// </summary>
        private IEnumerator coroutine_MoveEverythingDown(int index)
        {
            yield return new WaitForSeconds(3.6f);

            for(int i = 0; i < index; i++)
            {
                JigsawPuzzle puzzle = _puzzles[i];
                puzzle.TweenLocalPosition(puzzle.transform.localPosition, new Nullable3(null, puzzle.transform.localPosition.y - 0.20507812f, null), 1.4f, Easing.Type.QuadOut);
                Transform border = _borders[i];
                border.TweenLocalPosition(border.transform.localPosition, new Nullable3(null, border.transform.localPosition.y - 420f, null), 1.4f, Easing.Type.QuadOut, TimeManager.Layer.Default, false);

                foreach(RectTransform reasons in _reasonGroups[i])
                {
                    reasons.TweenLocalPosition(reasons.localPosition, new Nullable3(null, reasons.transform.localPosition.y - 420f, null), 1.4f, Easing.Type.QuadOut, TimeManager.Layer.Default, false);
                }
            }

            if(index > 0)
            {
                _titleCard.TweenLocalPosition(_titleCard.localPosition, new Nullable3(null, _titleCard.transform.localPosition.y - 420f, null), 1.4f, Easing.Type.QuadOut, TimeManager.Layer.Default, false);
            }

            yield return new WaitForSeconds(1.4f);

            _stripScroller.RecalculatePositions();
        }
    }
}
