/*
 * Runs a level where a row of jigsaw puzzles is solved one after another, each with its own
 * caption, and then the finished puzzles are stacked into a strip the player can scroll. The start
 * button advances the content sequence. StartFirstPuzzle then shows puzzle 0. Each puzzle's show
 * event floats its pieces in and swaps in the caption for the current index. Each completion event
 * advances that index and shows the next puzzle. After the last completion the outro rises back
 * into place and the puzzles are restacked vertically. Scrolling is then enabled, every collider
 * is switched off, and the end button appears; pressing it completes the level.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Puzzles.Jigsaw;

namespace Levels.Growing3
{
    public class Growing3Level : AbstractLevel
    {
        [SerializeField]
        private ContentSequence _contentSequence;

        [SerializeField]
        private Material _butterflyMaterial;
        [SerializeField]
        private Renderer _frame;

        [SerializeField]
        private JigsawPuzzle[] _puzzles;

        [Header("Intro")]
        [SerializeField]
        private Transform _intro;
        [SerializeField]
        private CanvasGroup _titleCard;
        [SerializeField]
        private NavButton _startButton;

        [Header("Outro")]
        [SerializeField]
        private GameObject _outro;
        [SerializeField]
        private NavButton _endButton;

        [SerializeField]
        [HideInInspector]
        private GrowingLevelLabel[] _captions;
        /// <summary>
        /// Index of the puzzle in play. It is advanced before the next puzzle is shown, so
        /// OnPuzzleShow reads the index of the puzzle being shown and picks the matching caption.
        /// </summary>
        private int _currentPuzzleIndex = 0;

        /// <summary>
        /// Holds the outro's original y. It is recorded in Awake, before Start drops the outro one
        /// unit, so MoveOutro can tween it back.
        /// </summary>
        private float _outroYPosition;

        private StripScroller _stripScroller;

        /// <summary>
        /// Collected including inactive children, so colliders on objects that are still hidden at
        /// Awake are also switched off at the end.
        /// </summary>
        private Collider2D[] _colliders;

        protected override void Awake()
        {
            base.Awake();

            // Hook up events
            foreach (JigsawPuzzle p in _puzzles)
            {
                // Both handlers count events rather than checking which puzzle sent them, so they
                // assume puzzles complete in array order.
                p.OnPuzzleCompleteEvent += OnPuzzleComplete;
                p.OnPuzzleShowEvent += OnPuzzleShow;
            }

            _outroYPosition = _outro.transform.position.y;

            _stripScroller = FindObjectOfType<StripScroller>();

            _colliders = GetComponentsInChildren<Collider2D>(true);
        }

        protected override void Start()
        {
            base.Start();

            _startButton.SetStateImmediate(NavButtonState.Hidden);
            _startButton.OnClickEvent += OnStartPressed;
            TimeDelayedCallback(1.0f, () => {
                _startButton.SetState(NavButtonState.Visible);
            });

            _endButton.OnClickEvent += OnEndPressed;

            foreach (JigsawPuzzle p in _puzzles)
            {
                p.Hide();
            }

            // The first caption appears instantly; each later caption waits for its puzzle to be
            // shown.
            _captions[0].Show(0f);

            _frame.gameObject.SetActive(false);

            LoadSavedTexture();

            _outro.transform.position = _outro.transform.position + Vector3.down;
        }

        private void OnStartPressed()
        {
            _contentSequence.Next();
            _startButton.SetState(NavButtonState.Hidden);
        }

        private void OnEndPressed()
        {
            CompleteLevel();
        }

        /// <summary>
        /// With three puzzles, the first two completions show puzzles 1 and 2. The third completion
        /// makes the index 3, equal to the length, and runs the end sequence instead.
        /// </summary>
        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            _currentPuzzleIndex++;
            if(_currentPuzzleIndex >= _puzzles.Length)
            {
                MoveOutro();
                StartCoroutine(coroutine_MovePuzzles());

                // Enable scrolling
                _stripScroller.EnableScrolling();
                DiableColliders();

                _endButton.SetStateImmediate(NavButtonState.Visible);
            }
            else
            {
                _puzzles[_currentPuzzleIndex].ShowPuzzle();
            }
        }

        private void OnPuzzleShow(AbstractPuzzle puzzle)
        {
            StartCoroutine(coroutine_PiecesFloatIn(puzzle as JigsawPuzzle));
            StartCoroutine(coroutine_ShowCaption(_currentPuzzleIndex));
        }

        private void FadeOutIntro()
        {
            // The raycaster is turned off before the 1 s alpha fade, so the intro UI stops taking
            // clicks as soon as the fade begins.
            _intro.GetComponentInChildren<GraphicRaycaster>().enabled = false;
            Easing.TweenValue(1f, 0f, 1f, Easing.Type.Linear, (t) => {
                _titleCard.alpha = t;
            });
        }

        /// <summary>
        /// Puzzle 0's show event starts its float-in and caption 0 with no 2 s delay, because the
        /// index is still 0. The frame fades in one second later.
        /// </summary>
        public void StartFirstPuzzle()
        {
            _puzzles[0].ShowPuzzle();
            FadeOutIntro();
            StartCoroutine(coroutine_FrameFadeIn());
        }

        private void LoadSavedTexture()
        {
            if (_butterflyMaterial == null)
                return;

            // The collage texture is applied only when its state is Available. Otherwise the
            // material keeps its current texture and a warning is logged.
            if (CollageData.Data.CollageImageState == PlayerCollageImageData.State.Available)
            {
                _butterflyMaterial.mainTexture = CollageData.Data.CollageImage;
            }
            else
            {
                Debug.LogWarning("No render texture saved!");
            }
        }

        private void MoveOutro()
        {
            _outro.transform.TweenPosition(new Nullable3(null, _outro.transform.position.y, null), new Nullable3(null, _outroYPosition, null), 1f, Easing.Type.QuadOut, TimeManager.Layer.Default, true);
        }

        private void DiableColliders()
        {
            foreach(Collider2D c in _colliders)
            {
                c.enabled = false;
            }
        }

        #region Coroutines
        /// <summary>
        /// One second after the last completion, the puzzles are stacked with the first on top.
        /// With three puzzles the target y values are 1.3, 0.65 and 0, and the intro goes one step
        /// higher at 1.95. After another second every caption except the last is shown again, and
        /// the scroller recalculates positions for the new layout.
        /// </summary>
        private IEnumerator coroutine_MovePuzzles()
        {
            yield return new WaitForSeconds(1f);
            for (int i = 0; i < _puzzles.Length; i++)
            {
                JigsawPuzzle p = _puzzles[i];
                p.transform.TweenPosition(new Nullable3(null, p.transform.position.y, null), new Nullable3(null, 0.65f * (_puzzles.Length - i - 1), null), 1f, Easing.Type.QuadOut, TimeManager.Layer.Default, true);
            }

            _intro.SetPosition(y: 0.65f * _puzzles.Length);
            _titleCard.alpha = 1f;

            yield return new WaitForSeconds(1f);
            for (int i = 0; i < _captions.Length - 1; i++)
            {
                GrowingLevelLabel c = _captions[i];
                c.gameObject.SetActive(true);
                c.Show();
            }

            _stripScroller.RecalculatePositions();
        }

        /// <summary>
        /// Each piece starts offset by its local direction from the puzzle origin at unit length;
        /// for example, a piece at local (2,0,0) starts with offset (1,0,0). The offset then eases
        /// to zero over a random 1–2 s. A piece exactly at the origin gets a zero offset. The
        /// bounds limit is off during the float-in and comes back after 2 s, when the longest tween
        /// has finished.
        /// </summary>
        private IEnumerator coroutine_PiecesFloatIn(JigsawPuzzle puzzle)
        {
            if(_currentPuzzleIndex > 0)
                yield return new WaitForSeconds(2f);

            puzzle.limitPiecesToBounds = false;

            puzzle.Show();

            foreach(JigsawPuzzlePiece piece in puzzle.Pieces)
            {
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
        /// The new caption is deactivated at once. The previous caption fades out at 1 s, and the
        /// new one is reactivated and fades in at 3 s.
        /// </summary>
        private IEnumerator coroutine_ShowCaption(int index)
        {
            _captions[index].gameObject.SetActive(false);
            yield return new WaitForSeconds(1f);

            if (index > 0)
            {
                _captions[index - 1].Hide();
            }

            yield return new WaitForSeconds(2f);
            _captions[index].gameObject.SetActive(true);
            _captions[index].Show();
        }

        /// <summary>
        /// The frame was deactivated in Start. After one second it is activated, and its material's
        /// _Opacity is eased from 0 to 1 over one second.
        /// </summary>
        private IEnumerator coroutine_FrameFadeIn()
        {
            yield return new WaitForSeconds(1f);
            _frame.gameObject.SetActive(true);

            yield return Easing.TweenValue(0f, 1f, 1f, Easing.Type.Linear, (t) => {
                _frame.material.SetFloat("_Opacity", t);
            });
        }
        #endregion
    }
}
