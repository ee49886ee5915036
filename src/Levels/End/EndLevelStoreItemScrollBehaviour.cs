/*
 * Scales items up in sequence as scroll progress t runs from 0 to 1. Each item owns an equal slice
 * of t, trimmed by 0.01 at both ends. A sound plays when the scroll enters a later slice.
 */
using UnityEngine;

namespace Levels.End
{
    public class EndLevelStoreItemScrollBehaviour : AbstractEndLevelScrollBehaviour
    {
        // Time and easing for each individual item
        private const float      TIME = 0.2f;
        private const Easing.Type EASE = Easing.Type.QuadOut;
        
        // Items in order of animation
        [SerializeField] private Transform[] _items;
        
        [SerializeField] private FMODUnity.StudioEventEmitter _sfx;

        private float _currentScrollIndex;
        
        private float _threshold;

        protected override void OnScroll(float t)
        {
            base.OnScroll(t);

            // Complete iterating over items
            for (int i = 0; i < _items.Length; i++)
            {
                var item = _items[i];
                
                // Get start and end times
                
                // Apply 1% threshold so it's not overlapping
                float start = Mathf.Max((float)i        / (float)_items.Length + 0.01f, 0);
                float end   = Mathf.Min((float)(i + 1f) / (float)_items.Length - 0.01f, 1f);
                
                // InverseLerp clamps, so items before their slice are at scale 0 and items past it
                // at 1. For example, with 4 items, item 1 spans 0.26 to 0.49, and at t = 0.375
                // innerT is 0.5 before easing.
                float innerT = Mathf.InverseLerp(start, end, t);
                innerT = Easing.Ease(EASE, 0, 1, innerT);

                item.transform.localScale = Vector3.one * innerT;
            }
            
            // Evaluate audio
            float scrollIndex = Mathf.Floor(t * (float)_items.Length - 1) / (float)_items.Length;
            _threshold = scrollIndex;
            
            // If 0.25 beats the stored index, the sound plays and the stored index becomes
            // floor(2.4) / 4 = 0.5; otherwise the stored index becomes 0.25.
            if (scrollIndex > _currentScrollIndex)
            {
                _sfx.Play();
                _currentScrollIndex = Mathf.Floor(t * (float)_items.Length) / (float)_items.Length;
            }
            else
            {
                _currentScrollIndex = scrollIndex;
            }
        }
    }
}
