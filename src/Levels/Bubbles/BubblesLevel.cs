/*
 * Drives a level built from a chain of content nodes and three scrolling frames: each completed
 * node starts the next, moves the scroller's end region and turns scroll input back on after a
 * delay. A touch that ends after a short grace period completes the year card, which unlocks
 * scrolling. Every frame, the camera's vertical position is compared with the second and third
 * frames to blend a music "progress" parameter between 0, 1 and 2. Completing the final jigsaw
 * fades to white, moves the camera to the outro region, zooms while fading back in, and then
 * reveals the next-level button, which completes the level.
 */
using System.Collections;
using UnityEngine;
using Puzzles.Jigsaw;
using FMODUnity;
using System.Linq;

namespace Levels.Bubbles
{
    public class BubblesLevel : AbstractLevel
    {
        /// <summary>
        /// OnTouchEnd ignores touch ends while Time.time is below this many seconds.
        /// </summary>
        private const float TOUCH_GRACE_PERIOD = 1f;
        /// <summary>
        /// Seconds after the year card completes before scroll input returns.
        /// </summary>
        private const float FADE_TIME = 1;
        /// <summary>
        /// Serves both as the delay before scroll input returns after a node starts and as the
        /// length of the fade to white at the end.
        /// </summary>
        private const float TRANSITION_TIME = 2f;

        /// <summary>
        /// Ordered sequence; _currentNodeIndex moves through it each time a node raises its
        /// completion event.
        /// </summary>
        [SerializeField] private ContentNode[] _nodes;

        [SerializeField] private BubblesLevelFrameGroup _firstFrame = default;
        [SerializeField] private BubblesLevelFrameGroup _secondFrame = default;
        [SerializeField] private BubblesLevelFrameGroup _thirdFrame = default;

        [SerializeField] private ContentScroller _contentScroller = default;
        
        [Header("Years intro")]
        [SerializeField] private ContentSequence _contentSequence = default;
        [SerializeField] private ContentNode _yearCard = default;

        [Header("Kiss outro")]
        [SerializeField] private JigsawPuzzle _finalPuzzle = default;
        [SerializeField] private ContentNode _outroNode = default;
        [SerializeField] private NavButton _nextLevelButton = default;
        [SerializeField] private CameraRegionComponent _endCameraZoom = default;

        [Header("Audio")]
        [SerializeField] private StudioEventEmitter _musicEmitter = default;
        [SerializeField] private StudioEventEmitter _kissStingEmitter = default;

        /// <summary>
        /// Becomes null once the index passes the last node, which stops OnNodeComplete from
        /// starting anything further.
        /// </summary>
        private ContentNode _currentNode => (_currentNodeIndex < _nodes.Length) ? _nodes[_currentNodeIndex] : null;

        private int _currentNodeIndex = default;
        /// <summary>
        /// The frame band (0, 1 or 2) the camera was last placed in; music is blended only when
        /// this changes.
        /// </summary>
        private int _currentScrollIndex = default;

        private JigsawPuzzle[] _puzzles = null;

        /// <summary>
        /// Built in Start from the first, second and third frames in that order, and indexed by
        /// node index in OnNodeComplete.
        /// </summary>
        private CameraRegion[] _regions;

        /// <summary>
        /// Kept so that a new blend can stop the one still running, leaving only one coroutine
        /// writing the parameter.
        /// </summary>
        private IEnumerator _musicCoroutine = null;

        protected override void Awake()
        {
            base.Awake();

            

            // Every piece of every child puzzle reports its merges here, and every child puzzle
            // requires rotation.
            _puzzles = GetComponentsInChildren<JigsawPuzzle>();

            foreach (JigsawPuzzle puzzle in _puzzles)
            {
                foreach (var piece in puzzle.Pieces)
                {
                    piece.OnPieceMerge += OnPieceMerge;
                }

                puzzle.requireRotation = true;
            }

            foreach (ContentNode node in _nodes)
            {
                node.OnCompleteEvent += OnNodeComplete;
            }

            // Completing the final puzzle starts the end animation.
            _finalPuzzle.OnPuzzleCompleteEvent += OnFinalPuzzleComplete;
            // The button only becomes visible and gets controller input at the end of
            // Coroutine_EndLevelAnimation; a press turns that input off before completing the
            // level.
            _nextLevelButton.OnClickEvent += () =>
            {
                _nextLevelButton.ControllerInputEnabled = false;
                CompleteLevel();
            };

            // listen for scroll and rest events (scroll restart is CONVOLUTED because it needs to create the duplicate
            // but then wait for the scroller to rest on it later to stop the scroll
            _contentScroller.OnScrolledToEnd += OnFrameScrolled;
            // When the scroller settles on its end region it stops at once, while OnFrameScrolled
            // takes input away until the next node brings it back.
            _contentScroller.OnRestedOnEnd += _contentScroller.StopImmediate;
            _nextLevelButton.SetStateImmediate(NavButtonState.Hidden);

            // While the year card is showing, scrolling stays locked until OnTouchEnd completes
            // the card.
            if (_yearCard.isActiveAndEnabled)
            {
                TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;
                _contentScroller.SetInput(false);
            }
        }

