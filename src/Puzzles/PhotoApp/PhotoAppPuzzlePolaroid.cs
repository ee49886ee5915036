/*
 * Animates the photo app puzzle's polaroid card: following drags, easing back to its shown
 * position, moving between its shown and pinned poses, and flashing the image. It starts inactive
 * at its shown position with an invisible caption. Each movement tween is held in
 * _animationCoroutine and stopped before the next one starts, and moves between poses start from a
 * snapshot of the current pose.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Puzzles.PhotoApp
{
    public class PhotoAppPuzzlePolaroid : AbstractMonoBehaviour
    {
        #region Inspector 

        [SerializeField]
        private Image _image;
        [SerializeField]
        private Text _caption;
        [SerializeField]
        private Image _background;

        /// <summary>
        /// Shown pose and pinned pose; Dismiss and ShowAgain lerp position, rotation and scale from
        /// the snapshot to one of these.
        /// </summary>
        [SerializeField, HideInInspector]
        private RectTransform _startTransform;
        [SerializeField, HideInInspector]
        private RectTransform _endTransform;

        #endregion 
        #region Parameters 

        /// <summary>
        /// Hidden helper child that holds the snapshot pose; HideAndDontSave keeps it out of the
        /// hierarchy and out of saved scenes.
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

            // The object deactivates itself here, so a caller has to activate it before Dismiss,
            // ShowAgain, ReturnToIdle, ShakeReturn or Flash, because Unity can't start coroutines
            // on an inactive object.
            gameObject.SetActive(false);
            SetCaptionAlpha(0);
            transform.localPosition = _startTransform.localPosition;
        }

        #endregion 
        #region Public Methods 

        public void SetCaptionAlpha(float alpha)
        {
            _caption.color = new Color(_caption.color.r, _caption.color.g, _caption.color.b, alpha);
        }

        public void SetPolaroidAlpha(float alpha)
        {
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, alpha);
        }

        public void Dismiss(Action onComplete = null)
        {
            StopAnimation();

            GetLastTransform();
            // Lerps from the snapshot to the pinned pose over 0.5 s, then runs onComplete if one
            // was given.
            _animationCoroutine = Easing.tweenValue_cr(0, 1, 0.5f, Easing.Type.SineOut, LerpLastToEnd, onComplete);
            StartCoroutine(_animationCoroutine);
        }

        public void ShowAgain()
        {
            StopAnimation();

            GetLastTransform();
            _animationCoroutine = Easing.tweenValue_cr(0, 1, 0.5f, Easing.Type.SineOut, LerpLastToStart);
            StartCoroutine(_animationCoroutine);
        }

        public void SetDrag(Vector2 position)
        {
            StopAnimation();

            transform.localPosition = position;
        }

        public void ReturnToIdle()
        {
            StopAnimation();

            // Eases from wherever a drag left the card back to the shown position over 0.5 s.
            _animationCoroutine = Easing.tweenPosition_cr(transform, true, transform.localPosition, StartPosition, 0.5f, Easing.Type.SineOut);
            StartCoroutine(_animationCoroutine);
        }

        public void Flash()
        {
            StartCoroutine(Coroutine_Flash());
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
            // The lerps are unclamped, so they pass through any t the tween supplies.
            transform.localPosition = Vector3.LerpUnclamped(start.localPosition, end.localPosition, t);
            transform.localRotation = Quaternion.LerpUnclamped(start.localRotation, end.localRotation, t);
            transform.localScale = Vector3.LerpUnclamped(start.localScale, end.localScale, t);
        }

        private void LerpLastToStart(float t)
        {
            LerpPolaroidTransform(_lastTransform, _startTransform, t);
        }

        private void LerpLastToEnd(float t)
        {
            LerpPolaroidTransform(_lastTransform, _endTransform, t);
        }

        public void ShakeReturn()
        {
            StopAnimation();

            // Same as ReturnToIdle except for a shorter 0.3 s SineIn return.
            _animationCoroutine = Easing.tweenPosition_cr(transform, true, transform.localPosition, StartPosition, 0.3f, Easing.Type.SineIn, null, null);
            StartCoroutine(_animationCoroutine);
        }

        private IEnumerator Coroutine_Flash()
        {
            // Brings the alpha to 1 in 0.1 s, sets the background white, fades the image out over
            // 0.5 s and back in over 1.5 s. It is not held in _animationCoroutine, so movement
            // calls don't stop it.
            yield return Easing.TweenValue(_image.color.a, 1, 0.1f, Easing.Type.QuadOut, SetPolaroidAlpha);

            _background.color = Color.white;
            yield return Easing.TweenValue(1, 0, 0.5f, Easing.Type.QuadOut, SetPolaroidAlpha);

            yield return Easing.TweenValue(0, 1, 1.5f, Easing.Type.QuadOut, SetPolaroidAlpha);
        }
        #endregion 
    }
}
