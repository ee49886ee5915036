/*
 * Represents one customer in the store panel: a button that stays inert until the panel calls
 * EnableCollider, plus two sprite sets that swap when the button is pressed. The first press turns
 * the button off, raises OnCompleteEvent and cross-fades the before sprites out and the after
 * sprites in over half a second; later presses are ignored. CameraRegion exposes the sibling
 * CameraRegionComponent that the panel uses to aim the camera at this customer.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Levels.MoveOn
{
    [RequireComponent(typeof(CameraRegionComponent))]
    public class MoveOnLevelPanelStoreCustomer : AbstractMonoBehaviour
    {
        [SerializeField]
        private UISimpleButton _button;
        [SerializeField]
        private SpriteRenderer[] _beforeSprites;
        [SerializeField]
        private SpriteRenderer[] _afterSprites;


        private CameraRegionComponent _cameraRegionComponent;
        /// <summary>
        /// Stops a second press from raising OnCompleteEvent again.
        /// </summary>
        private bool _hasPressed;

        private Collider2D _collider;

        public CameraRegion CameraRegion
        {
            get { return _cameraRegionComponent.region; }
        }

        public Action OnCompleteEvent;

        protected override void Start()
        {
            base.Start();

            _button.OnClickEvent += OnButtonPressed;

            // Starts with only the before sprites visible.
            if (_afterSprites != null)
            {
                SetAfterSpritesAlpha(0);
            }

            if (_beforeSprites != null)
            {
                SetBeforeSpritesAlpha(1);
            }

            _cameraRegionComponent = GetComponent<CameraRegionComponent>();
            _collider = _button.GetComponent<Collider2D>();
            // The collider starts disabled, so the customer cannot be tapped until the panel
            // selects it through EnableCollider.
            _collider.enabled = false;
        }

        public void EnableCollider()
        {
            _collider.enabled = true;
            _button.EnableWhenVisible = true;
            _button.ControllerInputEnabled = true;
        }

        private void SetBeforeSpritesAlpha(float alpha)
        {
            foreach (SpriteRenderer renderer in _beforeSprites)
            {
                renderer.color = renderer.color.ToAlpha(alpha);
            }
        }

        private void SetAfterSpritesAlpha(float alpha)
        {
            foreach (SpriteRenderer renderer in _afterSprites)
            {
                renderer.color = renderer.color.ToAlpha(alpha);
            }
        }

        private void OnButtonPressed()
        {
            if (_hasPressed)
            {
                return;
            }

            _button.ControllerInputEnabled = false;
            _hasPressed = true;

            StartCoroutine(coroutine_FadeIn());
            _collider.enabled = false;
        }

        private IEnumerator coroutine_FadeIn()
        {
            // The event is raised before the fades begin, so the panel's 0.5-second retarget delay
            // runs alongside the 0.5-second cross-fade.
            if (OnCompleteEvent != null)
            {
                OnCompleteEvent();
            }

            if (_beforeSprites != null)
            {
                // The fade-out is not waited on; only the fade-in is yielded, so both fades run
                // together.
                Easing.TweenValue(
                    1,
                    0,
                    0.5F,
                    Easing.Type.QuadIn,
                    SetBeforeSpritesAlpha);
            }

            if (_afterSprites != null)
            {
                yield return Easing.TweenValue(
                    0,
                    1,
                    0.5F,
                    Easing.Type.QuadIn,
                    SetAfterSpritesAlpha);
            }
        }
    }
}
