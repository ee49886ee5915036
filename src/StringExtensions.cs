/*
 * Wraps strings in Unity rich-text tags for colour, bold and italics, and converts strings to
 * title case.
 */
using System.Globalization;
using System.Text;
using UnityEngine;

// Rich text markup, mostly for log messages.
public static class StringExtensions
{
    /// <summary>
    /// Seven colours, cycled by character index, so the eighth character is red again.
    /// </summary>
    private static readonly Color[] RAINBOW = { Color.red, MoreColors.Orange, Color.yellow, Color.green, Color.cyan, Color.blue, Color.magenta };

    public static string Colored(this string text, Color color) => "<color=#" + color.ToHex() + ">" + text + "</color>";
    public static string Bold(this string text) => "<b>" + text + "</b>";
    public static string Italics(this string text) => "<i>" + text + "</i>";

    // Colours each character in turn through the colours of the rainbow.
    public static string RainbowColored(this string text)
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
            builder.Append(text[i].ToString().Colored(RAINBOW[i % RAINBOW.Length]));
        return builder.ToString();
    }

    /// <summary>
    /// Invariant culture gives the same result on every machine. Words that are already all
    /// capitals are left unchanged.
    /// </summary>
    public static string ToTitleCase(this string text) => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text);
}
