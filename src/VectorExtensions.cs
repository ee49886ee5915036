using UnityEngine;

public static class VectorExtensions
{
    // A copy of the vector with the given components replaced.
    public static Vector3 Set(this Vector3 vector, float? x = null, float? y = null, float? z = null)
    {
        return new Nullable3(x, y, z).Resolve(vector);
    }
}
