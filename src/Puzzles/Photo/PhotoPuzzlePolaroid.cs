/*
 * Animates the photo puzzle's polaroid card: sliding in from below, following drags, jolting on
 * gyro shakes, moving between its shown and pinned poses, and flashing on completion. Each
 * movement tween is held in _animationCoroutine, and every movement method stops the previous
 * tween first, so only one tween moves the transform at a time. Moves between poses start from a
 * snapshot of the current pose, so an interrupted move continues from wherever the card is.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Puzzles.Photo
{
    public class PhotoPuzzlePolaroid : AbstractMonoBehaviour
    {
        #region Constants 

        /// <summary>
        /// Distance below the start position where the card waits while hidden; ShowFirst slides it
        /// in from there.
        /// </summary>
        private const float START_Y_OFFSET = 2048;

        #endregion 
        #region Inspector 

        [SerializeField]
        private Image _image;
        [SerializeField]
        private Image _border;
        [SerializeField]
        private Image _caption;
        [SerializeField]
        private Image _background;
        [SerializeField]
        private Image _lowRes;

        /// <summary>
        /// Shown pose and pinned pose; the card lerps position, rotation and scale between the
        /// snapshot and one of these.
        /// </summary>
        [SerializeField, HideInInspector]
        private RectTransform _startTransform;
        [SerializeField,HideInInspector]
        private RectTransform _endTransform;

        #endregion 
        #region Parameters 

        /// <summary>
        /// Hidden helper child that holds the snapshot pose used as the start of Dismiss and
        /// ShowAgain. HideAndDontSave keeps it out of the hierarchy and out of saved scenes.
        /// </summary>
        private RectTransform _lastTransform;

        private IEnumerator _animationCoroutine;

        #endregion 
        #region Getter / Setters 

        public Vector3 StartPosition => _startTransform.localPosition;
        #endregion
        #region Monobehaviour Callbacks 

        protected override void Awake()
        {
            base.Awake();

            _lastTransform = new GameObject("CURRENT POSITION", typeof(RectTransform)).GetComponent<RectTransform>();
            _lastTransform.SetParent(transform, false);
            _lastTransform.hideFlags = HideFlags.HideAndDontSave;
        }

        #endregion 
        #region Public Methods 

        public void Hide()
        {
            StopAnimation();

            SetPolaroidTransform(_startTransform);
            // Applies the shown pose first so rotation and scale match it, then drops the card
            // 2048 units; the snapshot taken afterwards records this hidden pose.
            transform.localPosition = StartPosition + Vector3.down * START_Y_OFFSET;

            GetLastTransform();
        }

        public void SetCaptionAlpha(float alpha)
        {
            _caption.color = new Color(_caption.color.r, _caption.color.g, _caption.color.b, alpha);
        }

        public void SetPolaroidAlpha(float alpha)
        {
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, alpha);
        }

        public void ShowFirst(Action onComplete = null)
        {
            StopAnimation();

            // Tweens from the hidden spot to the shown position over 1 s and sets the low-res copy
            // invisible, so only the full image shows.
            _animationCoroutine = Easing.tweenPosition_cr(transform, true, StartPosition + Vector3.down * START_Y_OFFSET, StartPosition, 1, Easing.Type.BackOut, null, onComplete);
            StartCoroutine(_animationCoroutine);

            SetLowResAlpha(0);
        }

        public void Dismiss(Action onComplete = null)
        {
            StopAnimation();

            GetLastTransform();
            // Lerps from the snapshot to the pinned pose over 0.5 s while fading the low-res copy
            // in. onComplete + HideHiRes combines the two delegates, so HideHiRes still runs as
            // the completion callback when onComplete is null.
            _animationCoroutine = Easing.tweenValue_cr(0, 1, 0.5f, Easing.Type.SineOut, LerpLastToEnd, onComplete + HideHiRes);
            StartCoroutine(_animationCoroutine);
        }

        public void ShowAgain()
        {
            StopAnimation();

            GetLastTransform();
            // The full-resolution parts are re-enabled before the tween, so they are visible while
            // the low-res copy fades out above them.
            ShowHiRes();
            _animationCoroutine = Easing.tweenValue_cr(0, 1, 0.5f, Easing.Type.SineOut, LerpLastToStart);
            StartCoroutine(_animationCoroutine);
        }

        public void SetDrag(Vector2 position)
        {
            StopAnimation();

            // Sets the drag position directly and cancels any running tween, so the card tracks
            // the input exactly.
            transform.localPosition = position;
        }

        public void ReturnToIdle()
        {
            StopAnimation();

            _animationCoroutine = Easing.tweenPosition_cr(transform, true, transform.localPosition, StartPosition, 0.5f, Easing.Type.SineOut);
            StartCoroutine(_animationCoroutine);
        }

        public void Flash()
        {
            StartCoroutine(Coroutine_Flash());
        }

        public void Shake()
        {
            // The offset is normalized and scaled to 128 units, so every gyro shake moves the card
            // the same distance regardless of its strength. ShakeReturn then brings the card back
            // over 0.3 s.
            Vector3 offset = Input.gyro.userAcceleration.Set(y: Input.gyro.userAcceleration.y + Input.gyro.userAcceleration.z, z: 0).normalized * 128;

            StopAnimation();
            _animationCoroutine = Easing.tweenPosition_cr(transform, true, transform.localPosition, StartPosition + offset, 0.2f, Easing.Type.SineOut, null, ShakeReturn);
            StartCoroutine(_animationCoroutine);
        }

        private void HideHiRes()
        {
            // These parts are only toggled when a low-res copy is assigned; without one, the full
            // image stays visible when pinned.
            if (_lowRes != null)
            {
                _background.enabled = false;
                _border.color = _border.color.ToTransparent();
                _image.enabled = false;
                _caption.enabled = false;
            }
        }

        private void ShowHiRes()
        {
            if (_lowRes != null)
            {
                _background.enabled = true;
                _border.color = _border.color.ToOpaque();
                _image.enabled = true;
                _caption.enabled = true;
            }
        }

        private void SetLowResAlpha(float alpha)
        {
            if (_lowRes != null)
            {
                _lowRes.color = _lowRes.color.ToAlpha(alpha);
            }
        }

        private void GetLastTransform()
        {
            _lastTransform.localPosition = transform.localPosition;
            _lastTransform.localRotation = transform.localRotation;
            _lastTransform.localScale = transform.localScale;
        }

        private void StopAnimation()
        {
            if (_animationCoroutine != null)
                StopCoroutine(_animationCoroutine);
        }

        private void SetPolaroidTransform(Transform target)
        {
            transform.localPosition = target.localPosition;
            transform.localRotation = target.localRotation;
            transform.localScale = target.localScale;
        }

        private void LerpPolaroidTransform(Transform start, Transform end, float t)
        {
            // The lerps are unclamped, so they follow whatever t the tween passes without limiting
            // it to the 0 to 1 range.
            transform.localPosition = Vector3.LerpUnclamped(start.localPosition, end.localPosition, t);
            transform.localRotation = Quaternion.LerpUnclamped(start.localRotation, end.localRotation, t);
            transform.localScale = Vector3.LerpUnclamped(start.localScale, end.localScale, t);
        }

        private void LerpLastToStart(float t)
        {
            LerpPolaroidTransform(_lastTransform, _startTransform, t);
            // Low-res alpha mirrors the progress of the move: 1 at the pinned pose and 0 back at
            // the shown pose. For example, t = 0.5 gives alpha 0.5 on both moves.
            SetLowResAlpha(1 - t);
        }

        private void LerpLastToEnd(float t)
        {
            LerpPolaroidTransform(_lastTransform, _endTransform, t);
            SetLowResAlpha(t);
        }

        public void ShakeReturn()
        {
            StopAnimation();

            _animationCoroutine = Easing.tweenPosition_cr(transform, true, transform.localPosition, StartPosition, 0.3f, Easing.Type.SineIn, null, null);
            StartCoroutine(_animationCoroutine);
        }

        private IEnumerator Coroutine_Flash()
        {
            // Brings the alpha up to 1 in 0.1 s, turns the background white, fades the image out
            // over 0.5 s and back in over 1.5 s, about 2.1 s in all. It is not held in
            // _animationCoroutine, so movement calls don't cancel it.
            yield return Easing.TweenValue(_image.color.a, 1, 0.1f, Easing.Type.SineOut, SetPolaroidAlpha);

            _background.color = Color.white;
            yield return Easing.TweenValue(1, 0, 0.5f, Easing.Type.SineOut, SetPolaroidAlpha);

            yield return Easing.TweenValue(0, 1, 1.5f, Easing.Type.SineOut, SetPolaroidAlpha);
        }

        #endregion 
    }
}
