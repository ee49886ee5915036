/*
 * Runs a level made of a ContentSequence of panels. Awake subscribes to every node's to-next
 * transition. It gives the camera the background colour of the first panel that has one enabled.
 * It also replaces the "krish" transition with a coroutine that moves the camera. During
 * transitions the camera background is only blended while _lerpColor is true, and each transition
 * end clears that flag. The end button completes the level.
 */
using Renmelor.CSM;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Levels.Faded
{
    public class FadedLevel : AbstractLevel
    {
        [SerializeField]
        private ContentSequence _contentSequence;

        [SerializeField]
        private NavButton _endButton;

        [SerializeField]
        private bool _applyBackgroundColors;

        [SerializeField]
        private ContentNode[] _nodesWithClockTransition;

        [SerializeField]
        private AnimationCurve _krishCameraAnimationCurve;

        [SerializeField]
        private float _krishCameraAnimationTime = 8f;

        /// <summary>
        /// Gates the background blend in OnNodeTransitionUpdate; OnNodeTransitionEnd sets it back
        /// to false.
        /// </summary>
        private bool _lerpColor;

        private Color _startColor;

        private Color _endColor;

        public ContentSequence ContentSequence => _contentSequence;

        protected override void Awake()
        {
            base.Awake();

            // Register all of the events
            ContentSequence.NodeProperties[] nodes = _contentSequence.Nodes;
            // Every node's transition to the next node reports progress and its end here, so one
            // handler pair serves the whole sequence.
            foreach (ContentSequence.NodeProperties node in nodes)
            {
                node.ToNext.OnUpdateEvent.AddListener(OnNodeTransitionUpdate);
                node.ToNext.OnEndEvent.AddListener(OnNodeTransitionEnd);
            }

            // Set the initial background color
            for (int i = 0; i < nodes.Length; ++i)
            {
                // Nodes are scanned in sequence order. The first panel with an enabled
                // BackgroundColor sets the starting colour, and the break stops later panels from
                // overriding it.
                AbstractFadedLevelPanel fadedLevelPanel = nodes[i].node.GetComponent<AbstractFadedLevelPanel>();
                if (fadedLevelPanel != null && fadedLevelPanel.BackgroundColor.enabled)
                {
                    Camera.main.backgroundColor = fadedLevelPanel.BackgroundColor.value;
                    break;
                }
            }

            // Lastly, override the krish transition
            _contentSequence.SetCustomOverride("krish", HandleTransitionHandler);
        }

        protected override void Start()
        {
            base.Start();

            _endButton.OnClickEvent += OnEndButtonPressed;
        }

        #region Events

        private void OnEndButtonPressed()
        {
            CompleteLevel();
        }

        private void OnNodeTransitionUpdate(TransitionEventInfo transitionInfo)
        {
            if (_lerpColor)
            {
                // Blends between the stored start and end colours by the transition's t.
                Camera.main.backgroundColor = Color.Lerp(_startColor, _endColor, transitionInfo.t);
            }
        }

        private void OnNodeTransitionEnd(TransitionEventInfo transitionInfo)
        {
            _lerpColor = false;
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Replaces the "krish" transition. For _krishCameraAnimationTime seconds (8 by default)
        /// the camera moves between the two nodes' regions, shaped by the animation curve.
        /// updateCallback gets the linear t, so other listeners see unshaped progress. At 4 s of 8,
        /// t = 0.5 and the camera sits at curve(0.5).
        /// </summary>
        private IEnumerator HandleTransitionHandler(ContentNode from, ContentNode to, System.Action<float> updateCallback)
        {
            float startTime = Time.time;
            float endTime = startTime + _krishCameraAnimationTime;

            while (Time.time < endTime)
            {
                // Get our normalized t
                float t = Mathf.InverseLerp(startTime, endTime, Time.time);

                // Then set the position
                LevelCamera.Instance.Lerp(from.CameraRegion, to.CameraRegion, _krishCameraAnimationCurve.Evaluate(t));

                // Then dispatch the callback
                updateCallback.Invoke(t);
                yield return null;
            }

            // The loop exits before t reaches exactly 1, so the camera is snapped to the
            // destination region afterwards.
            LevelCamera.Instance.Set(to.CameraRegion);
        }

        #endregion
    }
}
