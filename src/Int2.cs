/*
 * A serializable pair of ints with component-wise addition and subtraction, printed as "(x, y)".
 * It converts implicitly to Vector2, so it can be passed wherever a Vector2 is expected.
 */
using System;
using UnityEngine;

[Serializable]
public struct Int2
{
    public int x;
    public int y;

    public static Int2 Zero => new Int2(0, 0);
    public static Int2 One => new Int2(1, 1);

    public Int2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static Int2 operator +(Int2 a, Int2 b) => new Int2(a.x + b.x, a.y + b.y);
    public static Int2 operator -(Int2 a, Int2 b) => new Int2(a.x - b.x, a.y - b.y);
    public static implicit operator Vector2(Int2 v) => new Vector2(v.x, v.y);

    public override string ToString() => $"({x}, {y})";
}
