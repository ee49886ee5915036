/*
 * Runs a timed tug-of-war between a jigsaw the player solves (Florence) and one that is solved
 * automatically (Krish), and tilts _rotationContainer toward whoever leads. StartActivity starts
 * the clock and then starts two independent loops. Her loop runs NextPuzzle, then completion, then
 * coroutine_HideBubble, then NextPuzzle again; his loop is coroutine_IterateThroughHisBubbles.
 * Both loops feed IncrementScore, which moves _targetScore within -1..1, and Update smooths that
 * score into a rotation. The panel ends once, when the score reaches ±1 or the timeout passes,
 * through OnPanelComplete; it sets _isComplete, which each loop checks before scoring.
 */
using System;
using System.Collections;
using Puzzles.AIJigsaw;
using Puzzles.Jigsaw;
using UnityEngine;

namespace Levels.Argument
{
    public class ArgumentLevelPanelPhaseTwo : AbstractMonoBehaviour
    {
        [Header("Scoring properties")]
        [SerializeField, Range(0f, 1f)]  private float _scoreMultiplierStart = .2f;
        [SerializeField, Range(0f, 1f)]  private float _scoreMultiplierEnd = .6f;
        [SerializeField]                 private float _timeout           = 30f;
        [SerializeField]                 private float _maxRotation       = 30f;
        /// <summary>
        /// Once the scorer's own side is at or beyond this magnitude, their next point jumps the
        /// score straight to ±1, and that ends the panel.
        /// </summary>
        [SerializeField, Range(0, 1f)]   private float         _winThreshold;
        [SerializeField]                 private ArrivalBehaviour _smoothing;

        [Header("Object references")]
        [SerializeField]                 private Transform                    _rotationContainer;
        [SerializeField]                 private CameraRegionComponent        _cameraRegion;
        [SerializeField]                 private ArgumentLevelBubblePool      _bubblePool;
        [SerializeField]                 private JigsawPuzzle[]               _herPuzzleTemplates;
        [SerializeField]                 private AIJigsawPuzzle[]             _hisPuzzleTemplates;
        [SerializeField]                 private ArgumentLevelCharacterAnimator _characerAnimator;

        [Header("Audio")]
        [SerializeField]    private FMODUnity.StudioEventEmitter    _stingFlorence;
        [SerializeField]    private FMODUnity.StudioEventEmitter    _stingKrish;
        [SerializeField]    private ArgumentLevelPuzzleAudio        _audioSubscriber;

        public  ContentNode ContentNode => _contentNode;
        public CameraRegion CameraRegion => _cameraRegion.region;
        /// <summary>
        /// Grows linearly from _scoreMultiplierStart to _scoreMultiplierEnd over the _timeout
        /// seconds after _startTime. It stays at the end value afterwards because InverseLerp
        /// clamps. With .2, .6 and 30s, a point scored 15s in uses .4.
        /// </summary>
        private float       _scoreMultiplier => Mathf.Lerp(_scoreMultiplierStart, _scoreMultiplierEnd, Mathf.InverseLerp(_startTime, _startTime+_timeout, Time.time));

        private bool                        _isComplete;
        private bool                        _isStarted;
        private ContentNode?                _contentNode;
        private bool                        _interruptingHim;
        private bool                        _interruptingHer;
        private JigsawPuzzle?               _activeHerPuzzle;
        private AIJigsawPuzzle?             _activeHisPuzzle;
        /// <summary>
        /// Signed lead in -1..1: positive favours Florence and negative favours Krish. Only
        /// IncrementScore changes it.
        /// </summary>
        private float                       _targetScore;
        /// <summary>
        /// Smoothed copy of _targetScore, returned by _smoothing each frame and used only to derive
        /// the rotation.
        /// </summary>
        private float                       _currentScore;
        private float                       _startTime;
        private float                       _currentRotation;
        private float                       _targetRotation;
        private const string                FLASH_PROPERTY = "_FlashValue";
        private const float                 COLOR_FADE_SMOOTHING = 1.5f;
        private const float                 ROTATION_SMOOTHING = 1.5f;

        public enum Player
        {
            Florence,
            Krish
        }
        public                          delegate void PanelCompleteAction(Player winner);
        public                          PanelCompleteAction? OnPanelCompleteEvent;

