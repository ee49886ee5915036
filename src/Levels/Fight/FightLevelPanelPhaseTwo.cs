/*
 * Runs a timed tug-of-war between a stream of player-solved jigsaws and a stream of AI-solved
 * ones. StartActivity launches a coroutine that spawns her puzzles one at a time through
 * NextPuzzle and loops his AI puzzles. Each solve goes through IncrementScore, which pushes
 * _targetScore toward +1 for her or −1 for him. Update smooths that score into a tilt of
 * _rotationContainer and ends the panel on timeout. The shared _isComplete flag is set only in
 * OnPanelComplete, and the loops and coroutines check it before scoring or spawning more.
 */
using Puzzles;
using Puzzles.AIJigsaw;
using Puzzles.Jigsaw;
using System;
using System.Collections;
using UnityEngine;

namespace Levels.Fight
{
    public class FightLevelPanelPhaseTwo : AbstractMonoBehaviour
    {
        private const string FLASH_PROPERTY = "_FlashValue";
        private const float COLOR_FADE_SMOOTHING = 1.5f;
        private const float ROTATION_SMOOTHING = 1f;
        private const int BUBBLE_EMIT_COUNT = 3;

        public enum Player
        {
            Florence,
            Krish,
        }

        /// <summary>
        /// Once the score reaches this magnitude on one side, that side's next solve sets it to ±1,
        /// which ends the panel.
        /// </summary>
        [SerializeField, Range(0,1)] private float _winThreshold;
        [SerializeField] private ArrivalBehaviour _smoothing;

        [Header("Object references")]
        [SerializeField] private Transform _rotationContainer;
        [SerializeField] private CameraRegionComponent _cameraRegion;
        [SerializeField] private FightLevelBubblePool _bubblePool;
        [SerializeField] private JigsawPuzzle[] _herPuzzleTemplates;
        [SerializeField] private AIJigsawPuzzle[] _hisPuzzleTemplates;
        [SerializeField] private FightLevelCharacterAnimator _characerAnimator;

        /// <summary>
        /// The fraction applied per solve rises from the start value to the end value as the
        /// timeout approaches; see _scoreMultiplier.
        /// </summary>
        [Header("Scoring properties")]
        [SerializeField, Range(0,1)] private float _scoreMultiplierStart = 0.2f;
        [SerializeField, Range(0,1)] private float _scoreMultiplierEnd = 0.6f;

        /// <summary>
        /// Bounds for his solve time, picked from the current score in
        /// coroutine_ShowAndSolveHisBubble.
        /// </summary>
        [Header("Other properties")]
        [SerializeField] private float _hisSolveTimeMin = 1f;
        [SerializeField] private float _hisSolveTimeMax = 2f;
        [SerializeField] private float _timeout = 30f;
        [SerializeField] private float _maxRotation = 30f;

        [Header("Audio")]
        [SerializeField]
        private FMODUnity.StudioEventEmitter _stingFlorence;
        [SerializeField]
        private FMODUnity.StudioEventEmitter _stingKrish;
        [SerializeField]
        private FightLevelPuzzleAudio _audioSubscriber;

        /// <summary>
        /// _isStarted makes StartActivity run only once. _isComplete halts Update, the puzzle loops
        /// and scoring after a winner is decided.
        /// </summary>
        private bool _isComplete;
        private bool _isStarted;

        public ContentNode ContentNode { get { return _contentNode; } }

        private ContentNode _contentNode;
        private bool _interruptingHim;
        private bool _interruptingHer;
        private JigsawPuzzle _activeHerPuzzle;
        private AIJigsawPuzzle _activeHisPuzzle;

        /// <summary>
        /// Stays within [-1, 1]; positive favours Player.Florence and negative favours
        /// Player.Krish. _currentScore is the smoothed value that drives the tilt.
        /// </summary>
        private float _targetScore;
        private float _currentScore;
        private float _startTime;

        private float _currentRotation;
        private float _targetRotation;

        /// <summary>
        /// Raised from OnPanelComplete with the winner.
        /// </summary>
        public PanelCompleteAction OnPanelCompleteEvent;
        public delegate void PanelCompleteAction(Player winner);

        public CameraRegion CameraRegion {
            get { return _cameraRegion.region; }
        }

