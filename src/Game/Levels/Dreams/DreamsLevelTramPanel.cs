/*
 * Tram panel with two endlessly scrolling images and a nav button that appears a delay of 1 after
 * the node starts and completes the node when pressed. Each ScrollingImage pairs an image with a
 * clone placed one image length behind it, and both move every frame so the pair tiles without a
 * gap. The panel drives the scrolling from its own Awake and Update, because ScrollingImage is a
 * plain serializable class with no Unity callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Levels.Dreams
{
    [RequireComponent(typeof(ContentNode))]
    public class DreamsLevelTramPanel : AbstractDreamsLevelPanel
    {
        private const float BACKGROUND_SPEED = 1;
        private const float FOREGROUND_SPEED = 2;
        
        [SerializeField]
        private NavButton _button;

        [SerializeField]
        ScrollingImage _scrollingBackground;

        [SerializeField]
        ScrollingImage _scrollingForeground;

        protected override void Awake()
        {
            base.Awake();

            _button.OnClickEvent += OnNavButtonClicked;
            _button.SetStateImmediate(NavButtonState.Hidden);

            // This must run before the first UpdatePosition, because UpdatePosition moves the
            // clone that is created here.
            _scrollingBackground.Start();
            _scrollingForeground.Start();
        }

        protected override void Update()
        {
            base.Update();

            _scrollingBackground.UpdatePosition();
            _scrollingForeground.UpdatePosition();
        }

        protected override void OnNodeStart()
        {
            base.OnNodeStart();

            TimeDelayedCallback(1, () =>
            {
                _button.SetState(NavButtonState.Visible);
                _button.ControllerInputEnabled = true;
            });
        }

        private void OnNavButtonClicked()
        {
            _button.ControllerInputEnabled = false;
            
            CompleteNode();
        }
        
        /// <summary>
        /// Holds one image plus a clone made in Start, and the two are repositioned each frame so
        /// they tile horizontally.
        /// </summary>
        [Serializable]
        public class ScrollingImage
        {
            public Image image;

            /// <summary>
            /// Measured in image lengths per second, because UpdatePosition multiplies it by
            /// _length.
            /// </summary>
            public float speed = 1f;
            
            private float _length;
            private float _offset;
            private float _position;

            private Image _imageClone;

            public void Start()
            {
                // Width in parent space, equal to the rect width times the horizontal scale.
                _length = image.rectTransform.sizeDelta.x * image.rectTransform.localScale.x;
                _offset = image.rectTransform.localPosition.x;
                
                _imageClone = Instantiate(image);
                _imageClone.transform.SetParent(image.transform.parent, false);
                _imageClone.transform.localPosition = image.transform.localPosition;
                
                _imageClone.name = "[SCROLLING CLONE]";
            }

            public void UpdatePosition()
            {
                // Example: with _length 800, speed 0.5 and deltaTime 0.02, position grows by 8 per
                // frame. From 796 the sum 804 wraps to 4, so the image sits at _offset + 4 and the
                // clone at _offset - 796, filling the gap to its left.
                _position = Mathf.Repeat(_position + (Time.deltaTime * speed * _length), _length);
                
                image.transform.SetLocalPosition(_offset + _position);
                _imageClone.transform.SetLocalPosition(_offset + _position - _length);
            }
        }
    }
}
