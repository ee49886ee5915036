/*
 * A two-sided flip puzzle: one flap is turned by the player and the other transform is turned by a
 * coroutine. StartPuzzle picks which side goes first; if it is the automatic side, that side turns
 * after a 2 second wait, and either way the manual flap takes input only after 2 seconds. Solving
 * needs the manual flap to report solved and an optional external check to pass. On completion the
 * automatic side is turned if it has not turned yet. Events report the first real touch, the
 * manual flip ending and the automatic flip ending.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Puzzles.Flip
{
    public class FlipPuzzle : AbstractPuzzle
    {
        public enum Side
        {
            Manual,
            Automatic,
            Krish = Automatic,
            Florence = Manual,
        }

        public static class Pieces { public const Side Him = Side.Krish; }

        /// <summary>
        /// The manual flap's absolute Rotation must pass 50 before the interaction event fires.
        /// </summary>
        private const float ROTATION_THRESHOLD = 50f;

        public Action OnPuzzleInteractedEvent;
        public Action OnManualFlipped;
        public Action OnAutomaticFlipped;


        [SerializeField] private FlipPuzzleFlap _manualSide;
        [SerializeField] private Transform _automaticSide;

        private bool _hasInteracted;
        private bool _hasFlippedAutomaticSide;

        private Func<bool> _isCompleteValidation;

        public override bool IsSolved
        {
            // With no validation set, only the manual flap decides.
            get { return (this._isCompleteValidation == null || this._isCompleteValidation()) && this._manualSide.IsSolved; }
        }

        public Side FirstSide { get; private set; }

        protected override void Start()
        {
            // The flap stays locked until StartPuzzle's delayed callback enables it.
            this._manualSide.InputEnabled = false;
            this._manualSide.OnComplete += () =>
            {
                // Once the flap completes it is locked again, so it cannot be turned back.
                this._manualSide.InputEnabled = false;
                this.OnManualFlipped?.Invoke();
            };
        }

        protected override void Update()
        {
            base.Update();

            // The _hasInteracted latch makes this event fire at most once.
            if (!this._hasInteracted && Mathf.Abs(this._manualSide.Rotation) > ROTATION_THRESHOLD)
            {
                this._hasInteracted = true;

                this.OnPuzzleInteractedEvent?.Invoke();
            }
        }

        public void StartPuzzle(Side first)
        {
            if (first == Side.Automatic)
                StartCoroutine(coroutine_RotateSideAutomatically(this._automaticSide, 2f));

            this.FirstSide = first;

            TimeDelayedCallback(2f, delegate
            {
                this._manualSide.InputEnabled = true;
            });
        }

        protected override void OnPuzzleComplete()
        {
            base.OnPuzzleComplete();

            if (!this._hasFlippedAutomaticSide)
                StartCoroutine(coroutine_RotateSideAutomatically(this._automaticSide, 2f));
        }

        private IEnumerator coroutine_RotateSideAutomatically(Transform side, float delay)
        {
            // Set before the wait, so a completion during the delay does not start a second flip.
            this._hasFlippedAutomaticSide = true;

            yield return new WaitForSeconds(delay);

            // Always starts from identity and ends at -180 on Y over 2 seconds, whatever the
            // side's current rotation.
            yield return Easing.TweenLocalRotation(side, Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, -180, 0), 2, Easing.Type.QuadOut);

            this.OnAutomaticFlipped?.Invoke();
        }

        public void SetIsCompleteValidation (Func<bool> isComplete)
        {
            // Replaces any earlier check; passing null makes the manual flap alone decide.
            this._isCompleteValidation = isComplete;
        }
    }
}
