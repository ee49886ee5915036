/*
 * Gives a touchable object a press animation: touching shrinks it to 70% of its scale in 0.05 s,
 * and releasing springs it back with an elastic ease over one second. Each touch event stops the
 * running animation before starting its own, so the two never run together.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// Manages the animation of the Play button in the Discovery 2 level.
/// </summary>
namespace Levels.Discovery2
{
    [RequireComponent(typeof(Touchable))]
    public class Discovery2LevelPlayButton : AbstractMonoBehaviour
    {
        private const float PRESSED_SCALE = 0.7f;
        
        private Vector3 _startScale;
        private Touchable _touchable;
        
        protected override void Awake()
        {
            base.Awake();
            // Kept as the fixed reference for both animations, so repeated presses never compound
            // the scaling.
            _startScale = transform.localScale;
            
            _touchable = GetComponent<Touchable>();
            _touchable.OnTouchBeginEvent += OnPointerDown;
            _touchable.OnTouchEndEvent += OnPointerUp;
        }
        
        public void OnPointerDown(TouchInfo touch)
        {
            StopAllCoroutines();
            StartCoroutine(coroutine_Down());
        }
        
        public void OnPointerUp(TouchInfo touch)
        {
            StopAllCoroutines();
            StartCoroutine(coroutine_Up());
        }
        
        private IEnumerator coroutine_Down()
        {
            float t = 0f;
            Vector3 start = _startScale;
            Vector3 end = _startScale * PRESSED_SCALE;
            
            while (t < 0.05f)
            {
                float a = t / 0.05f;
                transform.localScale = Easing.Vector3Ease(Easing.Type.SineOut, start, end, a);
                t += LocalDeltaTime;
                yield return null;
            }
            
            transform.localScale = end;
        }
        
        private IEnumerator coroutine_Up()
        {
            float t = 0f;
            // Starts from the fully pressed scale rather than the current one, even if the press
            // animation was cut short.
            Vector3 start = _startScale * PRESSED_SCALE;
            Vector3 end = _startScale;
            
            while (t < 1f)
            {
                float a = t / 1f;
                transform.localScale = Easing.Vector3Ease(Easing.Type.ElasticOut, start, end, a);
                t += LocalDeltaTime;
                yield return null;
            }
            
            // The last eased frame uses a value below 1, so the rest scale is set exactly here.
            transform.localScale = end;
        }
    }
}
