/*
 * Shows a bubble when its parent frame group raises either its scroll event or its puzzle-complete
 * event, depending on the trigger type. A bubble not set to start visible is deactivated in Start
 * and reactivated by Show, which grows it from zero scale along a curve.
 */
using UnityEngine;

namespace Levels.Bubbles
{
    public class BubblesLevelBubble : AbstractMonoBehaviour
    {
        public enum TriggerType
        {
            Scroll,
            Complete
        }

        [SerializeField] private TriggerType _triggerType;
        [SerializeField] private float _showDelay = 1.5f;
        [SerializeField] private float _showTime = 1f;
        [SerializeField] private AnimationCurve _showCurve;
        [SerializeField] private bool startVisible;

        private BubblesLevelFrameGroup _frameGroup;

        protected override void Awake()
        {
            base.Awake();
            _frameGroup = GetComponentInParent<BubblesLevelFrameGroup>();

            // Subscribing in Awake, before Start can deactivate this object, lets a hidden bubble
            // still be reactivated by the frame group's event.
            if (_triggerType == TriggerType.Scroll)
                _frameGroup.OnFrameScrolled += Show;
            else
                _frameGroup.OnFramePuzzleComplete += Show;
        }

        protected override void Start()
        {
            base.Start();

            if (!startVisible)
            {
                gameObject.SetActive(false);
            }
        }

        private void Show()
        {
            gameObject.SetActive(true);
            StartCoroutine(Coroutine_ShowBubble(gameObject));
        }

        private System.Collections.IEnumerator Coroutine_ShowBubble(GameObject bubble)
        {
            // A Complete-triggered bubble waits at zero scale for the delay; a Scroll-triggered
            // bubble starts growing at once.
            if (_triggerType == TriggerType.Complete)
            {
                bubble.transform.localScale = Vector3.zero;
                yield return new WaitForSeconds(_showDelay);
            }

            yield return Easing.TweenValue(0, 1, _showTime, Easing.Type.Linear, (t) =>
            {
                // LerpUnclamped lets a curve that goes above 1 push the bubble past full size
                // before it settles.
                bubble.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one,_showCurve.Evaluate(t));
            });
        }
    }
}
