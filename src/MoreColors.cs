/*
 * Web-named colours as static Color values, each built by Rgb from 0–255 channel values; alpha is
 * left at the Color constructor's default of 1.
 */
using UnityEngine;

// Named web colours beyond the few that Color has.
public static class MoreColors
{
    public static readonly Color Aquamarine = Rgb(127, 255, 212);
    public static readonly Color CornflowerBlue = Rgb(100, 149, 237);
    public static readonly Color DimGray = Rgb(105, 105, 105);
    public static readonly Color DodgerBlue = Rgb(30, 144, 255);
    public static readonly Color Gold = Rgb(255, 215, 0);
    public static readonly Color Green = Rgb(0, 128, 0);
    public static readonly Color GreenYellow = Rgb(173, 255, 47);
    public static readonly Color LawnGreen = Rgb(124, 252, 0);
    public static readonly Color MediumSeaGreen = Rgb(60, 179, 113);
    public static readonly Color Orange = Rgb(255, 165, 0);
    public static readonly Color OrangeRed = Rgb(255, 69, 0);
    public static readonly Color Red = Rgb(255, 0, 0);
    public static readonly Color Teal = Rgb(0, 128, 128);
    public static readonly Color Yellow = Rgb(255, 255, 0);

    /// <summary>
    /// Dividing by 255f maps 255 to 1 and 128 to about 0.502; the float divisor matters, since int
    /// division would turn every value below 255 into 0.
    /// </summary>
    private static Color Rgb(int r, int g, int b) => new Color(r / 255f, g / 255f, b / 255f);
}
