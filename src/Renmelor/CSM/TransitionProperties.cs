/*
 * Per-link transition settings. The type field picks one of four serialized transition objects,
 * and Start runs it while forwarding its start, update and end callbacks into UnityEvents that
 * carry the from and to nodes. Listeners receive t as 0 at start, the transition's value on each
 * update, and 1 at end.
 */
using UnityEngine;

namespace Renmelor.CSM
{
    [System.Serializable]
    public class TransitionProperties
    {
        #region Types
        /// <summary>
        /// The numeric values are what Unity stores for type, so renumbering members would change
        /// saved choices.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Camera swings to the next location
            /// </summary>
            Pan         = 0,
            /// <summary>
            /// The screen fades to black, the game swaps camera locations, then 
            /// the screen fades back in
            /// </summary>
            Fade        = 10,
            /// <summary>
            /// Immediately cuts to the next scene
            /// </summary>
            Instant     = int.MaxValue - 1,
            Custom      = int.MaxValue
        }
        #endregion

        public Type type;

        /// <summary>
        /// Comes from the selected transition; for Custom, that is whatever TransitionOverride
        /// holds.
        /// </summary>
        public string Label
        {
            get{ return GetTransition().Label; }
        }
        #region Transition Properties
        [SerializeField]
        private PanTransition _pan = new PanTransition();

        [SerializeField]
        private FadeTransition _fade = new FadeTransition();

        [SerializeField]
        private InstantTransition _instant = new InstantTransition();

        [SerializeField]
        private CustomTransition _custom = new CustomTransition();

        public CustomTransition Custom
        {
            get { return _custom; }
        }
        #endregion
        #region Events
        [SerializeField]
        private TransitionEvent _onStartEvent;
        [SerializeField]
        private TransitionEvent _onUpdateEvent;
        [SerializeField]
        private TransitionEvent _onEndEvent;

        public TransitionEvent OnStartEvent     { get{ return _onStartEvent;    } }
        public TransitionEvent OnUpdateEvent    { get{ return _onUpdateEvent;   } }
        public TransitionEvent OnEndEvent       { get{ return _onEndEvent;      } }
        #endregion


        public AbstractTransition GetTransition()
        {
            switch( type )
            {
                case Type.Pan:
                    return _pan;
                case Type.Fade:
                    return _fade;
                case Type.Instant:
                    return _instant;
                case Type.Custom:
                    return _custom.TransitionOverride;
                default:
                    // Any value outside the four members logs a warning and falls back to Instant.
                    Debug.LogWarning("Transition Type '" + type.ToString() + "' has not been configured. " +
                        "Defaulting to Instant");
                    return _instant;
            }
        }

        private ContentNode _from;
        private ContentNode _to;
        
        public AbstractTransition Start(ContentSequence csm, ContentNode from, ContentNode to)
        {
            // Kept so the forwarding handlers can fill TransitionEventInfo with the nodes.
            _from = from;
            _to = to;
            
            var t = GetTransition();
            // Reset runs before the handlers are attached and before the transition starts.
            t.Reset();
            
            t.OnStartEvent += InvokeStart;
            t.OnUpdateEvent += InvokeUpdate;
            t.OnEndEvent += InvokeEnd;
            
            t.Start(csm, from, to);
            return t;
        }

        private void InvokeStart()
        {
            // Null-conditional because the event field may be null when this object is built with
            // new rather than deserialized.
            _onStartEvent?.Invoke(new TransitionEventInfo(_from, _to, 0, this));
        }

        private void InvokeUpdate(float t)
        {
            _onUpdateEvent?.Invoke(new TransitionEventInfo(_from, _to, t, this));
        }

        private void InvokeEnd()
        {
            _onEndEvent?.Invoke(new TransitionEventInfo(_from, _to, 1, this));
        }
    }
}