        protected override void Awake()
        {
            base.Awake();
            // Templates are deactivated so that only runtime clones appear. A clone of an inactive
            // template starts inactive, which is why NextPuzzle and
            // coroutine_ShowAndSolveHisBubble call SetActive(true).
            foreach(JigsawPuzzle piece in _herPuzzleTemplates)
            {
                // Bounds limiting is turned off here; coroutine_ShowPuzzle turns it on for each
                // live clone after its slide-in finishes.
                piece.limitPiecesToBounds = false;
                piece.gameObject.SetActive(false);
            }

            foreach(AIJigsawPuzzle piece in _hisPuzzleTemplates)
            {
                piece.gameObject.SetActive(false);
            }

            _contentNode = GetComponent<ContentNode>();
        }

        protected override void Update()
        {
            base.Update();

            // Nothing moves before StartActivity. After completion the container keeps whatever
            // angle it reached on the final frame.
            if(!_isStarted)
            {
                return;
            }

            if(_isComplete)
            {
                return;
            }
            
            // The timeout ends the panel with whoever currently leads, and a score of exactly 0
            // counts for Krish. OnPanelComplete sets _isComplete, so this block runs on a single
            // frame, and the rotation below is still applied on that frame.
            if(Time.time > _startTime + _timeout)
            {
                OnPanelComplete();
                if(_activeHerPuzzle != null)
                {
                    FadePuzzle(_activeHerPuzzle);
                }
                _bubblePool.HideHerSmallBubble();
            }

            _currentScore           = _smoothing.UpdatePosition(_targetScore);
            // Maps a score of -1..1 onto +_maxRotation..-_maxRotation. With 30: Florence at 1
            // gives -30°, a tie gives 0°, and Krish at -0.5 gives InverseLerp .25, so 15°.
            _targetRotation         = Mathf.Lerp(_maxRotation, -_maxRotation, Mathf.InverseLerp(-1f, 1f, _currentScore));
            // Closes a deltaTime*1.5 fraction of the remaining gap each frame (about 2.5% at 60
            // fps), so the tilt trails the smoothed score.
            _currentRotation        = Mathf.Lerp(_currentRotation, _targetRotation, Time.deltaTime * ROTATION_SMOOTHING);
            
            _rotationContainer.SetLocalEulerAngles(null, null, _currentRotation);
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            // Starts her end-of-round sequence. The completed puzzle is shrunk there rather than
            // destroyed; NextPuzzle destroys it later.
            StartCoroutine(coroutine_HideBubble(puzzle as JigsawPuzzle));
        }

        private void OnHisPuzzleComplete(AIJigsawPuzzle puzzle)
        {
            
        }

        /// <summary>
        /// Picks the winner by the sign of _targetScore and notifies listeners before _isComplete
        /// is set. It completes the ContentNode and drops the controller cursor only when a
        /// ContentNode was found in Awake.
        /// </summary>
        private void OnPanelComplete()
        {
            Player player = _targetScore > 0 ? Player.Florence : Player.Krish;
            OnPanelCompleteEvent?.Invoke(player);
            _isComplete = true;

            if(_contentNode != null)
            {
                _contentNode.CompleteNode();
                CursorManager.Instance.DisableControllerCursor();
            }
        }

        public void StartActivity()
        {
            // Repeated calls are ignored. The _startTime set here anchors both the timeout and
            // _scoreMultiplier.
            if(!_isStarted)
            {
                _isStarted = true;
                _characerAnimator.HideAll(false);
                _characerAnimator.SetFrames(0, true);
                _startTime = Time.time;
                // Her first puzzle and his loop start together, passed to TimeDelayedCallback with
                // a 1f delay.
                TimeDelayedCallback(1f, () =>
                {
                    NextPuzzle();
                    StartCoroutine(coroutine_IterateThroughHisBubbles());
                });

                CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Dreams_FlorenceHand);
            }
        }