        protected override void Awake()
        {
            base.Awake();

            // Templates stay inactive and only their clones are activated. Bounds limiting stays
            // off until coroutine_ShowPuzzle has slid the clone into place.
            foreach (JigsawPuzzle t in _herPuzzleTemplates)
            {
                t.limitPiecesToBounds = false;
                t.gameObject.SetActive(false);
            }

            foreach (AIJigsawPuzzle t in _hisPuzzleTemplates)
                t.gameObject.SetActive(false);

            _contentNode = GetComponent<ContentNode>();
        }

        protected override void Update()
        {
            base.Update();

            // Nothing runs before StartActivity or after a winner is decided.
            if (!_isStarted || _isComplete)
                return;

            // On timeout, whichever side _targetScore currently favours wins. Her unfinished
            // puzzle is faded out and her small bubble is hidden.
            if (Time.time > _startTime + _timeout)
            {
                OnPanelComplete();

                if (_activeHerPuzzle != null)
                    FadePuzzle(_activeHerPuzzle);

                _bubblePool.HideHerSmallBubble();
            }

            _currentScore = _smoothing.UpdatePosition(_targetScore);
            // Maps a score of -1..1 to a tilt of +_maxRotation..-_maxRotation. With _maxRotation
            // at 30, a score of 0 gives 0°. A score of 0.5 gives InverseLerp 0.75, which is -15°.
            // A score of -1 gives +30°.
            _targetRotation = Mathf.Lerp(_maxRotation, -_maxRotation, Mathf.InverseLerp(-1, 1, _currentScore));
            // Eases the actual tilt toward the target each frame instead of snapping to it.
            _currentRotation = Mathf.Lerp(_currentRotation, _targetRotation, Time.deltaTime * ROTATION_SMOOTHING);

            _rotationContainer.SetLocalEulerAngles(z: _currentRotation);
        }

        /// <summary>
        /// Her puzzle is finished, so the hide coroutine plays the pop-out, scores the point and
        /// queues the next puzzle.
        /// </summary>
        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            StartCoroutine(coroutine_HideBubble(puzzle as JigsawPuzzle));
        }

        private void OnHisPuzzleComplete(AIJigsawPuzzle puzzle)
        {

        }

        /// <summary>
        /// Rises linearly with elapsed time and is clamped by InverseLerp. With the defaults 0.2
        /// and 0.6 and a 30 s timeout, 15 s in gives 0.4, so later solves swing the score harder.
        /// </summary>
        private float _scoreMultiplier {
            get { return Mathf.Lerp(_scoreMultiplierStart, _scoreMultiplierEnd, Mathf.InverseLerp(_startTime, _startTime + _timeout, Time.time)); }
        }

        private void OnPanelComplete()
        {
            CursorManager.Instance.DisableControllerCursor();

            // A score of exactly 0 counts as a win for Player.Krish.
            Player winner = _targetScore > 0 ? Player.Florence : Player.Krish;

            if (OnPanelCompleteEvent != null)
                OnPanelCompleteEvent(winner);

            _isComplete = true;

            if (_contentNode != null)
                _contentNode.CompleteNode();
        }

