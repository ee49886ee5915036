/*
 * Exposes the serialized, inspector-hidden music progress that the clock level copies into its
 * music each frame.
 */
using FMODUnity;
using UnityEngine;

namespace Levels.Clock
{
    public class ClockLevelSceneAnimation : AbstractClockLevelAnimation
    {
        [SerializeField] private StudioEventEmitter _backgroundMusic = default;

        [HideInInspector][SerializeField] private float _musicProgress = 0;

        public float MusicProgress { get { return _musicProgress; } }

    }
}
