/*
 * Base class for Adulthood3 panels. In Awake it hooks the required ContentNode's start and
 * complete events, routing start to OnPanelStart and complete to OnNodeComplete, and subclasses
 * call CompleteContentNode to end their node. The level reads its inspector settings (background
 * colour, clock time, spacing) for layout and transitions. An optional FMOD ambience emitter plays
 * in Start and is faded through its "volume" parameter. On transition-in start it plays at 0,
 * rises with t while coming in, falls as 1 - t while going out, and stops when the transition out
 * ends.
 */
using Renmelor.CSM;
using UnityEngine;

namespace Levels.Adulthood3
{
    [RequireComponent(typeof(ContentNode))]
    public abstract class AbstractAdulthood3LevelPanel : AbstractMonoBehaviour
    {
        protected const string VOLUME_PROPERTY = "volume";

        [Header("Frame Properties")]
        [SerializeField] private ToggleColor _bgColor = new ToggleColor(false, Color.white);
        [SerializeField] private bool _ignoreSpacing;

        [Header("Clock")]
        [SerializeField] private ToggleVector2 _clockTime;

        [Header("Audio")]
        [SerializeField] protected FMODUnity.StudioEventEmitter _ambience;

        private ContentNode _contentNode;
        private Adulthood3Level _level;


        /// <summary>
        /// Resolved lazily from LevelManager.CurrentLevel. If the current level is not an
        /// Adulthood3Level the cast gives null, nothing is cached, and the lookup repeats on the
        /// next access.
        /// </summary>
        public Adulthood3Level Level
        {
            get
            {
                if (_level == null)
                {
                    _level = LevelManager.CurrentLevel as Adulthood3Level;
                }
                return _level;
            }
        }

        public ToggleColor BackgroundColor
        {
            get
            {
                return _bgColor;
            }
        }

        public ToggleVector2 ClockTime
        {
            get
            {
                return _clockTime;
            }
        }

        public ContentNode.State ContentNodeState
        {
            get
            {
                return _contentNode.CurrentState;
            }
        }

        public bool IgnoreSpacing
        {
            get
            {
                return _ignoreSpacing;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // RequireComponent makes sure the ContentNode exists here. ContentNodeState and
            // CompleteContentNode depend on this assignment, so neither can be used before Awake.
            _contentNode = GetComponent<ContentNode>();
            _contentNode.OnStartEvent += OnNodeStart;
            _contentNode.OnCompleteEvent += OnNodeComplete;
        }

        protected override void Start()
        {
            base.Start();

            if (_ambience != null)
            {
                _ambience.Play();
            }
        }

        protected virtual void OnPanelStart()
        {
        }

        protected virtual void OnNodeComplete()
        {
        }

        /// <summary>
        /// Subclasses override OnPanelStart. Overriding this handler without calling base would
        /// skip OnPanelStart.
        /// </summary>
        protected virtual void OnNodeStart()
        {
            OnPanelStart();
        }

        protected void CompleteContentNode()
        {
            _contentNode.CompleteNode();
        }

        internal void OnTransitionInStart(TransitionEventInfo transitionInfo)
        {
            if (_ambience != null)
            {
                _ambience.Play();
                _ambience.SetParameter(VOLUME_PROPERTY, 0f);
            }
        }

        /// <summary>
        /// Volume follows the transition progress directly: at t = 0.25 going in the volume is
        /// 0.25, while the matching out update sets 0.75.
        /// </summary>
        internal void OnTransitionInUpdate(TransitionEventInfo transitionInfo)
        {
            if (_ambience != null)
            {
                _ambience.SetParameter(VOLUME_PROPERTY, transitionInfo.t);
            }
        }

        internal void OnTransitionOutEnd(TransitionEventInfo transitionInfo)
        {
            if (_ambience != null)
            {
                _ambience.Stop();
            }
        }

        internal void OnTransitionOutUpdate(TransitionEventInfo transitionInfo)
        {
            if (_ambience != null)
            {
                _ambience.SetParameter(VOLUME_PROPERTY, 1f - transitionInfo.t);
            }
        }
    }
}