        public void StartActivity()
        {
            if (!_isStarted)
            {
                _isStarted = true;
                // The cursor freed here is disabled again in OnPanelComplete.
                CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Fight_FlorenceHandColour, null);
                StartCoroutine(coroutine_PanelActivity());
            }
        }

        private void NextPuzzle()
        {
            if (!_isComplete)
            {
                // The previous puzzle was already scaled to zero by coroutine_HideBubble. It is
                // destroyed only now, when its replacement is made.
                if (_activeHerPuzzle != null)
                    Destroy(_activeHerPuzzle.gameObject);

                // The clone is parented to this panel and must be activated explicitly, because
                // its template is inactive.
                _activeHerPuzzle = Instantiate(_herPuzzleTemplates.PickRandom(), transform);
                _activeHerPuzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
                _activeHerPuzzle.name = "[HER PUZZLE]";
                _activeHerPuzzle.gameObject.SetActive(true);
                _audioSubscriber.SubscribePuzzle(_activeHerPuzzle);
                StartCoroutine(coroutine_ShowPuzzle(_activeHerPuzzle));
                _bubblePool.ShowHerSmallBubble();
            }
        }

        /// <summary>
        /// Each side has three cases. Take Player.Florence with a multiplier of 0.4 and
        /// _winThreshold of 0.8. From -0.5 the score resets to +0.4. From 0.3 it becomes Lerp(0.3,
        /// 1, 0.4) = 0.58. From 0.85 it becomes 1, which callers treat as a win. Player.Krish
        /// mirrors this with the signs flipped.
        /// </summary>
        private void IncrementScore(Player player)
        {
            if (player == Player.Florence)
            {
                if (_targetScore < 0)
                {
                    _targetScore = _scoreMultiplier;
                }
                else if (_targetScore >= _winThreshold)
                {
                    _targetScore = 1;
                }
                else
                {
                    _targetScore = Mathf.Lerp(_targetScore, 1, _scoreMultiplier);
                }
            }
            else
            {
                if (_targetScore > 0)
                {
                    _targetScore = -_scoreMultiplier;
                }
                else if (_targetScore <= -_winThreshold)
                {
                    _targetScore = -1;
                }
                else
                {
                    _targetScore = Mathf.Lerp(_targetScore, -1, _scoreMultiplier);
                }
            }
        }

        /// <summary>
        /// Called when the panel ends while her puzzle is still up. Her sprite renderers and piece
        /// materials fade toward zero alpha. Each piece's Collider2D is disabled and its
        /// JigsawPuzzlePiece component destroyed, leaving only the fading visuals.
        /// </summary>
        private void FadePuzzle(JigsawPuzzle puzzle)
        {
            Debug.Log("Fading puzzle", puzzle);

            SpriteRenderer[] renderers = puzzle.GetComponentsInChildren<SpriteRenderer>();

            for (int i = 0; i < renderers.Length; i++)
            {
                SpriteRenderer renderer = renderers[i];
                // Each lambda captures the renderer local declared in its own iteration, so every
                // tween writes to its own renderer.
                Easing.TweenValue(1, 0, 1, Easing.Type.QuadOut, t => renderer.color = renderer.color.ToAlpha(t));
            }

            foreach (JigsawPuzzlePiece piece in puzzle.Pieces)
            {
                Renderer renderer = piece.GetComponent<Renderer>();
                piece.GetComponent<Collider2D>().enabled = false;
                Destroy(piece);
                Easing.TweenValue(1, 0, 1, Easing.Type.QuadOut, t => renderer.material.color = renderer.material.color.ToAlpha(t));
            }
        }

        /// <summary>
        /// _startTime is set before the first yield. The timeout and _scoreMultiplier are therefore
        /// measured from StartActivity, including the two one-second intro waits.
        /// </summary>
        private IEnumerator coroutine_PanelActivity()
        {
            _characerAnimator.HideAll(false);
            _startTime = Time.time;

            yield return new WaitForSeconds(1);
            _characerAnimator.SetFrames(0);

            yield return new WaitForSeconds(1);
            NextPuzzle();
            StartCoroutine(coroutine_IterateThroughHisBubbles());
        }

        /// <summary>
        /// Runs his puzzles back to back; each iteration waits for the previous one to finish.
        /// </summary>
        private IEnumerator coroutine_IterateThroughHisBubbles()
        {
            while (!_isComplete)
            {
                yield return StartCoroutine(coroutine_ShowAndSolveHisBubble());
            }
        }

        private IEnumerator coroutine_ShowAndSolveHisBubble()
        {
            _activeHisPuzzle = Instantiate(_hisPuzzleTemplates.PickRandom(), transform);
            _activeHisPuzzle.gameObject.SetActive(true);
            _activeHisPuzzle.name = "[HIS PUZZLE]";
            _activeHisPuzzle.OnPuzzleCompleteEvent += OnHisPuzzleComplete;
            // His solve time shrinks as she leads. A score of 1 gives _hisSolveTimeMin (1 s by
            // default), 0 gives 1.5 s, and -1 gives _hisSolveTimeMax (2 s).
            _activeHisPuzzle.SetSolveTime(Mathf.Lerp(_hisSolveTimeMin, _hisSolveTimeMax, Mathf.InverseLerp(1, -1, _targetScore)));
            _audioSubscriber.SubscribeAIPuzzle(_activeHisPuzzle);

            yield return null;
            _bubblePool.ShowHisSmallBubble();
            yield return StartCoroutine(_activeHisPuzzle.coroutine_Show());

            yield return StartCoroutine(_activeHisPuzzle.coroutine_Solve());

            // Hide is not awaited, so the bubble spawn overlaps it.
            StartCoroutine(_activeHisPuzzle.coroutine_Hide());

            // If the panel ended while he was solving, he scores nothing and this puzzle object is
            // left in place.
            if (_isComplete)
                yield break;

            yield return new WaitForSeconds(0.5f);

            _bubblePool.SpawnHisBubble(BUBBLE_EMIT_COUNT);
            _stingKrish.Play();

            // Checked again because the panel may have ended during the half-second wait.
            if (_isComplete)
                yield break;

            IncrementScore(Player.Krish);

            // After his increment, a magnitude of 1 can only mean -1, which is his win. Her
            // current puzzle fades out as it does on timeout.
            if (Mathf.Abs(_targetScore) >= 1)
            {
                OnPanelComplete();

                if (_activeHerPuzzle != null)
                    FadePuzzle(_activeHerPuzzle);

                _bubblePool.HideHerSmallBubble();
                yield break;
            }

            yield return new WaitForSeconds(0.5f);

            // Destroyed only after the pause, and the next loop iteration spawns a fresh clone.
            Destroy(_activeHisPuzzle.gameObject);
        }

        /// <summary>
        /// Restores full alpha on every piece, then tweens the shader's _FlashValue from 1 to 0 to
        /// flash the finished picture.
        /// </summary>
        private IEnumerator coroutine_HideBubble(JigsawPuzzle puzzle)
        {
            foreach (JigsawPuzzlePiece piece in puzzle.Pieces)
            {
                Material material = piece.GetComponent<Renderer>().material;
                material.color = new Color(material.color.r,material.color.g,material.color.b,1);
                Easing.TweenValue(1, 0, 0.7f, Easing.Type.QuadOut, t => material.SetFloat(FLASH_PROPERTY, t));
            }

            // The sting and bubble burst are delayed 0.5 s, so they land during the 0.7 s shrink.
            TimeDelayedCallback(0.5f, _stingFlorence.Play);
            TimeDelayedCallback(0.5f, () => _bubblePool.SpawnHerBubble(BUBBLE_EMIT_COUNT));

            Vector3 startScale = puzzle.transform.localScale;
            float startTime = Time.time;
            while (Time.time < startTime + 0.7f)
            {
                float t = Mathf.InverseLerp(startTime, startTime + 0.7f, Time.time);
                // LerpUnclamped keeps the BackIn overshoot, which briefly pushes the scale past
                // startScale before it shrinks.
                puzzle.transform.localScale = Vector3.LerpUnclamped(startScale, Vector3.zero, Easing.Ease(Easing.Type.BackIn, 0, 1, t));
                yield return null;
            }

            // Snaps to exactly zero, since the loop can exit at a t just under 1.
            puzzle.transform.localScale = Vector3.zero;

            // If the timeout or his win came first, her solve is not scored.
            if (_isComplete)
                yield break;

            IncrementScore(Player.Florence);

            if (Mathf.Abs(_targetScore) >= 1)
            {
                OnPanelComplete();
                // On her win his small bubble is hidden; his coroutine stops at its next
                // _isComplete check.
                _bubblePool.HideHisSmallBubble();
                yield break;
            }

            yield return new WaitForSeconds(0.5f);

            NextPuzzle();
            yield break;
        }

        /// <summary>
        /// Slides the clone up from 0.5 units below its placed position. The controller cursor and
        /// piece bounds are enabled only after it arrives.
        /// </summary>
        private IEnumerator coroutine_ShowPuzzle(JigsawPuzzle puzzle)
        {
            Vector3 endPosition = puzzle.transform.localPosition;
            yield return Easing.TweenLocalPosition(puzzle.transform, endPosition + Vector3.down * 0.5f, endPosition, 0.5f, Easing.Type.ExpoOut);
            puzzle.DisableControllerCursor = false;
            puzzle.limitPiecesToBounds = true;
        }

        /// <summary>
        /// Jitters the transform by up to ±0.02 on x and y, damped linearly to zero over 0.4 s of
        /// LocalDeltaTime. It then restores the starting position.
        /// </summary>
        private IEnumerator coroutine_Shake(Transform transform)
        {
            float t = 0;
            Vector3 startPosition = transform.localPosition;
            float duration = 0.4f;
            while (t < duration)
            {
                float amount = t / duration;

                transform.localPosition = startPosition + new Vector3(UnityEngine.Random.Range(-0.02f, 0.02f), UnityEngine.Random.Range(-0.02f, 0.02f)) * (1 - amount);

                t += LocalDeltaTime;
                yield return null;
            }

            transform.localPosition = startPosition;
            yield return null;
        }
    }
}
