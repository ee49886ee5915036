/*
 * Relays the photo UI's take-photo event outward through OnPhotoTakenEvent and adds pan and zoom
 * deltas from the input component into a position and zoom. Subclasses override OnDialInput to
 * react to the UI dial and SetCamera to frame the view. By default SetCamera moves the level
 * camera to this object's camera region.
 */
using System;
using UnityEngine;

namespace Puzzles.PhotoApp
{
    public class AbstractPhotoAppPuzzleRenderer : AbstractMonoBehaviour
    {
        [SerializeField]
        private Camera _renderCamera;
        [SerializeField]
        private PhotoAppPuzzleUI _ui;
        [SerializeField]
        private CameraRegionComponent _cameraRegion;
        [SerializeField]
        private PhotoAppPuzzleInput _input;

        private Vector2 _position;
        private float _zoom;
	    
        public Action OnPhotoTakenEvent;

        protected override void Awake()
        {
            base.Awake();
            
            // These subscriptions are made in Awake, so _ui and _input must be assigned before
            // this object wakes.
            _ui.OnPhotoTakeEvent += OnPhotoTaken;
            _ui.OnDialInputEvent += OnDialInput;
            _input.OnPanEvent += OnPan;
            _input.OnZoomEvent += OnZoom;
        }
        
        private void OnPan(Vector2 delta)
        {
            _position += delta;
        }

        private void OnZoom(float delta)
        {
            _zoom += delta;
        }

        private void OnPhotoTaken()
        {
            if (OnPhotoTakenEvent != null)
            {
                OnPhotoTakenEvent();
            }
        }

        public virtual void SetCamera()
        {
            LevelCamera.Instance.Set(_cameraRegion.region);
        }

        /// <summary>
        /// Does nothing by default, so the dial has no effect unless a subclass overrides this.
        /// </summary>
        protected virtual void OnDialInput(float value)
        {
        }

        /// <summary>
        /// Folds 0..1 into a triangle that peaks at 0.5. For example, 0.25 gives 0.5, 0.5 gives 1,
        /// 0.75 gives 0.5 and 1 gives 0. Input is not clamped, so 1.5 gives -1.
        /// </summary>
        protected float LinearPingPong(float value)
        {
            if (value < 0.5f)
            {
                return value * 2f;
            }

            return (1f - value) * 2f;
        }
    }
}
