/*
 * Every 0.7 seconds, jumps all assigned animators to the same randomly chosen pose of the leftHand
 * state, starting from Start and looping for the object's lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Puzzles.Dream;

namespace Levels.Erosion {
    public class ErosionLevelKrishPanelAnimator : AbstractMonoBehaviour {
        private const string RIGHT_ARM_PROPERTY = "Right_Arm";
        private const int RIGHT_ARM_POSE_COUNT = 3;
        private const float INTERVAL_TIME = 0.7f;

        [SerializeField]
        Animator[] _animators;

        protected override void Start() {
            base.Start();

            StartCoroutine(coroutine_RandomAnimationCycle());
        }

        private void SetRandomAnimation() {
            // The int overload of Random.Range excludes the maximum, so this picks 0, 1 or 2 and
            // the normalised times are 0, 1/3 or 2/3.
            float animationTime = Random.Range(0, RIGHT_ARM_POSE_COUNT) / (float)RIGHT_ARM_POSE_COUNT;
            foreach (Animator k in _animators) {
                k.Play("leftHand", 0, animationTime);
            }
        }

        private IEnumerator coroutine_RandomAnimationCycle() {
            while (true) {
                yield return new WaitForSeconds(INTERVAL_TIME);
                SetRandomAnimation();
            }
        }
    }
}
