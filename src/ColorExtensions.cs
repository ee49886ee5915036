/*
 * Colour helpers: copies with a replaced alpha, and a hex string without alpha whose channels are
 * clamped to 0..1 and scaled to 0..255, so 0.5 rounds to 128 and is written "80".
 */
using UnityEngine;

public static class ColorExtensions
{
    public static Color ToAlpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);
    public static Color ToOpaque(this Color color) => color.ToAlpha(1f);
    public static Color ToTransparent(this Color color) => color.ToAlpha(0f);

    // "RRGGBB", as rich text colour tags take it after a '#'.
    public static string ToHex(this Color color)
    {
        return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
    }

    private static int ToByte(float value) => Mathf.RoundToInt(Mathf.Clamp01(value) * 255f);
}
