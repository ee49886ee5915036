/*
 * Spawns floating bubble sprites from two hidden templates and fades them out once they drift far
 * enough, while also scaling two small indicator bubbles toward shown or hidden size.
 * SpawnHisBubble and SpawnHerBubble schedule delayed Generate calls; each call clones a template
 * through Bubble.Spawn, adds the clone to _bubbles, scales it in and pushes every listed bubble's
 * target distance outward. Update then advances all listed bubbles each frame, and removes and
 * fades those past _bubbleDespawnBounds. Start must run before any spawn, because it creates the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Fight
{
    public class FightLevelBubblePool : AbstractMonoBehaviour
    {
        /// <summary>
        /// Chooses how the per-side offset counter changes after each generated bubble: Alternate
        /// flips its sign, Drift increments it.
        /// </summary>
        private enum OffsetBehaviour
        {
            Drift,
            Alternate
        }
        
        [Header("Template references")]
        [SerializeField] private Transform _hisBubbleTemplate;
        [SerializeField] private Transform _herBubbleTemplate;
        
        [Header("Small bubble references")]
        [SerializeField] private Transform _herSmallBubble;
        [SerializeField] private Transform _hisSmallBubble;

        [SerializeField] private OffsetBehaviour _offsetBehaviour;
        
        [Header("Horizontal drift between bubbles")]
        [SerializeField] private float _driftOffset = 0.03f;
        [SerializeField] private float _driftMax = 1.5f;

        [Header("Cleanup properties")]
        [Tooltip("The local y-position at which the bubble is destroyed")]
        [SerializeField] private float _bubbleDespawnBounds = 0.3f;

        private float _hisSmallBubbleSize;
        private float _herSmallBubbleSize;

        private int _hisOffset = 1;
        private int _herOffset = 1;
        private float _hisBubbleStartPosition = 1f;
        private float _herBubbleStartPosition = 1f;

        private const float MOVE_DISTANCE = 0.01f;
        private const float BUBBLE_SIZE_SMOOTHING = 7f;

        private List<Bubble> _bubbles;
        public System.Action OnHisBubbleShow;

        /// <summary>
        /// One spawned bubble: a cloned transform that moves along a fixed direction, scaled by a
        /// growing target distance.
        /// </summary>
        [System.Serializable]
        private class Bubble
        {
            private const float SMOOTHING = 5f;

            public Transform transform;
            public SpriteRenderer spriteRenderer;
            public float targetPosition;
            public Vector3 direction;

            /// <summary>
            /// Lerps toward direction * targetPosition at a rate of deltaTime * 5, then grows the
            /// target by 0.01 per second, so an untouched bubble needs 30 s to pass a 0.3 despawn
            /// bound.
            /// </summary>
            public void UpdatePosition()
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, direction * targetPosition, Time.deltaTime * SMOOTHING);
                targetPosition += Time.deltaTime * MOVE_DISTANCE;
            }
            
            /// <summary>
            /// Clones the template under the template's own parent so the clone shares its local
            /// space and starts at its local position, then activates the clone, because Start
            /// deactivates the templates.
            /// </summary>
            public static Bubble Spawn(Transform template, float position, Vector3 direction)
            {
                var bubble = new Bubble()
                {
                    transform = Instantiate(template, template.parent)
                };

                bubble.transform.name = "[BUBBLE]";
                bubble.direction = direction;
                bubble.targetPosition = position;
                bubble.spriteRenderer = bubble.transform.GetComponentInChildren<SpriteRenderer>();
                bubble.transform.gameObject.SetActive(true);
                
                return bubble;
            }

            /// <summary>
            /// Tweens alpha from 1 to 0 over one second, whatever the current alpha is, then
            /// destroys the GameObject; callers remove the bubble from the list first, so Update no
            /// longer moves it.
            /// </summary>
            public void FadeOut()
            {
                Easing.TweenValue(1f, 0f, 1f, Easing.Type.Linear, SetAlpha, Destroy);
            }

            private void SetAlpha(float alpha)
            {
                spriteRenderer.color = spriteRenderer.color.ToAlpha(alpha);
            }

            private void Destroy()
            {
                UnityEngine.Object.Destroy(transform.gameObject);
            }
        }

        protected override void Start()
        {
            base.Start();

            // Templates stay hidden and only serve as sources for clones.
            _hisBubbleTemplate.gameObject.SetActive(false);
            _herBubbleTemplate.gameObject.SetActive(false);

            _bubbles = new List<Bubble>();

            _herBubbleStartPosition = _herBubbleTemplate.transform.localPosition.y;
            _hisBubbleStartPosition = _hisBubbleTemplate.transform.localPosition.y;

        }

        protected override void Update()
        {
            base.Update();
            
            // Iterates backwards so RemoveAt does not shift the entries still to be visited.
            for (int i = _bubbles.Count - 1; i >= 0; i--)
            {
                var bubble = _bubbles[i];
                bubble.UpdatePosition();
                if (bubble.targetPosition > _bubbleDespawnBounds)
                {
                    bubble.FadeOut();
                    _bubbles.RemoveAt(i);
                }
            }
            
            // Small bubbles ease toward a scale of 0 or 1 set by the Show and Hide methods, at a
            // rate of deltaTime * 7.
            _herSmallBubble.localScale = Vector3.Lerp(_herSmallBubble.localScale, Vector3.one * _herSmallBubbleSize, Time.deltaTime * BUBBLE_SIZE_SMOOTHING);
            _hisSmallBubble.localScale = Vector3.Lerp(_hisSmallBubble.localScale, Vector3.one * _hisSmallBubbleSize, Time.deltaTime * BUBBLE_SIZE_SMOOTHING);
        }

        /// <summary>
        /// Fades each bubble from its current alpha over the given time but leaves it in the list,
        /// so it keeps moving and still reaches FadeOut at the despawn bound.
        /// </summary>
        public void FadeOutAllBubbles(float time)
        {
            foreach (var b in _bubbles)
            {
                StartCoroutine(coroutine_FadeBubble(b.spriteRenderer, time));
            }
        }
        
        public void ShowHisSmallBubble()
        {
            _hisSmallBubbleSize = 1f;
        }
        
        public void ShowHerSmallBubble()
        {
            _herSmallBubbleSize = 1f;
        }
        
        public void HideHerSmallBubble()
        {
            _herSmallBubbleSize = 0f;
        }
        public void HideHisSmallBubble()
        {
            _hisSmallBubbleSize = 0f;
        }

        /// <summary>
        /// Hides his small bubble, then schedules emitCount bubbles 0.1 s apart after an initial
        /// 0.2 s delay; for emitCount 3 they appear at 0.2, 0.3 and 0.4 s. A count of zero or less
        /// spawns nothing but still hides the small bubble.
        /// </summary>
        [Button]
        public void SpawnHisBubble(int emitCount)
        {
            _hisSmallBubbleSize = 0f;
            for (int i = 0; i < emitCount; i++)
            {
                TimeDelayedCallback(0.2f + i * 0.1f, GenerateHisBubble);
            }
        }

        /// <summary>
        /// Same schedule as SpawnHisBubble, using her template and her small bubble.
        /// </summary>
        [Button]
        public void SpawnHerBubble(int emitCount)
        {
            _herSmallBubbleSize = 0f;
            for (int i = 0; i < emitCount; i++)
            {
                TimeDelayedCallback(0.2f + i * 0.1f, GenerateHerBubble);
            }
        }
        
        private void GenerateHerBubble()
        {
            // A random unit vector in the XY plane plus a small forward z part between 0.01 and
            // 0.02, so distance along it also moves the bubble slightly in depth.
            var direction = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) * Vector3.up + (Vector3.forward * Random.Range(MOVE_DISTANCE, 0.02f));
            var newBubble = Bubble.Spawn(_herBubbleTemplate, 0f, direction);
            _bubbles.Add(newBubble);

            StartCoroutine(coroutine_ShowBubble(newBubble.transform, 1f, Easing.Type.ExpoOut));
            // Runs after the Add, so the new bubble also gets this push, and every older bubble
            // moves one step further out per spawn.
            MoveBubblesUp(MOVE_DISTANCE);

            if (_offsetBehaviour == OffsetBehaviour.Alternate)
            {
                _herOffset *= -1;
            }
            else if (_offsetBehaviour == OffsetBehaviour.Drift)
            {
                _herOffset++;
            }
        }

        private void GenerateHisBubble()
        {
            // Same construction as GenerateHerBubble, using his template and his offset counter.
            var direction = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) * Vector3.up + (Vector3.forward * Random.Range(MOVE_DISTANCE, 0.02f));
            var newBubble = Bubble.Spawn(_hisBubbleTemplate, 0f, direction);
            _bubbles.Add(newBubble);

            StartCoroutine(coroutine_ShowBubble(newBubble.transform, 1f, Easing.Type.ExpoOut));
            MoveBubblesUp(MOVE_DISTANCE);
            
            if (_offsetBehaviour == OffsetBehaviour.Alternate)
            {
                _hisOffset *= -1;
            }
            else if (_offsetBehaviour == OffsetBehaviour.Drift)
            {
                _hisOffset++;
            }
        }

        /// <summary>
        /// Shifts only the targets; each bubble eases toward its new target in its next
        /// UpdatePosition calls.
        /// </summary>
        private void MoveBubblesUp(float distance)
        {
            foreach (var bubble in _bubbles)
            {
                bubble.targetPosition += distance;
            }
        }

        /// <summary>
        /// Keeps the RGB channels and replaces only alpha.
        /// </summary>
        private void SetAlpha(SpriteRenderer sprite, float alpha)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        }

        private System.Collections.IEnumerator coroutine_FadeBubble(SpriteRenderer sprite, float time)
        {
            var alpha = sprite.color.a;
            yield return Easing.TweenValue(alpha, 0f, time, Easing.Type.Linear, t => SetAlpha(sprite, t));
        }
        
        private System.Collections.IEnumerator coroutine_ShowBubble(Transform bubble, float time, Easing.Type ease)
        {
            yield return Easing.TweenScale(bubble, Vector3.zero, Vector3.one, time, ease);
        }
        
        private System.Collections.IEnumerator coroutine_HideBubble(Transform bubble, float time, Easing.Type ease)
        {
            yield return Easing.TweenScale(bubble, Vector3.one, Vector3.zero, time, ease);
        }
    }
}
