/*
 * Fades a sprite between invisible and fully opaque. Start sets the initial alpha from
 * _startVisible, and Show and Hide each begin a one-second fade from the sprite's current alpha.
 */
using UnityEngine;
using System.Collections;

namespace Levels.Map2
{
    public class Map2LevelShakeHint : AbstractMonoBehaviour
    {
        [SerializeField] private SpriteRenderer _sprite;
        [SerializeField] private bool _startVisible;

        private IEnumerator _coroutine;

        protected override void Start()
        {
            base.Start();

            if (_startVisible)
            {
                SetAlpha(1f);
            }
            else
            {
                SetAlpha(0f);
            }
        }

        #region Show/Fade

        public void Show()
        {
            StartCoroutine(coroutine_FadeToAlpha(1f));
        }

        public void Hide()
        {
            StartCoroutine(coroutine_FadeToAlpha(0f));
        }

        /// <summary>
        /// Hides the inherited StartCoroutine within this class, so each new fade first stops the
        /// previous one and Show and Hide never fight over the alpha.
        /// </summary>
        private void StartCoroutine(IEnumerator coroutine)
        {
            if (_coroutine != null) base.StopCoroutine(_coroutine);
            _coroutine = coroutine;
            base.StartCoroutine(_coroutine);
        }
        #endregion

        private void SetAlpha(float alpha)
        {
            _sprite.color = _sprite.color.ToAlpha(alpha);
        }

        #region coroutines
        private IEnumerator coroutine_FadeToAlpha(float alpha)
        {
            float startTime = Time.time;
            float endTime = startTime + 1f;
            float startAlpha = _sprite.color.a;
            float endAlpha = alpha;

            // Progress is the elapsed share of the second. For example, a Hide started at alpha
            // 0.6 reaches 0.3 after half a second.
            while (Time.time < endTime)
            {
                float progress = Mathf.InverseLerp(startTime, endTime, Time.time);
                SetAlpha(Mathf.Lerp(startAlpha, endAlpha, progress));
                yield return null;
            }

            // The loop exits before progress reaches exactly 1, so the target alpha is set once
            // more here.
            SetAlpha(endAlpha);
        }
        #endregion
    }
}
