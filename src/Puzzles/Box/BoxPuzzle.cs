/*
 * Drives a two-flap box puzzle. Awake gives both flaps opposite side signs and the shared start
 * state, and connects their grab and stop events to optional sound emitters. Each frame, Update
 * marks the puzzle solved once both flaps report the state opposite the start state, neither flap
 * is moving and no dialogue box is open; it then shuts off their input. SetupHints starts one
 * coroutine per flap that shows a touch hint after three seconds if that flap has barely moved.
 */
using System.Collections;
using UnityEngine;
using Systems.DialogueBox;

namespace Puzzles.Box 
{
    public class BoxPuzzle : AbstractPuzzle
    {
        [SerializeField] private BoxPuzzleFlap _left;
        [SerializeField] private BoxPuzzleFlap _right;

        [SerializeField] public State _startState = State.Closed;

        [Header("Audio")]
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxGrab;
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxStop;
 
        public enum State { Opened, Closed }

        /// <summary>
        /// The goal is the inverse of _startState: a box that starts Closed is solved when Opened,
        /// and the reverse.
        /// </summary>
        private State CompleteState
        {
            get {
                return _startState == State.Closed ? State.Opened : State.Closed;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The side sign (+1 right, -1 left) sets which way each flap swings. Until Setup runs,
            // a flap's _side is 0, and its clamp range collapses to exactly 0 degrees.
            _right.Setup(+1, _startState);
            _left.Setup(-1, _startState);

            _right.OnGrabEvent += OnGrab;
            _left.OnGrabEvent += OnGrab;

            _right.OnStopMovingEvent += OnStopMoving;
            _left.OnStopMovingEvent += OnStopMoving;
        }

        private void OnGrab()
        {
            // Both emitters are optional, so each is null-checked before playing.
            if(_sfxGrab != null) {
                _sfxGrab.Play();
            }
        }

        private void OnStopMoving()
        {
            if(_sfxStop != null) {
                _sfxStop.Play();
            }
        }

        public void SetupHints(TouchHint leftHint, TouchHint rightHint, float distance)
        {
            leftHint.SetOffset(Vector3.left * distance);
            rightHint.SetOffset(Vector3.right * distance);

            StartCoroutine(coroutine_ShowTip(leftHint, _left));
            StartCoroutine(coroutine_ShowTip(rightHint, _right));
        }

        /// <summary>
        /// GreatestDistanceFromStart is a 0 to 1 fraction of the full 180 degree travel, so 0.3 is
        /// about 54 degrees. If the flap already passed that within the three seconds, the hint is
        /// never shown; otherwise it plays until the flap first crosses it.
        /// </summary>
        private IEnumerator coroutine_ShowTip(TouchHint hint, BoxPuzzleFlap flap)
        {
            yield return WaitForSeconds(3f);

            if(flap.GreatestDistanceFromStart < 0.3f) {
                hint.Play();

                while(flap.GreatestDistanceFromStart < 0.3f) {
                    yield return null;
                }

                hint.Stop();
            }
        }

        protected override void Update()
        {
            base.Update();

            var shouldComplete = _right.CurrentState == CompleteState && _left.CurrentState == CompleteState;
            // The IsMoving check also requires each flap to rest at its target angle, so
            // completion waits until both flaps have settled at the far end.
            shouldComplete = shouldComplete && !_right.IsMoving && !_left.IsMoving && !DialogueBoxUI.IsActive;

            if(shouldComplete) {
                _isSolved = true;
                // Input is cut at the moment of solving so the flaps cannot be dragged back out of
                // the completed state.
                _right.DisableInput();
                _left.DisableInput();
            }
        }
        
        public void SetInputEnabled(bool isEnabled)
        {
            if(isEnabled) {
                _left.EnableInput();
                _right.EnableInput(); 
            } else {
                _left.DisableInput();
                _right.DisableInput();
            }
        }
        protected override void OnPuzzleComplete()
        {
            base.OnPuzzleComplete();

            _right.DisableInput();
            _left.DisableInput();
            Debug.Log("COMPLETE");
        }
    }
}
