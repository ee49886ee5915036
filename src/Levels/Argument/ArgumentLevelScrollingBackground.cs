/*
 * Scrolls a sprite sideways in an endless loop by pairing it with a clone kept one sprite-width
 * behind. Awake builds the clone through ScrollingImage.Start before the first Update, and each
 * Update moves both sprites by the same wrapped offset.
 */
using System;
using UnityEngine;

namespace Levels.Argument
{
    public class ArgumentLevelScrollingBackground : AbstractMonoBehaviour
    {
        [SerializeField]    private ScrollingImage  _scrollingBackground;
    
        protected override void     Awake()
        {
            base.Awake();
            _scrollingBackground.Start();
        }
        
        protected override void     Update()
        {
            base.Update();
            _scrollingBackground.UpdatePosition();
        }

        [Serializable]  public class ScrollingImage
        {
            public SpriteRenderer   image;
            public float            speed = 1f;

            private float   _length;
            private float   _offset;
            private float   _position;

            private SpriteRenderer _imageClone;

            public void     Start()
            {
                // _length is the sprite's width in parent-local units; for example, size 10 at
                // scale 2 gives 20.
                _length     = image.size.x * image.transform.localScale.x;
                _offset     = image.transform.localPosition.x;

                _imageClone                             = Instantiate(image);
                _imageClone.transform.SetParent(image.transform.parent, false);
                _imageClone.transform.localPosition     = image.transform.localPosition;
                _imageClone.name                        = "[SCROLLING CLONE]";
                _imageClone.maskInteraction             = image.maskInteraction;
                _imageClone.sortingOrder                = image.sortingOrder;
            }

            public void     UpdatePosition()
            {
                // speed counts widths per second. With _length 20 and speed 1, _position is 10
                // after 0.5s. Repeat wraps it to 0 at 20, which is the moment the clone reaches
                // the image's starting place.
                _position                                   = Mathf.Repeat(_position + Time.deltaTime*speed*_length, _length);
                image.transform.SetLocalPosition(_offset + _position);
                _imageClone.transform.SetLocalPosition(_offset + _position - _length);
            }
        }
    }
}
