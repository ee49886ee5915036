/*
 * Plays a staged pop: the circle grows from zero, then the mask follows after a delay, then
 * particles play and an optional callback runs once the particle start lifetime has passed. Awake
 * zeroes both scales so each tween starts from nothing.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Levels.Shared.Discovery
{
    public class MusicNotePop : AbstractMonoBehaviour
    {
        // Refs
        [SerializeField] private SpriteRenderer _circle;
        [SerializeField] private SpriteMask _mask;
        [SerializeField] private ParticleSystem _particle;
        
        // Properties
        [Header("Properties")]
        [SerializeField] private float _circleTime = 0.5f;
        [SerializeField] private float _maskTime = 0.5f;
        [SerializeField] private float _maskDelay = 0.1f;
        [SerializeField] private float _particleDelay = 0.2f;
        [SerializeField] private Vector3 _size = Vector3.one;
        
        protected override void Awake()
        {
            base.Awake();

            _circle.transform.localScale = Vector3.zero;
            _mask.transform.localScale = Vector3.zero;
        }

        [Button]
        public void Pop()
        {
            Pop(null);
        }
        
        public void Pop(Action callback = null)
        {
            // Coroutines can't start on an inactive object, so when inactive nothing happens and
            // the callback never runs.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(coroutine_Pop(callback));
            }
        }
        public IEnumerator coroutine_Pop(Action callback = null)
        {
            // With the defaults the circle starts at 0 s, the mask at 0.1 s and the particles at
            // 0.3 s, because each wait follows the one before it.
            Easing.TweenScale(_circle.transform, Vector3.zero, _size, _circleTime, Easing.Type.ExpoOut);

            yield return new WaitForSeconds(_maskDelay);
            Easing.TweenScale(_mask.transform, Vector3.zero, _size, _maskTime, Easing.Type.ExpoOut);

            yield return new WaitForSeconds(_particleDelay);
            _particle.Play();

            yield return new WaitForSeconds(_particle.main.startLifetime.constant);
            callback?.Invoke();
        }
    }
}
