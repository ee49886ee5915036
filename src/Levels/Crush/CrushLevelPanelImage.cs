/*
 * Crops a raw image's texture horizontally so that it fills its rect without stretching; a second
 * method restores the full texture.
 */
using RektTransform;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Provides aspect-ratio correction for panel images in the Crush.
/// </summary>
namespace Levels.Crush
{
    [RequireComponent(typeof(RawImage))]
    public class CrushLevelPanelImage : AbstractMonoBehaviour
    {
        private RectTransform _rectTransform;
        private RawImage _rawImage;
        
        protected override void Awake()
        {
            base.Awake();
            _rawImage = GetComponent<RawImage>();
            _rectTransform = GetComponent<RectTransform>();
        }

        [Button]
        private void RecalculateUVs()
        {
            if (_rawImage == null || _rawImage.texture == null)
            {
                return;
            }

            // Rect aspect divided by texture aspect. For example, a 100x100 rect showing a 200x100
            // texture gives 1 / 2 = 0.5, so the UV rect spans x 0.25 to 0.75 and keeps the centre
            // half.
            float ratio = (_rectTransform.GetWidth() / _rectTransform.GetHeight()) / ((float)_rawImage.texture.width / _rawImage.texture.height);
            Rect uvRect = new Rect((1f - ratio) * 0.5f, 0f, ratio, 1f);
            _rawImage.uvRect = uvRect;
        }
        
        [Button]
        private void ResetUVs()
        {
            if (_rawImage == null || _rawImage.texture == null)
            {
                return;
            }
            
            _rawImage.uvRect = new Rect(0f, 0f, 1f, 1f);
        }

        /// <summary>
        /// Fills the cached components in the editor, where Awake may not have run before the UV
        /// methods are called.
        /// </summary>
        private void OnValidate()
        {
            if (_rawImage == null)
            {
                _rawImage = GetComponent<RawImage>();
            }

            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
        }
    }
}
