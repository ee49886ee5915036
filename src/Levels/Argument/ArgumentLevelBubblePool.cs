/*
 * Spawns his and her speech bubbles from hidden templates and stacks them. Each new bubble appears
 * at its side's start height while every existing bubble's target height rises by a fixed step.
 * Update eases every bubble toward its target and destroys any whose target passes the despawn
 * bound. It also scales the two small bubbles toward their shown or hidden size. Spawning hides
 * that side's small bubble first and creates the large bubble 0.2 seconds later, offset sideways
 * according to the drift setting.
 */
using UnityEngine;

namespace Levels.Argument
{
    public class ArgumentLevelBubblePool : AbstractMonoBehaviour
    {
        /// <summary>
        /// One spawned bubble: its clone, its sprite and the local y position it eases toward.
        /// </summary>
        [System.Serializable]
        class Bubble
        {
            const float SMOOTHING = 5f;

            public Transform transform;
            public SpriteRenderer spriteRenderer;
            public float targetPosition;

            /// <summary>
            /// Each frame it covers a fraction deltaTime × 5 of the remaining gap, so the bubble
            /// slows as it nears its target; only y changes.
            /// </summary>
            public void UpdatePosition()
            {
                transform.SetLocalPosition(
                    y: Mathf.Lerp(transform.localPosition.y, targetPosition, Time.deltaTime * SMOOTHING)
                );
            }

            public static Bubble Spawn(Transform template, float position)
            {
                var bubble = new Bubble();

                // The clone shares the template's parent, so it starts at the template's local
                // position. It has to be activated because the template itself is hidden.
                bubble.transform = Object.Instantiate(template, template.parent);
                bubble.transform.name = "[BUBBLE]";
                bubble.targetPosition = position;
                bubble.spriteRenderer = bubble.transform.GetComponentInChildren<SpriteRenderer>();
                bubble.transform.gameObject.SetActive(true);

                return bubble;
            }
        }

        public System.Action OnHisBubbleShow;

        [Header("Template references")]
        [SerializeField] private Transform _hisBubbleTemplate = null;
        [SerializeField] private Transform _herBubbleTemplate = null;

        [Header("Small bubble references")]
        [SerializeField] private Transform _herSmallBubble = null;
        [SerializeField] private Transform _hisSmallBubble = null;

        private float _hisSmallBubbleSize = 0f;
        private float _herSmallBubbleSize = 0f;

        [Header("Horizontal drift between bubbles")]
        [SerializeField] private float _driftOffset = .03f;
        [SerializeField] private float _driftMax = 1.5f;
        /// <summary>
        /// Multipliers for each side's horizontal offset; they count up under Drift and flip sign
        /// under Alternate.
        /// </summary>
        private int _hisOffset = 1;
        private int _herOffset = 1;

        enum OffsetBehaviour
        {
            Drift,
            Alternate
        }

        [SerializeField] private OffsetBehaviour _offsetBehaviour = default(OffsetBehaviour);

        [Header("Cleanup properties")]
        [Tooltip("The local y-position at which the bubble is destroyed")]
        [SerializeField] private float _bubbleDespawnBounds = .3f;
        /// <summary>
        /// Every bubble's target rises by this step on each spawn. A new bubble is given the start
        /// height minus this step, so the rise brings it exactly to the start height.
        /// </summary>
        private const float MOVE_DISTANCE = .072f;

        private float _hisBubbleStartPosition = 1f;
        private float _herBubbleStartPosition = 1f;

        private const float BUBBLE_SIZE_SMOOTHING = 7f;

        private System.Collections.Generic.List<Bubble> _bubbles;

        protected override void Start()
        {
            base.Start();

            // The templates are hidden so only their clones show, and their local y positions
            // become each side's spawn height.
            _hisBubbleTemplate.gameObject.SetActive(false);
            _herBubbleTemplate.gameObject.SetActive(false);

            _bubbles = new System.Collections.Generic.List<Bubble>();

            _herBubbleStartPosition = _herBubbleTemplate.transform.localPosition.y;
            _hisBubbleStartPosition = _hisBubbleTemplate.transform.localPosition.y;
        }

