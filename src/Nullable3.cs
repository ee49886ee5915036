using UnityEngine;

// A Vector3 whose components may be left out: a missing component keeps the current value.
public struct Nullable3
{
    public float? x;
    public float? y;
    public float? z;

    public Nullable3(float? x = null, float? y = null, float? z = null)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Vector3 Resolve(Vector3 current) => new Vector3(x ?? current.x, y ?? current.y, z ?? current.z);

    public static implicit operator Nullable3(Vector3 v) => new Nullable3(v.x, v.y, v.z);
}
