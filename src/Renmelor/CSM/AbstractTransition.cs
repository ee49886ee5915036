using System;
using System.Collections;

namespace Renmelor.CSM
{
    [Serializable]
    public abstract class AbstractTransition
    {
        protected ContentSequence _csm;
        protected ContentNode _from;
        protected ContentNode _to;

        private bool _reachedMidway;

        public event Action OnStartEvent;
        public event Action<float> OnUpdateEvent;
        public event Action OnReachedMidway;
        public event Action OnEndEvent;

        public virtual string Label => GetType().Name;

        public void Start(ContentSequence csm, ContentNode from, ContentNode to)
        {
            _csm = csm;
            _from = from;
            _to = to;
            _reachedMidway = false;

            OnStartEvent?.Invoke();
            csm.StartCoroutine(coroutine_Run());
        }

        // Drops the listeners of the last run, since the same transition is run again.
        public void Reset()
        {
            OnStartEvent = null;
            OnUpdateEvent = null;
            OnReachedMidway = null;
            OnEndEvent = null;
            OnReset();
        }

        protected virtual void OnReset() {}

        // t runs 0 to 1; passing 0.5 is the midway, where the next node is prepared.
        public void Update(float t)
        {
            OnUpdateEvent?.Invoke(t);

            if (!_reachedMidway && t >= 0.5f)
            {
                _reachedMidway = true;
                OnReachedMidway?.Invoke();
            }
        }

        protected virtual IEnumerator coroutine_Transition()
        {
            yield break;
        }

        private IEnumerator coroutine_Run()
        {
            // One frame first, so the caller can listen to the transition that Start returned.
            yield return null;
            yield return _csm.StartCoroutine(coroutine_Transition());

            Update(1);
            OnEndEvent?.Invoke();
        }
    }
}
