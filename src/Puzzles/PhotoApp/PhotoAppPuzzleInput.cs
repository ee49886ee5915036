/*
 * Turns the first two concurrent drags into camera gestures. With one finger down, each drag delta
 * is raised as a pan. With two fingers down, each finger's movement is projected onto the line
 * between the fingers and raised as a zoom delta, which is positive when the fingers spread apart.
 * Lifting the first finger ends the whole gesture.
 */
using System;
using UnityEngine;

namespace Puzzles.PhotoApp
{
    public class PhotoAppPuzzleInput : AbstractMonoBehaviour
    {
        public Action<Vector2> OnPanEvent;
        public Action<float> OnZoomEvent;

        private TouchInfo _firstTouch;
        private TouchInfo _secondTouch;

        protected override void Start()
        {
            base.Start();
        
            TouchInputManager.Instance.OnDragBeginEvent += OnDragBegin;
            TouchInputManager.Instance.OnDragEvent += OnDrag;
            TouchInputManager.Instance.OnDragEndEvent += OnDragEnd;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (TouchInputManager.Instance != null)
            {
                TouchInputManager.Instance.OnDragBeginEvent -= OnDragBegin;
                TouchInputManager.Instance.OnDragEvent -= OnDrag;
                TouchInputManager.Instance.OnDragEndEvent -= OnDragEnd;
            }
        }
	
        private void OnDragBegin(TouchInfo touch)
        {
            // A third or later finger is ignored while two are tracked.
            if (_firstTouch != null)
            {
                if (_secondTouch != null)
                {
                    return;
                }

                _secondTouch = touch;
                return;
            }

            _firstTouch = touch;
            
        }

        private void OnDrag(TouchInfo touch)
        {
            if (_firstTouch != null && _firstTouch.fingerId == touch.fingerId)
            {
                if (_secondTouch == null)
                {
                    if (OnPanEvent != null)
                    {
                        OnPanEvent(touch.deltaPosition);
                    }
                }
                else
                {
                    if (OnZoomEvent != null)
                    {
                        // The delta is projected onto the unit vector from the second finger to
                        // the first. For example, with the first finger at (100,0) and the second
                        // at (0,0), moving the first by (10,0) gives +10, which means spreading.
                        float dir = Vector2.Dot(touch.deltaPosition, (_firstTouch.position - _secondTouch.position).normalized);
                        OnZoomEvent(dir);
                    }
                }

                // The stored touch is replaced so the next projection uses this finger's latest
                // position.
                _firstTouch = touch;
                return;
            }

            if (_secondTouch != null && _secondTouch.fingerId == touch.fingerId)
            {
                if (OnZoomEvent != null)
                {
                    float dir = Vector2.Dot(touch.deltaPosition, (_secondTouch.position - _firstTouch.position).normalized);
                    OnZoomEvent(dir);
                }

                _secondTouch = touch;
            }
        }
	
        private void OnDragEnd(TouchInfo touch)
        {
            // Lifting the first finger also forgets the second. That finger's later drags then
            // match neither slot, and the next drag begin becomes the new first touch.
            if (_firstTouch != null && _firstTouch.fingerId == touch.fingerId)
            {
                _firstTouch = null;
                _secondTouch = null;
            }

            // Lifting only the second finger returns the first to panning.
            if (_secondTouch != null && _secondTouch.fingerId == touch.fingerId)
            {
                _secondTouch = null;
            }
        }
    }
}
