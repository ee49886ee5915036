/*
 * Shows one animation frame at a time for each of two characters by setting sprite alpha, either
 * instantly or with a 0.5 s crossfade. SetFrames applies the same index to both frame arrays
 * through SetFrame, which clamps the index per array and remembers the visible frame in
 * _activeKrishFrame or _activeFlorenceFrame. HideAll fades or clears every frame and resets both
 * active frames to null, so the next crossfaded SetFrames fades in from nothing.
 */
using UnityEngine;

namespace Levels.Fight
{
    public class FightLevelCharacterAnimator : AbstractMonoBehaviour
    {
        [Header("Animation frames")]
        [SerializeField] private SpriteRenderer[] _krishFrames;
        [SerializeField] private SpriteRenderer[] _florenceFrames;

        private SpriteRenderer _activeKrishFrame;
        private SpriteRenderer _activeFlorenceFrame;

        /// <summary>
        /// Alpha a frame reaches when it fades in; both stay at 1.
        /// </summary>
        private float _florenceTargetAlpha = 1f;
        private float _krishTargetAlpha = 1f;

        /// <summary>
        /// Holds the crossfade started last and is cleared when any crossfade finishes.
        /// </summary>
        private Coroutine _crossFadeCoroutine;

        protected override void Start()
        {
            base.Start();
            // Shows frame 0 at once and sets alpha 0 on all the other frames.
            SetFrames(0, false);
        }

        public void SetFrames(int index, bool crossfade = true)
        {
            SetFrame(_krishFrames, ref _activeKrishFrame, index, _krishTargetAlpha, crossfade);
            SetFrame(_florenceFrames, ref _activeFlorenceFrame, index, _florenceTargetAlpha, crossfade);
        }

        public void HideAll(bool crossfade = true)
        {
            if (!crossfade)
            {
                foreach (var frame in _krishFrames)
                {
                    SetAlpha(frame, 0f);
                }

                foreach (var frame in _florenceFrames)
                {
                    SetAlpha(frame, 0f);
                }
            }
            else
            {
                _crossFadeCoroutine = StartCoroutine(coroutine_Crossfade(_activeFlorenceFrame, null, _florenceTargetAlpha));
                _crossFadeCoroutine = StartCoroutine(coroutine_Crossfade(_activeKrishFrame, null, _krishTargetAlpha));
            }

            _activeFlorenceFrame = null;
            _activeKrishFrame = null;
        }

        /// <summary>
        /// Clamps the index into the array, so with 3 frames an index of 5 gives 2 and -1 gives 0;
        /// each array needs at least one frame, since an empty one still yields 0. Without
        /// crossfade every frame gets alpha 1 or 0; with crossfade a fade starts only when the
        /// chosen frame differs from the active one.
        /// </summary>
        private void SetFrame(SpriteRenderer[] frames, ref SpriteRenderer _activeFrame, int index, float targetAlpha, bool crossfade = true)
        {
            var idx = Mathf.Max(Mathf.Min(index, frames.Length - 1), 0);
            for (int i = 0; i < frames.Length; i++)
            {
                var frame = frames[i];
                if (!crossfade)
                {
                    SetAlpha(frame, i == idx ? 1 : 0);
                }
                else
                {
                    if (i == idx)
                    {
                        if (_activeFrame != frame)
                        {
                            _crossFadeCoroutine = StartCoroutine(coroutine_Crossfade(_activeFrame, frame, targetAlpha));
                        }
                    }
                }
            }

            _activeFrame = frames[idx];
        }

        private void SetAlpha(SpriteRenderer sprite, float alpha)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        }

        /// <summary>
        /// Fades outFrame from its current alpha to 0 and inFrame from 0 to targetAlpha, both
        /// driven by Time.time; either frame may be null. The loop stops before delta reaches 1, so
        /// the final assignments set the exact end values.
        /// </summary>
        private System.Collections.IEnumerator coroutine_Crossfade(SpriteRenderer outFrame, SpriteRenderer inFrame, float targetAlpha)
        {
            const float DURATION = 0.5f;
            float startTime = Time.time;
            float startAlpha = 0f;

            if (outFrame != null)
            {
                startAlpha = outFrame.color.a;
            }

            while (Time.time < startTime + DURATION)
            {
                var delta = Mathf.InverseLerp(startTime, startTime + DURATION, Time.time);

                if (outFrame != null)
                    SetAlpha(outFrame, Mathf.Lerp(startAlpha, 0f, delta));

                if (inFrame != null)
                    SetAlpha(inFrame, Mathf.Lerp(0f, targetAlpha, delta));

                yield return null;
            }

            if (outFrame != null)
                SetAlpha(outFrame, 0f);

            if (inFrame != null)
                SetAlpha(inFrame, targetAlpha);

            _crossFadeCoroutine = null;
        }
    }
}
