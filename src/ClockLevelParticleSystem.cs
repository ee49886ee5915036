/*
 * Scrubs the sibling ParticleSystem by timeline value. Each Update re-simulates from time zero to
 * a point proportional to TimelineValue.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClockLevelParticleSystem : AbstractClockLevelTimelineReactor
{
    private ParticleSystem _particles;
    private float _lastUpdateValue;

    protected override void OnEnable()
    {
        base.OnEnable();

        _particles = GetComponent<ParticleSystem>();
        // A fixed seed with auto-seeding off makes each full re-simulation produce the same
        // particles. Play then Pause leaves only Simulate to advance it.
        _particles.Stop();
        _particles.useAutoRandomSeed = false;
        _particles.randomSeed = 1;
        _particles.Play();
        _particles.Pause();
    }

    protected override void Update()
    {
        base.Update();

        if (Camera == null)
        {
            return;
        }

        Set();
    }

    private void Set()
    {
        // Example: duration 4 and TimelineValue 1.25 clamp to 4 s, or wrap to 1 s when the system
        // loops.
        float t = Mathf.Clamp(TimelineValue * _particles.main.duration, 0, _particles.main.duration);

        if (_particles.main.loop)
        {
            t = Mathf.Repeat(TimelineValue * _particles.main.duration, _particles.main.duration);
        }

        // restart true simulates from zero each call instead of adding t to the previous state.
        _particles.Simulate(t, true, true);
    }
}
