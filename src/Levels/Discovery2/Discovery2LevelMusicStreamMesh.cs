/*
 * Uses the same stream timing as the line version but drives a mesh: the eased progress is passed
 * to the material's _Value float instead of rebuilding vertices, and the texture scrolls the same
 * way. Progress starts just after the dead-battery location, and when the timeline reaches 1 a
 * ten-second tween fills it to 1. Setup must run before Update.
 */
using UnityEngine;

namespace Levels.Discovery2
{
    public class Discovery2LevelMusicStreamMesh : AbstractMonoBehaviour
    {
        private const string PROPERTY_NAME = "_Value";
        private const Easing.Type END_STREAM_FILL_EASE = Easing.Type.QuadOut;
        private const float END_STREAM_FILL_TIME = 10.0f;
        private const float SMOOTHING = 1.0f;
        private const float START_BUFFER = 0.01f;
        
        [SerializeField] private Renderer _renderer;
        [SerializeField, Range(0, 1)] private float _endPosition = .8f;
        
        private float _lineProgress;
        private Discovery2LevelTimelineController _timeline;
        private bool _levelEnded;

        protected override void Update()
        {
            base.Update();

            UpdateProgress();
            UpdateLineRenderer();
            UpdateTexture();

            if (!_levelEnded && _timeline.Progress >= 1)
            {
                LevelEndAnimation();
            }
        }

        internal void Setup(Discovery2LevelTimelineController timeline)
        {
            _timeline = timeline;
        }

        private void UpdateProgress()
        {
            if (!_levelEnded)
            {
                // Eases toward progress past DeadBatteryLocation + 0.01 mapped onto
                // 0.._endPosition; the renderer stays hidden while the value is 0.
                _lineProgress = Mathf.Lerp(_lineProgress, Mathf.Lerp(0, _endPosition, Mathf.InverseLerp(_timeline.DeadBatteryLocation + START_BUFFER, 1, _timeline.Progress)), Time.deltaTime * SMOOTHING);
                _renderer.enabled = _lineProgress > 0;
            }
        }

        private void UpdateTexture()
        {
            _renderer.material.mainTextureOffset = new Vector2(Mathf.Repeat(Time.time * 0.05f, 1.0f), 0.0f);
        }

        private void UpdateLineRenderer()
        {
            // Passes the eased progress to the material's _Value property every frame.
            _renderer.material.SetFloat(PROPERTY_NAME, _lineProgress);
        }

        private void LevelEndAnimation()
        {
            // The flag is set first so UpdateProgress stops overwriting the tweened value.
            _levelEnded = true;

            Easing.TweenValue(_endPosition, 1.0f, END_STREAM_FILL_TIME, END_STREAM_FILL_EASE, t => _lineProgress = t);
        }
    }
}
