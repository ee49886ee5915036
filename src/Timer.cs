/*
 * Counts down a duration against Time.time. Start records the start time and clears the Cleared
 * flag; Clear stops the timer without touching the stored times.
 */
using UnityEngine;

public class Timer
{
    private float _duration;
    private float _startUpTime;

    public bool Cleared { get; private set; }

    public Timer(float duration, bool startImmediately = false)
    {
        Start(duration);
        // The start time is recorded, but unless startImmediately is true the timer begins
        // cleared, so a later Start() starts it.
        Cleared = !startImmediately;
    }

    public void Start(float duration)
    {
        _startUpTime = Time.time;
        _duration = duration;
        Cleared = false;
    }

    public void Start()
    {
        Start(_duration);
    }

    public void Clear()
    {
        Cleared = true;
    }

    public float TimeLeft()
    {
        if (Finished)
            return 0;
        return _duration - (Time.time - _startUpTime);
    }

    public float TimeRunning()
    {
        // Elapsed time while running: duration 2 with 0.5 s gone leaves TimeLeft 1.5 and
        // TimeRunning 0.5; once finished it equals the duration.
        return _duration - TimeLeft();
    }

    public bool Running { get { return !Cleared && TimeLeft() > 0; } }
    public bool Finished { get { return (Time.time - _startUpTime) > _duration && !Cleared; } }
}
