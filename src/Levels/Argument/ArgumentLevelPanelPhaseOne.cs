namespace Levels.Argument {
    using System.Collections;
    using Puzzles.AIJigsaw;
    using Puzzles.Jigsaw;
    using UnityEngine;

    /// <summary>
    /// Handles a different jigsaw for each pose of Florence's, instead of one jigsaw per animation pose. The outline
    /// scales in and out for each transition. In addition to this, the camera "yanks" away once the player's solved an
    /// individual puzzle, only showing the outline.
    /// </summary>
    public class ArgumentLevelPanelPhaseOne : AbstractMonoBehaviour
    {

        #region Constants

        /// <summary>
        /// The name of the master flash property to set.
        /// </summary>
        private const string FLASH_PROPERTY = "_FlashValue";

        /// <summary>
        /// The speed of background color smoothing in iterpolation coefficient per second.
        /// </summary>
        private const float BACKGROUND_COLOR_SMOOTHING = 5;

        #endregion

        #region Public Events and Properties

        /// <summary>
        /// This is called when the panel is complete.
        /// </summary>
        public System.Action OnPanelCompleteEvent;

        /// <summary>
        /// Gets the content node.
        /// </summary>
        /// <value>The content node.</value>
        public ContentNode ContentNode
        {
            get { return this._contentNode; }
        }

        /// <summary>
        /// Gets the camera region.
        /// </summary>
        /// <value>The camera region.</value>
        public CameraRegion CameraRegion
        {
            get { return this._cameraRegion.region; }
        }

        #endregion

        #region Private and Protected Properties

        /// <summary>
        /// The current camera x-position.
        /// </summary>
        private float _cameraPosition
        {
            get { return LevelCamera.Instance.transform.position.x - this.transform.position.x; }
        }

        #endregion

        #region Inspector

        /// <summary>
        /// The jigsaw puzzles.
        /// </summary>
        [Header("References")]
        [SerializeField]
        private JigsawPuzzle[] _puzzles;

        /// <summary>
        /// The jigsaw puzzles.
        /// </summary>
        [SerializeField]
        private AIJigsawPuzzle[] _hisPuzzles;

        /// <summary>
        /// The camera region.
        /// </summary>
        [SerializeField]
        private CameraRegionComponent _cameraRegion;

        /// <summary>
        /// The bubble pool for showing comment bubbles through the sequence.
        /// </summary>
        [SerializeField]
        private ArgumentLevelBubblePool _bubblePool;

        /// <summary>
        /// The critic camera input.
        /// </summary>
        [SerializeField]
        private ArgumentLevelCameraInput _input;

        /// <summary>
        /// The character to show the dialogue frames of.
        /// </summary>
        [SerializeField]
        private ArgumentLevelCharacterAnimator _characerAnimator;

        /// <summary>
        /// The region that pieces are limited to.
        /// </summary>
        [SerializeField]
        private CameraRegionComponent _pieceBounds;

        /// <summary>
        /// The color that flash when a jigsaw piece finishes.
        /// </summary>
        [Header("Properties")]
        [SerializeField]
        private Color _florenceColor = Color.red;

        /// <summary>
        /// The color that flash when a jigsaw piece finishes.
        /// </summary>
        [SerializeField]
        private Color _krishColor = Color.blue;

        /// <summary>
        /// The border pieces.
        /// </summary>
        [SerializeField]
        private SpriteRenderer[] _borderPieces;

        /// <summary>
        /// The border mask.
        /// </summary>
        [SerializeField]
        private Transform _borderMask;

        #region Sounds

        /// <summary>
        /// Florence's puzzle sting.
        /// </summary>
        [Header("Audio")]
        [SerializeField]
        private FMODUnity.StudioEventEmitter _stingFlorence;

        /// <summary>
        /// Krish's puzzle sting.
        /// </summary>
        [SerializeField]
        private FMODUnity.StudioEventEmitter _stingKrish;

        #endregion

        #endregion

        /// <summary>
        /// The puzzle outline scale before it's hidden.
        /// </summary>
        private Vector3 _outlineScale;

        /// <summary>
        /// The index of the current puzzle.
        /// </summary>
        private int _currentPuzzleIndex;

        /// <summary>
        /// Whether or not the first puzzle has been started.
        /// </summary>
        private bool _isStarted;

        /// <summary>
        /// Whether or not the panel is complete.
        /// </summary>
        private bool _isComplete;

        /// <summary>
        /// The content node.
        /// </summary>
        private ContentNode _contentNode;

        #region MonoBehaviour Methods

        /// <summary>
        /// This is called before the first frame update.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            foreach (var puzzle in this._puzzles)
            {
                puzzle.OnPuzzleCompleteEvent += this.OnPuzzleComplete;
                puzzle.gameObject.SetActive(false);
                puzzle.limitPiecesToBounds = false;

                // Suscribe to piece solve event
                foreach (var piece in puzzle.Pieces)
                {
                    piece.OnPieceSolve += this.OnPuzzlePieceSolved;
                }
            }

            // Handle connecting the content node.
            this._contentNode = this.GetComponent<ContentNode>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts the activity, beginning the first puzzle.
        /// </summary>
        public void StartActivity()
        {
            if (!this._isStarted)
            {
                this._isStarted = true;
                this.NextPuzzle();
            }

            if (this._contentNode != null)
            {
                this._contentNode.StartNode();
            }

            // Move border up to camera after delay.
            this.RunDelayed(() => this._borderMask.transform.SetParent(LevelCamera.Instance.transform), 1);
        }

        #endregion

        #region Private and Protected Methods

        /// <summary>
        /// This activates the next puzzle if there are any.
        /// </summary>
        private void NextPuzzle()
        {
            if (this._currentPuzzleIndex < this._puzzles.Length)
            {
                if (this._currentPuzzleIndex > 0)
                {
                    // Enable scrolling if it's been disabled by the last puzzle being solved.
                    this._input.ScrollingEnabled = true;
                }

                if (this._currentPuzzleIndex == 0)
                {
                    this.StartNextPuzzle();
                } else
                {
                    this._input.OnRestedAtMin += this.StartNextPuzzle;
                }
            } else
            {
                this.OnPanelComplete();
            }
        }

        /// <summary>
        /// Starts the next puzzle by showing the puzzle and setting the input limits.
        /// </summary>
        private void StartNextPuzzle()
        {
            var puzzle = this._puzzles[this._currentPuzzleIndex];
            puzzle.gameObject.SetActive(true);

            this.StartCoroutine(this.coroutine_ShowPuzzle(puzzle));

            // Limit scroll to this puzzle.
            this._input.MinPosition = puzzle.transform.position.x;
            this._bubblePool.ShowHerSmallBubble();

            // Increase puzzle index and unsubscribe from start next puzzle events.
            this._currentPuzzleIndex++;
            this._input.OnRestedAtMin -= this.StartNextPuzzle;
            // Enable controller cursor
            CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Groceries_FlorenceHand);
        }

        /// <summary>
        /// Completes the entire panel and unsubscribes.
        /// </summary>
        private void OnPanelComplete()
        {
            if (this.OnPanelCompleteEvent != null)
            {
                this.OnPanelCompleteEvent();
            }

            // Move camera back to origin and prevent scrolling.
            this._input.ScrollingEnabled = false;
            Easing.TweenPosition(
                LevelCamera.Instance.transform,
                LevelCamera.Instance.transform.position,
                this.transform.position,
                1f,
                Easing.Type.SineInOut);

            // Complete content node.
            this._isComplete = true;
            if (this._contentNode != null)
            {
                this._contentNode.CompleteNode();
            }

            this._characerAnimator.HideAll(true);
            this._bubblePool.FadeOutAllBubbles(1);
            this.StartCoroutine(this.coroutine_HideBorderMask());
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Completes the given puzzle.
        /// </summary>
        /// <param name="puzzle">Puzzle.</param>
        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            this.StartCoroutine(this.coroutine_HideBubble(puzzle as JigsawPuzzle));
        }

        /// <summary>
        /// Called when a puzzle piece has been solved.
        /// </summary>
        /// <param name="piece">Piece.</param>
        private void OnPuzzlePieceSolved(JigsawPuzzlePiece piece)
        {
            piece.Collider.enabled = false;
        }

        #endregion

        /// <summary>
        /// Sets the bounds that pieces are limited to.
        /// </summary>
        /// <param name="puzzle">Puzzle.</param>
        private void SetPieceBounds(JigsawPuzzle puzzle)
        {
            this._pieceBounds.region.Position = new Vector3(puzzle.transform.position.x, this._pieceBounds.region.Center.y, this._pieceBounds.region.Center.z);
            this._pieceBounds.region.Recalculate();

            // Add bounds to encapsulate camera region.
            Bounds bounds = this._pieceBounds.region.Bounds;
            bounds.Encapsulate(LevelCamera.Instance.CurrentRegion.Bounds);
            puzzle.SetPieceBounds(bounds);
        }

        /// <summary>
        /// Hides the puzzle bubble
        /// </summary>
        /// <returns>Coroutine.</returns>
        /// <param name="puzzle">Puzzle.</param>
        private IEnumerator coroutine_HideBubble(JigsawPuzzle puzzle)
        {
            foreach (var piece in puzzle.Pieces)
            {
                var material = piece.GetComponent<Renderer>().material;
                material.color = new Color(material.color.r, material.color.g, material.color.b, 1);
                Easing.TweenValue(1, 0, 0.7f, Easing.Type.QuadOut, (t) => material.SetFloat(FLASH_PROPERTY, t));
            }
            this.TimeDelayedCallback(0.5f, this._stingFlorence.Play);
            this.TimeDelayedCallback(0.5f, this._bubblePool.SpawnHerBubble);

            // Hide puzzle outline with an animation that makes it look like it's sucked into a bubble.
            var originalScale = puzzle.transform.localScale;
            var startTime = Time.time;
            while (Time.time < startTime + 0.7f)
            {
                var coefficient = Mathf.InverseLerp(startTime, startTime + 0.7f, Time.time);
                puzzle.transform.localScale = Vector3.LerpUnclamped(originalScale, Vector3.zero, Easing.Ease(Easing.Type.BackIn, 0, 1, coefficient));
                yield return null;
            }

            puzzle.transform.localScale = Vector3.zero;
            yield return new WaitForSeconds(0.5f);

            // Pull camera away and reveal bubble comment.
            yield return this.coroutine_YankCamera();
            this._bubblePool.ShowHisSmallBubble();

            // Show and solve the ai puzzle.
            yield return this.StartCoroutine(this._hisPuzzles[this._currentPuzzleIndex - 1].coroutine_Show());
            yield return this.StartCoroutine(this._hisPuzzles[this._currentPuzzleIndex - 1].coroutine_Solve());

            // Hide the AI puzzle and solve the puzzle.
            this.StartCoroutine(this._hisPuzzles[this._currentPuzzleIndex - 1].coroutine_Hide());
            yield return new WaitForSeconds(0.5f);

            // Spawn Him's bubble
            this._stingKrish.Play();
            this._bubblePool.SpawnHisBubble();

            // Show next char while bubble expands and it hasn't reach the last puzzle.
            if (this._currentPuzzleIndex < this._puzzles.Length)
            {
                yield return new WaitForSeconds(0.5f);
                this._characerAnimator.SetFrames(this._currentPuzzleIndex - 1, true);
            }

            // Start next puzzle or complete panel.
            yield return new WaitForSeconds(0.5f);
            this.NextPuzzle();
        }

        /// <summary>
        /// Slides the puzzle up into place and then limits its pieces to the piece bounds.
        /// </summary>
        /// <returns>Coroutine.</returns>
        /// <param name="puzzle">Puzzle.</param>
        private IEnumerator coroutine_ShowPuzzle(JigsawPuzzle puzzle)
        {
            var localPosition = puzzle.transform.localPosition;
            yield return Easing.TweenLocalPosition(
                puzzle.transform,
                localPosition + Vector3.down * 0.5f,
                localPosition,
                0.5f,
                Easing.Type.ExpoOut);
            puzzle.limitPiecesToBounds = true;
            this.SetPieceBounds(puzzle);
        }

        /// <summary>
        /// Coroutine this is called at the end of each puzzle to pull the camera to the next puzzle and show the
        /// critic comment.
        /// </summary>
        /// <returns>Coroutine.</returns>
        private IEnumerator coroutine_YankCamera()
        {
            // Limit scrolling and reveal critic comment.
            var targetPosition = this._hisPuzzles[Mathf.Min(this._currentPuzzleIndex - 1, this._hisPuzzles.Length - 1)].transform.position;
            targetPosition = targetPosition.Set(y: this.transform.position.y, z: this.transform.position.z);
            this._input.ScrollingEnabled = false;
            this._input.MaxPosition = targetPosition.x;

            // Tween to target position.
            yield return Easing.TweenPosition(
                LevelCamera.Instance.transform,
                LevelCamera.Instance.transform.position,
                targetPosition,
                1f,
                Easing.Type.SineInOut);
        }

        /// <summary>
        /// Fades the background to a given color.
        /// </summary>
        /// <returns>Coroutine.</returns>
        /// <param name="color">Color.</param>
        private IEnumerator coroutine_FadeBackground(Color color)
        {
            var fromColor = LevelCamera.Instance.Camera.backgroundColor;
            yield return Easing.TweenValue(0, 1, 1f, Easing.Type.ExpoOut, (t) => LevelCamera.Instance.Camera.backgroundColor = Color.LerpUnclamped(fromColor, color, t));
        }

        /// <summary>
        /// Hides the border mask that shows more camera around the edges.
        /// </summary>
        /// <returns>Coroutine.</returns>
        private IEnumerator coroutine_HideBorderMask()
        {
            yield return Easing.TweenValue(1, 0, 1, Easing.Type.Linear, (alpha) =>
            {
                foreach (var piece in this._borderPieces)
                {
                    var color = piece.color;
                    if (color.a > alpha) color.a = alpha;
                    piece.color = color;
                }
            });

            this._borderMask.transform.SetParent(this.transform);
            foreach (var piece in this._borderPieces)
            {
                piece.color = Color.clear;
            }
        }

    }

}
