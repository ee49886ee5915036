/*
 * Reads a named FMOD parameter from an emitter's event instance and returns the value that was
 * set, not the final value.
 */
using FMODUnity;

public static class StudioEventEmitterExtensions
{
    public static float GetParameter(this StudioEventEmitter emitter, string name)
    {
        emitter.EventInstance.getParameterValue(name, out float value, out float finalValue);
        return value;
    }
}