        protected override void Start()
        {
            base.Start();

            _regions = new CameraRegion[]
            {
                new CameraRegion(_firstFrame.ContentNode.CameraRegion),
                new CameraRegion(_secondFrame.ContentNode.CameraRegion),
                new CameraRegion(_thirdFrame.ContentNode.CameraRegion)
            };
        }

        protected override void Update()
        {
            base.Update();

            UpdateMusicProgressTime();
        }

        private void UpdateMusicProgressTime()
        {
            
            // Negating y makes values grow as the camera moves down. A band changes only when the
            // camera is 0.3 units past a frame line, and going back needs 0.3 units the other way.
            // For example, with the second frame at y = -10, band 0 becomes 1 when cameraY exceeds
            // 10.3 but returns to 0 only below 9.7, so small jitter around a line doesn't toggle
            // the music.
            float cameraY = -LevelCamera.Instance.transform.position.y;
            float secondFrameY = -_secondFrame.transform.position.y;
            float thirdFrameY = -_thirdFrame.transform.position.y;
            if(_currentScrollIndex == 0)
            {
                if(cameraY > secondFrameY + 0.3f)
                {
                    LerpMusicProgress(1);
                    _currentScrollIndex = 1;
                }
            }
            else if(_currentScrollIndex == 1)
            {
                if(cameraY < secondFrameY - 0.3f)
                {
                    LerpMusicProgress(0);
                    _currentScrollIndex = 0;
                }
                else if(cameraY > thirdFrameY + 0.3f)
                {
                    LerpMusicProgress(2);
                    _currentScrollIndex = 2;
                }
            }
            else if(_currentScrollIndex == 2)
            {
                if (cameraY < thirdFrameY - 0.3f)
                {
                    LerpMusicProgress(1);
                    _currentScrollIndex = 1;
                }
            }
        }
        /// <summary>
        /// Sums two 0..1 ramps, one for each frame that has started, each found with InverseLerp
        /// over a 0.6-unit span around that frame's y. A frame that hasn't started adds 0, so the
        /// total ranges from 0 to 2.
        /// </summary>
        private void UpdateMusicProgressDistance()
        {
            float second = 0;
            float third = 0;
            float progress;
            if (_secondFrame.HasStarted)
            {
                float max = _secondFrame.transform.position.y + 0.3f;
                float min = _secondFrame.transform.position.y - 0.3f;
                second = Mathf.InverseLerp(max, min, -LevelCamera.Instance.transform.position.y);
            }
            if (_thirdFrame.HasStarted)
            {
                float max = _thirdFrame.transform.position.y + 0.3f;
                float min = _thirdFrame.transform.position.y - 0.3f;
                third = Mathf.InverseLerp(max, min, -LevelCamera.Instance.transform.position.y);
            }
            progress = second + third;
            
            _musicEmitter.SetParameter("progress", progress);
        }

        /// <summary>
        /// Tells the frame that owns the current node that it was scrolled to. Scrolling then stays
        /// locked until OnNodeComplete re-enables it.
        /// </summary>
        private void OnFrameScrolled()
        {
            if(_currentNode == _firstFrame.ContentNode)
            {
                _firstFrame.FrameScrolled();
            }
            if (_currentNode == _secondFrame.ContentNode)
            {
                _secondFrame.FrameScrolled();
            }
            else if (_currentNode == _thirdFrame.ContentNode)
            {
                _thirdFrame.FrameScrolled();
            }

            _contentScroller.SetInput(false);
        }

        /// <summary>
        /// Unsubscribes on the first touch that passes both checks, so the year card is completed
        /// only once.
        /// </summary>
        private void OnTouchEnd(TouchInfo touch)
        {
            if (!_yearCard.isActiveAndEnabled)
                return;

            if (Time.time < TOUCH_GRACE_PERIOD)
                return;

            TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
            _yearCard.CompleteNode();

            TimeDelayedCallback(FADE_TIME, () => { _contentScroller.SetInput(true); });
        }

        private void OnFinalPuzzleComplete(AbstractPuzzle puzzle)
        {
            StartCoroutine(Coroutine_EndLevelAnimation());
        }

