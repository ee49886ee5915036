using UnityEngine;

// Rects here have y pointing up, so the top is yMax.
public static class RectExtensions
{
    // The rect grown by the amount on every side; a negative amount shrinks it.
    public static Rect GetExpandedRect(this Rect rect, float amount)
    {
        return new Rect(rect.x - amount, rect.y - amount, rect.width + amount * 2f, rect.height + amount * 2f);
    }

    public static Rect SetMin(this Rect rect, Vector2 min)
    {
        rect.min = min;
        return rect;
    }

    public static Rect SetMax(this Rect rect, Vector2 max)
    {
        rect.max = max;
        return rect;
    }

    public static Vector2 GetTopLeft(this Rect rect) => new Vector2(rect.xMin, rect.yMax);
    public static Vector2 GetTopRight(this Rect rect) => new Vector2(rect.xMax, rect.yMax);
    public static Vector2 GetBottomLeft(this Rect rect) => new Vector2(rect.xMin, rect.yMin);
    public static Vector2 GetBottomRight(this Rect rect) => new Vector2(rect.xMax, rect.yMin);
}
