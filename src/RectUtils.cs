/*
 * Builds a rect from a centre point and a size, by offsetting the corner by half the size.
 */
using UnityEngine;

public static class RectUtils
{
    public static Rect NewFromCenter(float centerX, float centerY, float width, float height)
    {
        return new Rect(centerX - width * 0.5f, centerY - height * 0.5f, width, height);
    }
}
