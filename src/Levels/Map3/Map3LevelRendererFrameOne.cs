/*
 * On each dial input, maps the ping-ponged dial value through the _distance range. It pushes the
 * foreground that far toward negative z and the background the same amount toward positive z, so
 * the two spread apart symmetrically.
 */
using Puzzles.PhotoApp;
using UnityEngine;

namespace Levels.Map3
{
    public class Map3LevelRendererFrameOne : AbstractPhotoAppPuzzleRenderer
    {
        [Header("Frame properties")]
        [SerializeField] private RangedFloat _distance;
        
        [SerializeField] private Transform _foreground;
        [SerializeField] private Transform _background;

        protected override void OnDialInput(float value)
        {
            base.OnDialInput(value);
            
            float frameDistance = _distance.Evaluate(LinearPingPong(value));

            _foreground.SetLocalPosition(z: -frameDistance);
            _background.SetLocalPosition(z: frameDistance);
        }
    }
}
