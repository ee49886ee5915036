/*
 * A flap turned about Y from closed at 0 to flipped over at -180, by horizontal drag or the left
 * stick. When let go it settles to whichever end lies on its side of the 90-degree mark, and
 * reaching -180 marks it solved and raises OnComplete.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Puzzles.Flip
{
    public class FlipPuzzleFlap : ControllerInputMonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        private const float MAX_ROTATION = 180f;
        private const float FLIP_THRESHOLD = 90f;
        /// <summary>
        /// A drag across the full screen width turns 200 degrees; half the width turns 100.
        /// </summary>
        private const float ROTATION_STRENGTH = 200f;
        /// <summary>
        /// Degrees per second at full stick.
        /// </summary>
        private const float CONTROLLER_SPEED = 180f;
        private const float SETTLE_SPEED = 360f;

        private bool _inputEnabled;
        private bool _interacting;

        public event Action OnComplete;

        public bool IsSolved { get; private set; }

        // Turn about Y, from 0 (closed) to -180 (flipped over)
        public float Rotation { get; private set; }

        public bool InputEnabled
        {
            get { return _inputEnabled; }
            set
            {
                _inputEnabled = ControllerInputEnabled = value;
                // Turning input off also ends a turn in progress.
                _interacting &= value;
            }
        }

        protected override void Update()
        {
            base.Update();

            if (ControllerInputEnabled)
            {
                float x = ControllerUtils.LeftAxis.x;
                // Stick values of 0.1 or less count as let go.
                _interacting = Mathf.Abs(x) > 0.1f;
                if (_interacting) Turn(x * CONTROLLER_SPEED * LocalDeltaTime);
            }

            // Let go, the flap falls back closed or over, whichever side of upright it is on
            if (!_interacting && !IsSolved)
            {
                // Released at -100, past 90, it runs to -180 at 360 degrees per second, about 0.22
                // s; released at -60 it returns to 0.
                Rotation = Mathf.MoveTowards(Rotation, Mathf.Abs(Rotation) > FLIP_THRESHOLD ? -MAX_ROTATION : 0f, SETTLE_SPEED * LocalDeltaTime);
            }

            transform.localEulerAngles = new Vector3(0f, Rotation, 0f);

            // Clamp and MoveTowards both land exactly on -180, so this test is met; setting
            // IsSolved makes OnComplete fire once.
            if (!IsSolved && Rotation <= -MAX_ROTATION)
            {
                IsSolved = true;
                _interacting = false;
                OnComplete?.Invoke();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A solved flap or one with input off does not start a turn.
            _interacting = _inputEnabled && !IsSolved;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_interacting) Turn(eventData.delta.x / Screen.width * ROTATION_STRENGTH);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _interacting = false;
        }

        private void Turn(float delta)
        {
            // Subtracting makes a rightward drag or stick push, positive x, turn toward -180; the
            // clamp keeps Rotation between -180 and 0.
            Rotation = Mathf.Clamp(Rotation - delta, -MAX_ROTATION, 0f);
        }
    }
}
