/*
 * A timeline frame that sets its canvas group alpha from fade and spreads two friend images apart
 * as t grows. Start records each image's starting x. Set moves the left image up to _distance left
 * of that x and the right image up to _distance right of it, and skips either image when it is
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Memories
{
    public class MemoriesLevelTimelineBehaviourFrame1 : AbstractMemoriesLevelTimelineBehaviour
    {
        [SerializeField] private Image _leftFriend;
        [SerializeField] private Image _rightFriend;

        [SerializeField] private float _distance;

        private float _leftFriendPosition;
        private float _rightFriendPosition;

        protected override void Start()
        {
            base.Start();

            if (_leftFriend != null)
            {
                _leftFriendPosition = _leftFriend.transform.localPosition.x;
            }

            if (_rightFriend != null)
            {
                _rightFriendPosition = _rightFriend.transform.localPosition.x;
            }
        }

        public override void Set(float t, float fade)
        {
            CanvasGroup.alpha = fade;

            if (_leftFriend != null)
            {
                // For example, start x 100, _distance 40 and t 0.5 give 80.
                _leftFriend.transform.SetLocalPosition(Mathf.Lerp(_leftFriendPosition, _leftFriendPosition - _distance, t));
            }

            if (_rightFriend != null)
            {
                _rightFriend.transform.SetLocalPosition(Mathf.Lerp(_rightFriendPosition, _rightFriendPosition + _distance, t));
            }
        }
    }
}
