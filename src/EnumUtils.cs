/*
 * Typed wrappers over Enum: TryParse is case-sensitive, and GetValues returns values ordered by
 * their underlying value.
 */
using System;

public static class EnumUtils
{
    public static bool TryParse<T>(string value, out T result) where T : struct
    {
        return Enum.TryParse(value, out result);
    }

    public static T[] GetValues<T>() where T : struct
    {
        return (T[])Enum.GetValues(typeof(T));
    }
}