        protected override void Update()
        {
            base.Update();

            // The loop runs backwards so that RemoveAt does not cause the next bubble to be
            // skipped.
            for(int i=_bubbles.Count - 1; i>=0; i--)
            {
                var bubble = _bubbles[i];
                bubble.UpdatePosition();

                // With a start height of 0 and a bound of 0.3, a bubble's target after k later
                // spawns is 0.072 × k. It is therefore removed on the fifth later spawn (0.36),
                // not the fourth (0.288).
                if(bubble.targetPosition > _bubbleDespawnBounds)
                {
                    // Destroy the bubbe if it is too far up.
                    Destroy(bubble.transform.gameObject);
                    _bubbles.RemoveAt(i);
                }
            }

            // The small bubbles grow or shrink toward scale 1 or 0 at a rate of deltaTime × 7.
            _herSmallBubble.localScale = Vector3.Lerp(_herSmallBubble.localScale, Vector3.one * _herSmallBubbleSize, Time.deltaTime * BUBBLE_SIZE_SMOOTHING);
            _hisSmallBubble.localScale = Vector3.Lerp(_hisSmallBubble.localScale, Vector3.one * _hisSmallBubbleSize, Time.deltaTime * BUBBLE_SIZE_SMOOTHING);
        }

        /// <summary>
        /// Fades each current bubble from its present alpha to 0 over the given time. The bubbles
        /// stay in the list and keep moving while they fade.
        /// </summary>
        public void FadeOutAllBubbles(float time)
        {
            foreach(var bubble in _bubbles)
            {
                StartCoroutine(coroutine_FadeBubble(bubble.spriteRenderer, time));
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

        [Button]
        public void SpawnHisBubble()
        {
            // The small bubble starts shrinking now, and the large bubble appears 0.2 seconds
            // later.
            _hisSmallBubbleSize = 0f;
            TimeDelayedCallback(.2f, GenerateHisBubble);
        }

        [Button]
        public void SpawnHerBubble()
        {
            _herSmallBubbleSize = 0f;
            TimeDelayedCallback(.2f, GenerateHerBubble);
        }

        void GenerateHerBubble()
        {
            var bubble = Bubble.Spawn(_herBubbleTemplate, _herBubbleStartPosition - MOVE_DISTANCE);
            _bubbles.Add(bubble);
            // Her bubbles shift left by offset × _driftOffset, capped at _driftMax. With 0.03,
            // Drift gives 0.03, 0.06, 0.09 and so on, reaching the 1.5 cap at the fiftieth bubble.
            // Alternate gives 0.03 and then -0.03, swapping sides each time.
            bubble.transform.SetLocalPosition(x: bubble.transform.localPosition.x - Mathf.Min(_herOffset * _driftOffset, _driftMax));

            StartCoroutine(coroutine_ShowBubble(bubble.transform, 1f, Easing.Type.ExpoOut));
            // The new bubble is already in the list when this runs, so its target rises too, which
            // places it at the start height.
            MoveBubblesUp(MOVE_DISTANCE);

            if(_offsetBehaviour == OffsetBehaviour.Alternate)
            {
                _herOffset *= -1;
            }
            else if(_offsetBehaviour == OffsetBehaviour.Drift)
            {
                _herOffset++;
            }
        }

        void GenerateHisBubble()
        {
            var bubble = Bubble.Spawn(_hisBubbleTemplate, _hisBubbleStartPosition - MOVE_DISTANCE);
            _bubbles.Add(bubble);
            // His bubbles shift right by the same capped amount, mirroring hers.
            bubble.transform.SetLocalPosition(x: bubble.transform.localPosition.x + Mathf.Min(_hisOffset * _driftOffset, _driftMax));

            StartCoroutine(coroutine_ShowBubble(bubble.transform, 1f, Easing.Type.ExpoOut));
            MoveBubblesUp(MOVE_DISTANCE);

            if(_offsetBehaviour == OffsetBehaviour.Alternate)
            {
                _hisOffset *= -1;
            }
            else if(_offsetBehaviour == OffsetBehaviour.Drift)
            {
                _hisOffset++;
            }
        }

        void MoveBubblesUp(float distance)
        {
            foreach(var bubble in _bubbles)
            {
                bubble.targetPosition += distance;
            }
        }

        void SetAlpha(SpriteRenderer sprite, float alpha)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        }

        System.Collections.IEnumerator coroutine_FadeBubble(SpriteRenderer sprite, float time)
        {
            float fromAlpha = sprite.color.a;

            yield return Easing.TweenValue(fromAlpha, 0f, time, Easing.Type.Linear, t => {
                SetAlpha(sprite, t);
            });
        }

        System.Collections.IEnumerator coroutine_ShowBubble(Transform bubble, float time, Easing.Type ease)
        {
            yield return Easing.TweenScale(bubble, Vector3.zero, Vector3.one, time, ease);
        }

        System.Collections.IEnumerator coroutine_HideBubble(Transform bubble, float time, Easing.Type ease)
        {
            yield return Easing.TweenScale(bubble, Vector3.one, Vector3.zero, time, ease);
        }
    }
}