        private void NextPuzzle()
        {
            // A round that finishes after the panel has ended does not spawn another puzzle.
            if(_isComplete)
            {
                return;
            }
            // Only one puzzle of hers exists at a time. The previous one, already scaled to zero
            // by coroutine_HideBubble, is destroyed first.
            if(_activeHerPuzzle != null)
            {
                Destroy(_activeHerPuzzle.gameObject);
            }
            _activeHerPuzzle                            = Instantiate(_herPuzzleTemplates.PickRandom(), transform);
            _activeHerPuzzle.OnPuzzleCompleteEvent      += OnPuzzleComplete;
            _activeHerPuzzle.name                       = "[HER PUZZLE]";
            _activeHerPuzzle.gameObject.SetActive(true);
            // The audio component receives each clone's piece and completion events, so runtime
            // clones make sounds too.
            _audioSubscriber.SubscribePuzzle(_activeHerPuzzle);
            StartCoroutine(coroutine_ShowPuzzle(_activeHerPuzzle));
            _bubblePool.ShowHerSmallBubble();
            CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Dreams_FlorenceHand);
        }

        /// <summary>
        /// Runs when the panel ends while her puzzle is still on screen. It fades the puzzle's
        /// sprites and piece materials from alpha 1 to 0 over one second with QuadOut.
        /// </summary>
        private void FadePuzzle(JigsawPuzzle puzzle)
        {
            Debug.Log("Fading puzzle", puzzle);
            SpriteRenderer[] images = puzzle.GetComponentsInChildren<SpriteRenderer>();
            for(int i=0; i<images.Length; i++)
            {
                SpriteRenderer renderer = images[i];
                Easing.TweenValue
                (
                    1f, 
                    0f, 
                    1f, 
                    Easing.Type.QuadOut, 
                    t => 
                    {
                        renderer.color = renderer.color.ToAlpha(t);
                    }
                );
            }

            foreach(JigsawPuzzlePiece piece in puzzle.Pieces)
            {
                Renderer renderer = piece.GetComponent<Renderer>();
                // Each piece's Collider2D is disabled and its JigsawPuzzlePiece component is
                // destroyed, while the GameObject and the Renderer fetched above remain for the
                // fade.
                piece.GetComponent<Collider2D>().enabled = false;
                Destroy(piece);
                Easing.TweenValue
                (
                    1f, 
                    0f, 
                    1f, 
                    Easing.Type.QuadOut, 
                    t => 
                    {
                        renderer.material.color = renderer.material.color.ToAlpha(t);
                    }
                );
            }
        }

        /// <summary>
        /// Scoring against the current leader flips the sign and resets the magnitude to
        /// _scoreMultiplier. Scoring for one's own side closes a _scoreMultiplier fraction of the
        /// distance to ±1, or jumps to ±1 once the score is at or past _winThreshold. Example with
        /// multiplier .4 and threshold .8, as Florence keeps scoring: -0.3 → 0.4 → 0.64 → 0.784 →
        /// 0.87 → 1.
        /// </summary>
        private void IncrementScore(Player player)
        {
            if(player == Player.Florence)
            {
                if(_targetScore < 0)
                {
                    _targetScore = _scoreMultiplier;
                }
                else if(_targetScore >= _winThreshold)
                {
                    _targetScore = 1;
                }
                else
                {
                    _targetScore = Mathf.Lerp(_targetScore, 1f, _scoreMultiplier);
                }
            }
            else
            {
                if(_targetScore > 0)
                {
                    _targetScore = -_scoreMultiplier;
                }
                else if(_targetScore <= -_winThreshold)
                {
                    _targetScore = -1;
                }
                else
                {
                    _targetScore = Mathf.Lerp(_targetScore, -1f, _scoreMultiplier);
                }
            }
        }

        private IEnumerator coroutine_IterateThroughHisBubbles()
        {
            // Runs rounds back to back until the panel completes. _isComplete is tested only
            // between rounds, so each round also checks it itself.
            while(!_isComplete)
            {
                yield return StartCoroutine(coroutine_ShowAndSolveHisBubble());
            }
        }

        private IEnumerator coroutine_ShowAndSolveHisBubble()
        {
            _activeHisPuzzle                            = Instantiate(_hisPuzzleTemplates.PickRandom(), transform);
            _activeHisPuzzle.gameObject.SetActive(true);
            _activeHisPuzzle.name                       = "[HIS PUZZLE]";
            _activeHisPuzzle.OnPuzzleCompleteEvent      += OnHisPuzzleComplete;
            _audioSubscriber.SubscribeAIPuzzle(_activeHisPuzzle);
            // Waits one frame after activation before showing his small bubble and running the
            // show and solve animations.
            yield return null;
            _bubblePool.ShowHisSmallBubble();

            yield return StartCoroutine(_activeHisPuzzle.coroutine_Show());
            
            yield return StartCoroutine(_activeHisPuzzle.coroutine_Solve());

            // Hide is started without being awaited, so the wait and scoring below overlap it.
            StartCoroutine(_activeHisPuzzle.coroutine_Hide());

            // If the panel ended while he was solving, or during the half-second wait, Krish's
            // point is not counted.
            if(_isComplete)
            {
                yield break;
            }

            yield return new WaitForSeconds(.5f);
            _stingKrish.Play();
            _bubblePool.SpawnHisBubble();

            if(_isComplete)
            {
                yield break;
            }

            // Krish's point can end the panel; if it does, her unfinished puzzle is faded and her
            // small bubble hidden.
            IncrementScore(Player.Krish);
            if(Mathf.Abs(_targetScore) >= 1f)
            {
                OnPanelComplete();
                if(_activeHerPuzzle != null)
                {
                    FadePuzzle(_activeHerPuzzle);
                }
                _bubblePool.HideHerSmallBubble();
                yield break;
            }
            
            yield return new WaitForSeconds(.5f);
            // His puzzle is destroyed only when play continues; on the ending paths it is left
            // after its hide animation.
            Destroy(_activeHisPuzzle.gameObject);
        }

        private IEnumerator coroutine_HideBubble(JigsawPuzzle puzzle)
        {
            // Resets each piece's material alpha to 1 and tweens its FLASH_PROPERTY from 1 to 0
            // over .7s.
            foreach(JigsawPuzzlePiece piece in puzzle.Pieces)
            {
                Material material = piece.GetComponent<Renderer>().material;
                material.color = new Color(material.color.r, material.color.g, material.color.b, 1f);

                Easing.TweenValue
                ( 
                    1f, 
                    0f, 
                    .7f, 
                    Easing.Type.QuadOut,
                    t =>
                    {
                        material.SetFloat(FLASH_PROPERTY, t);
                    }
                );
            }

            // The sting and her bubble are scheduled 0.5s in, while the shrink below is still
            // running.
            TimeDelayedCallback(.5f, _stingFlorence.Play);
            TimeDelayedCallback(.5f, _bubblePool.SpawnHerBubble);

            Vector3 startingScale = puzzle.transform.localScale;
            float startTime = Time.time;

            float duration = .7f;

            // Scales the puzzle toward 20% of its size over .7s with BackIn. LerpUnclamped keeps
            // eased values that fall outside 0..1. The puzzle is then snapped to zero scale and
            // left for NextPuzzle to destroy.
            while(Time.time < startTime + duration)
            {
                float t = Mathf.InverseLerp(startTime, startTime + duration, Time.time);
                puzzle.transform.localScale = Vector3.LerpUnclamped(startingScale, startingScale*.2f, Easing.Ease(Easing.Type.BackIn, 0f, 1f, t)); 
                yield return null;
            }
            puzzle.transform.localScale = Vector3.zero;

            // If the timeout or Krish ended the panel during the shrink, Florence's point is not
            // counted.
            if(_isComplete)
            {
                yield break;
            }

            IncrementScore(Player.Florence);
            
            // Only Florence's side can reach ±1 here; Abs mirrors the check in Krish's round.
            if(Mathf.Abs(_targetScore) >= 1f)
            {
                OnPanelComplete();
                _bubblePool.HideHisSmallBubble();
                yield break;
            }

            yield return new WaitForSeconds(.5f);
            NextPuzzle();            
        }

        private IEnumerator coroutine_ShowPuzzle(JigsawPuzzle puzzle)
        {
            Vector3 startPosition = puzzle.transform.localPosition;
            // Slides the puzzle up from 0.5 units below its placed position over 0.5s with
            // ExpoOut.
            yield return Easing.TweenLocalPosition(puzzle.transform, startPosition + Vector3.down * .5f, startPosition, .5f, Easing.Type.ExpoOut); 
            puzzle.limitPiecesToBounds = true;
        }

        /// <summary>
        /// Jitters the given transform by up to ±0.02 on x and y. The jitter shrinks linearly to
        /// nothing over 0.4s of LocalDeltaTime, and then the starting position is restored.
        /// </summary>
        private IEnumerator coroutine_Shake(Transform transform)
        {
            float t = 0;
            Vector3 startPosition = transform.localPosition;
            const float DURATION = .4f;
            while(t < DURATION)
            {
                float progress = t / DURATION;
                transform.localPosition = startPosition + new Vector3(UnityEngine.Random.Range(-.02f, .02f), UnityEngine.Random.Range(-.02f, .02f)) * (1 - progress);
                t += LocalDeltaTime;
                yield return null;
            }
            transform.localPosition = startPosition;
            yield return null;
        }
    }
}
