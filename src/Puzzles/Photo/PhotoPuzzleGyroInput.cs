/*
 * Turns gyro user acceleration into discrete shake events. The first reading above the threshold
 * fires, and after that only readings pointing roughly opposite the last stroke fire, so a
 * back-and-forth motion gives one event per swing.
 */
using System;
using UnityEngine;

namespace Puzzles.Photo
{
    public class PhotoPuzzleGyroInput : AbstractMonoBehaviour
    {
        #region Constants 

        private const float TIMEOUT = 0.1f;
        private const float DELTA_THRESHOLD = 1;
        private const float DOT_PRODUCT_THRESHOLD = 0.5f;

        #endregion 
        #region Events 

        public Action OnShakeEvent;

        #endregion 
        #region Parameters 

        private Vector3 _shakeDirection;
        private float _shakeTime;

        private bool _hasShaken;
        #endregion 
        #region MonoBehaviour Callbacks 

        protected override void Start()
        {
            base.Start();

            if (SystemInfo.supportsGyroscope)
                Input.gyro.enabled = true;
        }

        protected override void Update()
        {
            base.Update();

            Vector3 delta = Input.gyro.userAcceleration;
            bool validDelta = delta.sqrMagnitude > DELTA_THRESHOLD;
            // A sqrMagnitude above 1 means a magnitude above 1, and the dot product uses only x
            // and y. Example: after a stroke of (1.2, 0, 0), a reading of (-1.1, 0, 0) gives
            // -1.32, which is below -0.5, so it fires.
            bool validDotProduct = Vector2.Dot(_shakeDirection, delta) < -DOT_PRODUCT_THRESHOLD;

            if (validDelta && (!_hasShaken || validDotProduct))
            {
                _shakeDirection = delta;
                _shakeTime = Time.time;
                _hasShaken = true;

                OnShakeEvent?.Invoke();
            }

            Debug.DrawLine(Vector3.zero, delta, validDotProduct ? Color.green : Color.red);
            Debug.DrawLine(Vector3.zero, _shakeDirection, Color.cyan);

            // A strong reading within 0.1 s of the last one refreshes the timer. A weak reading
            // inside that window clears the direction, so the next strong reading fires without
            // the reversal check.
            if (validDelta && Time.time < _shakeTime + TIMEOUT)
            {
                _shakeTime = Time.time;
            }
            else if (!validDelta && Time.time < _shakeTime + TIMEOUT)
            {
                _shakeDirection = Vector3.zero;
                _hasShaken = false;
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        #endregion 
    } 
}
