/*
 * Lets a transition's behaviour be supplied at runtime. coroutine_Transition runs the handler
 * given to SetOverride through _csm, passing the from and to endpoints and Update, or logs a
 * warning if none is set. A separately stored override transition is returned by
 * TransitionOverride and reset along with this one; ClearOverride removes both.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Renmelor.CSM {
    /// <summary>
    /// Custom CSM transition that can either override to a custom AbstractTransition or a custom TransitionHandler Coroutine.
    /// </summary>
    [Serializable]
    public class CustomTransition : AbstractTransition {
        /// <summary>
        /// Set per serialized instance; it shows up in the warning logged when no handler is set.
        /// </summary>
        [SerializeField]
        private string _id = "CHANGE ME!";
        private AbstractTransition _transitionOverrideObject;
        private ContentSequence.TransitionHandler _transitionOverrideCoroutine;

        #region Properties
        public string ID {
            get { return _id; }
        }

        public override string Label {
            get { return "Custom"; }
        }

        public AbstractTransition TransitionOverride {
            get {
                // Falls back to this object when no override transition is set, so the result is
                // never null.
                if (_transitionOverrideObject != null) return _transitionOverrideObject;
                else return this;
            }
        }
        #endregion

        protected override void OnReset() {
            base.OnReset();
            // Keeps the override transition's state in step whenever this one is reset.
            if (_transitionOverrideObject != null) _transitionOverrideObject.Reset();
        }

        public void SetOverride(ContentSequence.TransitionHandler overrideCoroutine) {
            _transitionOverrideCoroutine = overrideCoroutine;
        }

        public void SetOverride(AbstractTransition overrideObject) {
            _transitionOverrideObject = overrideObject;
        }

        public void ClearOverride() {
            _transitionOverrideCoroutine = null;
            _transitionOverrideObject = null;
        }

        protected override IEnumerator coroutine_Transition() {
            // Check transition properties
            if (_transitionOverrideCoroutine != null) {
                // Waits for the handler's coroutine to finish before this transition completes.
                yield return _csm.StartCoroutine(_transitionOverrideCoroutine(_from, _to, Update));
            } else {
                Debug.LogWarning("[CustomTransition] No _transitionOverrideCoroutine found for CustomTransition with ID '" + _id + "'");
            }
        }
    }
}
