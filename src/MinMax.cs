using System;
using UnityEngine;

// A float range from min to max.
[Serializable]
public struct MinMax
{
    public float min;
    public float max;

    public MinMax(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public bool Contains(float value) => value >= min && value <= max;

    // True when the two ranges overlap.
    public bool Contains(MinMax other) => other.min < max && other.max > min;

    public float GetPercentage(float value) => (value - min) / (max - min);

    public float GetRandomFloat() => UnityEngine.Random.Range(min, max);

    // How far the other range has to move to stop overlapping this one, away from this range's
    // centre: positive towards max, negative towards min.
    public float Push(MinMax other) => other.min + other.max >= min + max ? max - other.min : min - other.max;
}
