/*
 * Shows one frame of Krish and one of Florence at a time by setting sprite alpha, either instantly
 * or with a half-second crossfade. Both characters always use the same frame index. The frame
 * currently shown for each character is tracked so that a crossfade knows which frame to fade out.
 */
using UnityEngine;

namespace Levels.Argument
{
    public class ArgumentLevelCharacterAnimator : AbstractMonoBehaviour
    {
        [Header("Animation frames")]
        [SerializeField] private SpriteRenderer[] _krishFrames = null;
        [SerializeField] private SpriteRenderer[] _florenceFrames = null;

        private SpriteRenderer _activeKrishFrame;
        private SpriteRenderer _activeFlorenceFrame;

        protected override void Start()
        {
            base.Start();

            // Shows frame 0 of both characters at once and makes every other frame transparent.
            SetFrames(0, false);
        }

        public void SetFrames(int index, bool crossfade = true)
        {
            SetFrame(_krishFrames, ref _activeKrishFrame, index, crossfade);
            SetFrame(_florenceFrames, ref _activeFlorenceFrame, index, crossfade);
        }

        public void HideAll(bool crossfade = true)
        {
            if(!crossfade)
            {
                for(int i=0; i<_krishFrames.Length; i++)
                {
                    SetAlpha(_krishFrames[i], 0f);
                }

                for(int i=0; i<_florenceFrames.Length; i++)
                {
                    SetAlpha(_florenceFrames[i], 0f);
                }
            }
            else
            {
                // Fades out the shown frames with nothing fading in.
                StartCoroutine(coroutine_Crossfade(_activeFlorenceFrame, null));
                StartCoroutine(coroutine_Crossfade(_activeKrishFrame, null));
            }

            // With no frame active, the next crossfaded SetFrames only fades the new frame in.
            _activeFlorenceFrame = null;
            _activeKrishFrame = null;
        }

        void SetFrame(SpriteRenderer[] frames, ref SpriteRenderer _activeFrame, int index, bool crossfade = true)
        {
            // Clamps the index into the array: with 5 frames, 7 becomes 4 and -2 becomes 0.
            int fixedIndex = Mathf.Max(Mathf.Min(index, frames.Length-1), 0);

            for(int i=0; i<frames.Length; i++)
            {
                SpriteRenderer frame = frames[i];

                if(!crossfade)
                {
                    SetAlpha(frame, i == fixedIndex ? 1 : 0);
                }
                else
                {
                    // A crossfade starts only when the chosen frame differs from the one shown.
                    // Other frames are left untouched and keep whatever alpha they had.
                    if(i == fixedIndex && _activeFrame != frame)
                    {
                         StartCoroutine(coroutine_Crossfade(_activeFrame, frame));
                    }
                }
            }

            _activeFrame = frames[fixedIndex];
        }

        void SetAlpha(SpriteRenderer sprite, float alpha)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        }

        System.Collections.IEnumerator coroutine_Crossfade(SpriteRenderer outFrame, SpriteRenderer inFrame)
        {
            // Runs for 0.5 seconds of Time.time and then sets the exact end alphas, because the
            // last loop step stops short of t = 1.
            float startTime = Time.time;

            while(Time.time < startTime + .5f)
            {
                float t = Mathf.InverseLerp(startTime, startTime + .5f, Time.time);

                if(outFrame != null)
                    SetAlpha(outFrame, 1f - t);

                if(inFrame != null)
                    SetAlpha(inFrame, t);
                
                yield return null;
            }

            if(outFrame != null)
                SetAlpha(outFrame, 0f);

            if(inFrame != null)
                SetAlpha(inFrame, 1f);
        }
    }
}
