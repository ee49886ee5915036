/*
 * Plays a short in-between sequence. Start hides the next button, the math images and the mum
 * image. StartAnimation then slides the mum image in, crossfades the collage images out and the
 * math images in, and shows the next button. Pressing next raises OnCompleteEvent and hides the
 * button again. CameraRegion exposes the region of a CameraRegionComponent on the same object, or
 * null when there is none.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

namespace Levels.Memories
{
    public class MemoriesLevelMidtro : AbstractMonoBehaviour
    {
        public CameraRegion CameraRegion
        {
            get
            {
                if (_cameraRegion == null)
                {
                    return null;
                }
                
                return _cameraRegion.region;
            }
        }
        
        [SerializeField] private Image _collageForeground;
        [SerializeField] private Image _collageBackground;

        [SerializeField] private Image _mathForeground;
        [SerializeField] private Image _mathBackground;

        [SerializeField] private Image _mum;
        [SerializeField] private NavButton _nextButton;

        /// <summary>
        /// Fetched in Awake; the CameraRegion property guards against it being absent.
        /// </summary>
        private CameraRegionComponent _cameraRegion;

        public Action OnCompleteEvent;

        protected override void Awake()
        {
            base.Awake();

            _cameraRegion = GetComponent<CameraRegionComponent>();

            _nextButton.OnClickEvent += OnNextButtonPressed;
        }

        protected override void Start()
        {
            base.Start();

            _nextButton.SetStateImmediate(NavButtonState.Hidden);

            _mathBackground.enabled = false;
            _mathForeground.enabled = false;

            _mum.enabled = false;
        }

        [Button]
        public void StartAnimation()
        {
            StartCoroutine(coroutine_Animation());
        }

        private void OnNextButtonPressed()
        {
            OnCompleteEvent?.Invoke();
            _nextButton.SetState(NavButtonState.Hidden);
        }

        private void CrossfadeFrames(float t)
        {
            // Both alphas pass through SineOut with opposite inputs. At t = 0 the collage images
            // get the eased value of 1 and the math images the eased value of 0; at t = 1 it is
            // the reverse.
            float progressInverse = Easing.Ease(Easing.Type.SineOut, 0f, 1f, 1f - t);
            float progress = Easing.Ease(Easing.Type.SineOut, 0f, 1f, t);

            _collageBackground.color = _collageBackground.color.ToAlpha(progressInverse);
            _collageForeground.color = _collageForeground.color.ToAlpha(progressInverse);
            
            _mathForeground.color = _mathForeground.color.ToAlpha(progress);
            _mathBackground.color = _mathBackground.color.ToAlpha(progress);
        }

        private IEnumerator coroutine_Animation()
        {
            yield return new WaitForSeconds(1f);

            _mum.enabled = true;

            // Starts the mum image 3785 units left of its authored position and brings it back
            // there over two seconds.
            yield return Easing.TweenLocalPosition(
                _mum.transform,
                _mum.transform.localPosition + Vector3.left * 3785f,
                _mum.transform.localPosition,
                2f,
                Easing.Type.QuartInOut
            );

            yield return new WaitForSeconds(1f);
            
            // The math images are enabled just before the crossfade starts setting their alpha.
            _mathBackground.enabled = true;
            _mathForeground.enabled = true;

            yield return Easing.TweenValue(
                0f,
                1f,
                0.5f,
                Easing.Type.Linear,
                CrossfadeFrames
            );

            yield return new WaitForSeconds(0.5f);

            _nextButton.SetState(NavButtonState.Visible);
        }
    }
}
