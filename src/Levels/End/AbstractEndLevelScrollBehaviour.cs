/*
 * Turns this object's vertical position within the current camera view into a 0–1 value and passes
 * it to OnScroll each frame the camera's y has changed; subclasses override OnScroll to animate
 * from that value.
 */
using UnityEngine;

namespace Levels.End {
    public class AbstractEndLevelScrollBehaviour : AbstractMonoBehaviour {
        private const float EPSILON = 0.00001f;

        [SerializeField, Range(0.0f, 1.0f)]
        private float _domainBoundTop = 1.0f;

        [SerializeField, Range(0.0f, 1.0f)]
        private float _domainBoundBottom = 1.0f;

        private float _previousY;

        protected virtual void OnScroll(float t) { }

        protected override void Update() {
            base.Update();

            float y = LevelCamera.Instance.transform.position.y;
            if (System.Math.Abs(_previousY - y) > EPSILON) {
                float cameraHeight = LevelCamera.Instance.CurrentRegion.Bounds.extents.y;
                // InverseLerp clamps, so t stays in 0–1. Example: camera y 10, extents.y 5, both
                // bounds 1 gives the range 5 to 15, and an object at y 12.5 gets t 0.75.
                float t = Mathf.InverseLerp(y - cameraHeight * _domainBoundTop,
                    y + cameraHeight * _domainBoundBottom, transform.position.y);
                OnScroll(t);
                _previousY = y;
            }
        }
    }
}
