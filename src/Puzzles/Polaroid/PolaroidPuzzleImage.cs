/*
 * Drives the polaroid picture's visuals. It passes the development value to the material's
 * _FadeValue, sets the caption's alpha, animates the picture from its start pose to its rest pose
 * when shown, and shrinks it to the local origin when solved. Poses, times and easing come from
 * the linked expanded-dimensions object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Puzzles.Polaroid
{
    public class PolaroidPuzzleImage : AbstractMonoBehaviour
    {
        private const string FADE_PROPERTY_NAME = "_FadeValue";
        
        [Header("Component references")]
        [SerializeField]
        private Renderer _renderer;
        [SerializeField]
        private Text _text;
        [SerializeField]
        [HideInInspector]
        private PolaroidPuzzleImageExpandedDimensions _dimensions;
        [SerializeField]
        [HideInInspector]
        private float _solvedScale = 0.2f;
        [SerializeField]
        [HideInInspector]
        private float _solvedAnimationTime = 2f;
        [SerializeField]
        [HideInInspector]
        private Easing.Type _solvedAnimationEase = Easing.Type.QuadOut;

        private Touchable _touchable;
        
        public Renderer Renderer => _renderer;

        public void SetFade(float value)
        {
            // Renderer.material gives this renderer its own material instance, so the fade does
            // not touch other objects sharing the material.
            _renderer.material.SetFloat(FADE_PROPERTY_NAME, value);
        }

        public void SetTextFade(float value)
        {
            // Only alpha changes, and the text keeps its color.
            _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, value);
        }
        
        public void Show()
        {
            gameObject.SetActive(true);
            // The caption starts invisible so the puzzle can fade it in on completion.
            SetTextFade(0f);
            
            StartCoroutine(Coroutine_Show());
        }

        public void AnimateSolved()
        {
            Debug.Log("Animating solved!");
            // Position and scale use the solved time and ease, but rotation reuses the show
            // animation's time and ease. Scale always starts from EndScale, not from the current
            // scale.
            transform.TweenLocalPosition(transform.localPosition, Vector3.zero, _solvedAnimationTime, _solvedAnimationEase);
            transform.TweenScale(Vector3.one * _dimensions.EndScale, Vector3.one * _solvedScale, _solvedAnimationTime, _solvedAnimationEase);
            transform.TweenLocalRotation(_dimensions.EndRotation, Quaternion.identity, _dimensions.ShowAnimationTime, _dimensions.ShowAnimationEase);
        }

        private IEnumerator Coroutine_Show()
        {
            // The picture snaps to the start pose before the delay, so it waits there. The three
            // tweens then run in parallel and are not awaited.
            transform.position = _dimensions.StartPosition;
            yield return new WaitForSeconds(_dimensions.ShowAnimationDelay);
            transform.TweenPosition(_dimensions.StartPosition, _dimensions.EndPosition, _dimensions.ShowAnimationTime,
                _dimensions.ShowAnimationEase);
            transform.TweenScale(Vector3.one * _dimensions.StartScale, Vector3.one * _dimensions.EndScale,
                _dimensions.ShowAnimationTime, _dimensions.ShowAnimationEase);
            transform.TweenLocalRotation(_dimensions.StartRotation, _dimensions.EndRotation,
                _dimensions.ShowAnimationTime, _dimensions.ShowAnimationEase);
        }
    }
}
