/*
 * Moves an object between two stored transforms' local position, rotation and scale. It can also
 * fade its sprite in or out along the way. Start places the object at the start transform and
 * hides the sprite when fading in. coroutine_Show only returns the tween, so a caller must run it
 * for anything to move.
 */
using System.Collections;
using UnityEngine;

namespace Levels.End {
    public class MoveFromTo : AbstractMonoBehaviour {
        public enum FadeDirection {
            None,
            In,
            Out
        }

        /// <summary>
        /// These references are serialized but hidden in the inspector.
        /// </summary>
        [SerializeField][HideInInspector] private Transform _startTransform;
        [SerializeField][HideInInspector] private Transform _endTransform;
        [SerializeField] private FadeDirection _fade = FadeDirection.None;
        [SerializeField] private SpriteRenderer _sprite;

        protected override void Start() {
            base.Start();
            if (_fade == FadeDirection.In)
                _sprite.color = _sprite.color.ToAlpha(0);
            SetPolaroidTransform(_startTransform);
        }

        public IEnumerator coroutine_Show(float time, Easing.Type ease) {
            // Returns an enumerator stepping t from 0 to 1 over time with the given ease. Each
            // step drives LerpStartToEnd.
            return Easing.tweenValue_cr(0, 1, time, ease, LerpStartToEnd);
        }

        private void LerpStartToEnd(float t) {
            LerpPolaroidTransform(_startTransform, _endTransform, t);
            // The sprite is optional for the move; without one, only the transform changes.
            if(_sprite == null)
                return;
            // Fading in sets alpha to t, and fading out sets it to 1 - t. With None, the alpha is
            // left alone.
            if(_fade == FadeDirection.In)
                _sprite.color = _sprite.color.ToAlpha(t);
            else if(_fade == FadeDirection.Out)
                _sprite.color = _sprite.color.ToAlpha(1 - t);
        }

        /// <summary>
        /// Sets polaroid transform to given target's local transform
        /// </summary>
        /// <param name="target">Target Transform</param>
        private void SetPolaroidTransform(Transform target) {
            transform.localPosition = target.localPosition;
            transform.localRotation = target.localRotation;
            transform.localScale = target.localScale;
        }

        /// <summary>
        /// Lerps Polaroid from start transform's local transform to end transform's local transform
        /// </summary>
        private void LerpPolaroidTransform(Transform start, Transform end, float t) {
            // Unclamped lerps let an ease that overshoots 0 or 1 carry the object past the end
            // transforms instead of stopping at them.
            transform.localPosition = Vector3.LerpUnclamped(start.localPosition, end.localPosition, t);
            transform.localRotation = Quaternion.LerpUnclamped(start.localRotation, end.localRotation, t);
            transform.localScale = Vector3.LerpUnclamped(start.localScale, end.localScale, t);
        }
    }
}