        private void OnPieceMerge(JigsawPuzzlePiece parent, JigsawPuzzlePiece child)
        {
            // Merges whose parent piece itself has a parent stop here.
            if (parent.Parent != null)
                return;


            bool isPuzzleComplete = parent.GetComponentInParent<JigsawPuzzle>().transform.Cast<Transform>().Select(p => { return p.GetComponent<JigsawPuzzlePiece>(); }).Any((p) => { return p != parent; });
            
        }

        /// <summary>
        /// Moves to the next node and starts it. The scroll region and input change only when the
        /// year card is inactive or complete, and only if the new node isn't the last one. For
        /// example, with four nodes, finishing node 0 starts node 1, sets the end region to
        /// _regions[1] and re-enables scrolling after TRANSITION_TIME. Finishing node 2 starts node
        /// 3 and leaves scrolling locked.
        /// </summary>
        private void OnNodeComplete()
        {
            _currentNodeIndex++;

            if (_currentNode != null)
            {
                _currentNode.StartNode();

                if (!_yearCard.isActiveAndEnabled || _yearCard.CurrentState == ContentNode.State.Complete)
                {

                    if (_currentNodeIndex < _nodes.Length - 1)
                    {
                        _contentScroller.EndRegion = _regions[_currentNodeIndex];

                        TimeDelayedCallback(TRANSITION_TIME, () => { _contentScroller.SetInput(true); });
                    }
                }
            }
        }
        /// <summary>
        /// Blends from the emitter's current progress value rather than the previous target, so an
        /// interrupted blend continues smoothly from where it stopped.
        /// </summary>
        private void LerpMusicProgress(int to)
        {
            if (_musicCoroutine != null)
                StopCoroutine(_musicCoroutine);
            float f = _musicEmitter.GetParameter("progress");
            _musicCoroutine = coroutine_LerpMusicProgress(f, to);
            StartCoroutine(_musicCoroutine);
        }
        /// <summary>
        /// Steps by LocalDeltaTime over 1.5 seconds. The last loop pass stops short of t/time = 1,
        /// so the exact target is written afterwards.
        /// </summary>
        private IEnumerator coroutine_LerpMusicProgress(float from, float to)
        {
            Debug.Log("Lerp music: from " + from + ", to " + to);
            float t = 0;
            float time = 1.5f;
            
            while(t < time)
            {
                _musicEmitter.SetParameter("progress", Mathf.Lerp(from, to, t / time));
                t += LocalDeltaTime;
                yield return null;
            }
            _musicEmitter.SetParameter("progress", to);
            yield return null;
        }

        /// <summary>
        /// In order: fade to white over TRANSITION_TIME while the music fades and the sting plays,
        /// snap the camera to the outro region, wait 0.6 seconds, then zoom toward the end region
        /// over 6 seconds while fading back in. These loops use Time.deltaTime, not LocalDeltaTime.
        /// </summary>
        private IEnumerator Coroutine_EndLevelAnimation()
        {
            LevelUI.Instance.SetFaderColor(Color.white);

            _contentScroller.SetInput(false);

            StartCoroutine(coroutine_MusicOutro());

            float time = 0;

            while (time < TRANSITION_TIME)
            {
                float t = time / TRANSITION_TIME;
                LevelUI.Instance.SetFaderAlpha(Easing.Ease(Easing.Type.Linear, 0, 1, t));

                time += Time.deltaTime;
                yield return null;
            }
            // The loop ends before reaching t = 1, so full alpha is set explicitly.
            LevelUI.Instance.SetFaderAlpha(1);

            LevelCamera.Instance.Set(_outroNode.CameraRegion);

            yield return new WaitForSeconds(0.6f);

            // This camera tween is not awaited; it runs alongside the 6-second fade loop below.
            Easing.TweenValue(0, 1, 6, Easing.Type.SineOut, delegate (float t)
            {
                LevelCamera.Instance.Lerp(_outroNode.CameraRegion, _endCameraZoom.region, t);
            });

            time = 0;

            while (time < 6)
            {
                float t = time / 6f;
                LevelUI.Instance.SetFaderAlpha(Easing.Ease(Easing.Type.Linear, 1, 0, t));

                time += Time.deltaTime;
                yield return null;
            }

            LevelUI.Instance.SetFaderAlpha(0);

            // The button appears only after the fade-in has finished.
            _nextLevelButton.SetState(NavButtonState.Visible);
            _nextLevelButton.ControllerInputEnabled = true;
        }

        /// <summary>
        /// Fades the music's "volume" parameter from 1 to 0 over one second while the kiss sting
        /// starts playing.
        /// </summary>
        private IEnumerator coroutine_MusicOutro()
        {
            TweenValue(1, 0, 1, Easing.Type.Linear, SetMusicVolume);
            _kissStingEmitter.Play();
            yield return null;
        }

        private void SetMusicVolume(float value)
        {
            _musicEmitter.SetParameter("volume", value);
        }
    }
}
