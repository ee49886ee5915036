/*
 * Level controller that prepares the Adulthood3 panels and reacts to transitions between content
 * nodes. Awake subscribes to every node's outgoing transition, sets the camera background from the
 * first panel that enables one, lays the active panels out in a row and parks the flip clock at
 * 7:15. When a transition starts, the destination panel's settings decide two things: whether the
 * camera colour blends across the transition's updates, and whether the clock moves between the
 * two panels and animates to that panel's time. The end of a transition stops the blend, and the
 * end button completes the level.
 */
using Levels.Adulthood3;
using Renmelor.CSM;
using Systems.FlipClock;
using UnityEngine;
using UnityEngine.Events;

namespace Levels.Adulthood3
{
    public class Adulthood3Level : AbstractLevel
    {
        [Space(10)]
        [SerializeField] private float _panelSpacing = 1f;
        [SerializeField] private ContentSequence _contentSequence;
        [SerializeField] private Levels.Adulthood3.AbstractAdulthood3LevelPanel[] _panels;
        [SerializeField] private FlipClock _flipClock;
        [SerializeField] private NavButton _endButton;
        [SerializeField] private bool _applyBackgroundColor;

        private bool _lerpColor;
        private Color _startColor;
        private Color _endColor;


        public float PanelSpacing
        {
            get
            {
                return _panelSpacing;
            }
        }

        public ContentSequence ContentSequence
        {
            get
            {
                return _contentSequence;
            }
        }


        protected override void Awake()
        {
            base.Awake();

            ContentSequence.NodeProperties[] nodes = _contentSequence.Nodes;
            foreach (ContentSequence.NodeProperties node in nodes)
            {
                node.ToNext.OnStartEvent.AddListener(OnNodeTransitionStart);
                node.ToNext.OnUpdateEvent.AddListener(OnNodeTransitionUpdate);
                node.ToNext.OnEndEvent.AddListener(OnNodeTransitionEnd);
            }

            // Only the first panel in sequence order with an enabled colour sets the starting
            // background. If none enables one, the camera keeps its own colour.
            for (int i = 0; i < nodes.Length; i++)
            {
                var panel = nodes[i].node.GetComponent<AbstractAdulthood3LevelPanel>();
                if (panel != null && panel.BackgroundColor.enabled)
                {
                    Camera.main.backgroundColor = panel.BackgroundColor.value;
                    break;
                }
            }

            // activeChildren counts occupied slots, and a panel marked IgnoreSpacing steps back
            // one so it shares the previous panel's x. Example with spacing 1 and active panels A,
            // B (ignore), C: A at 0, B at 0, C at 1. Inactive panels take no slot.
            int activeChildren = 0;
            for (int i = 0; i < _panels.Length; i++)
            {
                if (_panels[i].gameObject.activeInHierarchy)
                {
                    if (_panels[i].IgnoreSpacing)
                    {
                        activeChildren--;
                    }
                    _panels[i].transform.SetPosition(activeChildren * _panelSpacing, 0f, 0f);
                    activeChildren++;
                }
            }

            _flipClock.transform.position = new Vector3(-2f, 0f, 0f);
            _flipClock.SetTime(7, 15);
        }

        protected override void Start()
        {
            base.Start();
            _endButton.OnClickEvent += OnEndButtonPressed;
        }

        private void OnEndButtonPressed()
        {
            CompleteLevel();
        }

        private void OnNodeTransitionStart(TransitionEventInfo transitionInfo)
        {
            var panel = transitionInfo.to.GetComponent<AbstractAdulthood3LevelPanel>();
            if (panel != null)
            {
                // The start and end colours are captured even when the target's colour is
                // disabled. The blend only runs when it is enabled, so otherwise the camera keeps
                // its current colour.
                if (_applyBackgroundColor)
                {
                    _startColor = Camera.main.backgroundColor;
                    _endColor = panel.BackgroundColor.value;
                    if (panel.BackgroundColor.enabled)
                    {
                        _lerpColor = true;
                    }
                }

                if (panel.ClockTime.enabled)
                {
                    // The clock is only placed and animated on Pan transitions. The PanTransition
                    // duration sets both timing arguments, so a 1.5 s pan gives 0.5 and about
                    // 0.33.
                    if (transitionInfo.properties.type == TransitionProperties.Type.Pan)
                    {
                        var transition = transitionInfo.properties.GetTransition() as PanTransition;
                        byte hour = (byte)panel.ClockTime.value.x;
                        byte minute = (byte)panel.ClockTime.value.y;
                        // The clock sits halfway between the two panels at z 0.2. It starts 30
                        // minutes before the target time so it rolls forward to it.
                        _flipClock.transform.position = Vector3.Lerp(transitionInfo.from.transform.position, transitionInfo.to.transform.position, 0.5f);
                        _flipClock.transform.SetPosition(z: 0.2f);
                        int totalMinutes = FlipClock.HourAndMinuteToTotalMinutes(hour, minute);
                        _flipClock.TotalMinutes = totalMinutes - 30;
                        _flipClock.AnimateTo(totalMinutes, transition.duration / 3f, transition.duration / 4.6f, Easing.Type.SineOut);
                    }
                }
            }
        }

        private void OnNodeTransitionUpdate(TransitionEventInfo transitionInfo)
        {
            if (_lerpColor)
            {
                Camera.main.backgroundColor = Color.Lerp(_startColor, _endColor, transitionInfo.t);
            }
        }

        private void OnNodeTransitionEnd(TransitionEventInfo transitionInfo)
        {
            // Clearing the flag here means the next transition blends only if its own target
            // enables a colour.
            _lerpColor = false;
        }
    }
}
