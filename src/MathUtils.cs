/*
 * Static math helpers with no shared state: a screen density conversion, matrix and per-frame
 * interpolation, Roman numeral formatting, row-major grid index conversion, and path utilities.
 * GetPointAlongPath measures the whole path with GetPathDistance, finds the segment that holds the
 * requested fraction, and interpolates inside it with GetPercentage. SmoothPath stands apart and
 * resamples a control polygon into a curve.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// A helper class 
/// </summary>
public static class MathUtils 
{
    /// <summary>
    /// Used while <see cref="Screen.dpi"/> has a value of 0.
    /// </summary>
    public const float FALLBACK_DOTS_PER_INCH = 96f;
    /// <summary>
    /// Multiplying dots per inch by 0.39370078 inches per centimeter gives DotsPerCentimeter. A
    /// reported dpi below 1, such as 0, uses the 96 fallback, which is about 37.8 dots per
    /// centimeter.
    /// </summary>
    public const float INCHES_TO_CM = 0.39370078f;

    // DPI stands for "Dots per inches"
    // This gets the amount of "Dots" in the screen per a centimeter.
    public static float DotsPerCentimeter => Screen.dpi < 1 ? FALLBACK_DOTS_PER_INCH * INCHES_TO_CM : Screen.dpi * INCHES_TO_CM;

    public static Matrix4x4 MatrixLerp (Matrix4x4 from, Matrix4x4 to, float time)
    {
        Matrix4x4 ret = new Matrix4x4();
        // Blends each of the 16 elements on its own through the flat indexer, and Mathf.Lerp
        // clamps time to [0, 1].
        for (int i = 0; i < 16; i++)
            ret[i] = Mathf.Lerp(from[i], to[i], time);
        return ret;
    }

    /// <summary>
    /// Gets what percentage the value <paramref name="t"/> is between <paramref name="min"/> and <paramref name="max"/>.
    /// </summary>
    /// <returns></returns>
    public static float GetPercentage(float min, float max, float t) => (t - min) / (max - min);

    public static float FrameLerp(this float previousValue, float time, bool forward)
    {
        // The step is the share of the full 0-to-1 sweep covered this frame. With time 0.5 and a
        // 0.02 s frame, each call moves 0.04, so a full sweep takes 25 frames, and Clamp01 holds
        // the value at 0 or 1 after that.
        float maxValue = Time.deltaTime / time;

        if (!forward)
            maxValue *= -1;

        return Mathf.Clamp01(previousValue + maxValue);
    }

    #region Miscellaneous
    /// <summary>
    /// Rows are place values (units, tens, hundreds, thousands) and columns are the digits 0 to 9.
    /// The thousands row stops at 3, so only 1 to 3999 can be formatted.
    /// </summary>
    static readonly string[][] ROMAN_NUMERALS = new string[][] {
     new string[] {"", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX"},
     new string[] {"", "X", "XX", "XXX", "XL", "L", "LX", "LXX", "LXXX", "XC"},
     new string[] {"", "C", "CC", "CCC", "CD", "D", "DC", "DCC", "DCCC", "CM"},
     new string[] {"", "M", "MM", "MMM"}};

    public static string ToRoman(this int number)
    {
        if ((number < 1))
            return "-";
        char[] digits = number.ToString().Reverse().ToArray();
        int maxLength = digits.Length;
        string roman = "";
        int i = maxLength;
        // Reversing the digits makes index i the place value, and walking i downward appends the
        // most significant symbols first. For 1994 the digits become 4,9,9,1, which yield M, CM,
        // XC and IV, giving MCMXCIV. A thousands digit of 4 or more, or a fifth digit, indexes
        // past the table and throws.
        while ((i-- > 0))
        {
            roman += ROMAN_NUMERALS[i][int.Parse(digits[i].ToString())];
        }
        return roman;
    }

    /// <summary>
    /// Gets the 2D Vector as a 1D integer.
    /// </summary>
    /// <param name="x">The X position.</param>
    /// <param name="y">The Y position.</param>
    /// <param name="width">The width.</param>
    /// <returns></returns>
    public static int IndexFrom2D(int x, int y, int width) => x + (y * width);

    /// <summary>
    /// Converts the 1D index to a 2D index.
    /// </summary>
    /// <param name="index">The 1D integer.</param>
    /// <param name="width">The width.</param>
    /// <returns></returns>
    public static Int2 IndexTo2D(int index, int width) => new Int2(index % width, index / width);
    #endregion

    #region  Pathing
    /// <summary>
    /// Returns the total distance of a specified path.
    /// </summary>
    /// <returns></returns>
    public static float GetPathDistance(this Vector2[] path)
    {
        float dis = 0;
        // Sums straight segment lengths between consecutive points, so fewer than two points give
        // 0. Vector2 points widen to Vector3 with z 0, so this is the 2D length.
        for (int i = 1; i < path.Length; i++)
            dis += Vector3.Distance(path[i - 1], path[i]);
        return dis;
    }

    /// <summary>
    /// Returns the total distance of a specified path.
    /// </summary>
    /// <returns></returns>
    public static float GetPathDistance(this Vector3[] path)
    {
        float dis = 0;
        for (int i = 1; i < path.Length; i++)
            dis += Vector3.Distance(path[i - 1], path[i]);
        return dis;
    }

    /// <summary>
    /// Gets the point along a path.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="t">The point [0, 1].</param>
    /// <returns></returns>
    public static Vector2 GetPointAlongPath(this Vector2[] path, float t)
    {
        // A t outside (0, 1) snaps to an end point before any measuring, and an empty path throws
        // here.
        if (t <= 0)
            return path[0];
        if (t >= 1)
            return path[path.Length - 1];

        // If every point coincides, distance is 0 and every ratio below is NaN. No comparison then
        // succeeds, and the last point is returned.
        float distance = GetPathDistance(path);
        float mod = 0;
        for (int i = 1; i < path.Length; i++)
        {
            float dis = Vector2.Distance(path[i - 1], path[i]);
            // mod is the length of the earlier segments, so (mod + dis) / distance is the fraction
            // reached by the end of segment i. The first segment that passes t holds the point.
            // For (0,0),(1,0),(1,3) with total 4 and t 0.5: segment one ends at 0.25 and segment
            // two at 1, so the local fraction is (0.5-0.25)/0.75 = 1/3, which gives (1,1).
            if ((mod + dis) / distance > t)
                return Vector2.Lerp(path[i - 1], path[i], GetPercentage(mod / distance, (mod + dis) / distance, t));
            else
                mod += dis;
        }

        // We should never hit this last one if our t is less than 1.
        return path[path.Length - 1];
    }

    /// <summary>
    /// Gets the point along a path.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="t">The point [0, 1].</param>
    /// <returns></returns>
    public static Vector3 GetPointAlongPath(this Vector3[] path, float t)
    {
        if (t <= 0)
            return path[0];
        if (t >= 1)
            return path[path.Length - 1];

        float distance = GetPathDistance(path);
        float mod = 0;
        for (int i = 1; i < path.Length; i++)
        {
            float dis = Vector3.Distance(path[i - 1], path[i]);
            if ((mod + dis) / distance > t)
                return Vector3.Lerp(path[i - 1], path[i], GetPercentage(mod / distance, (mod + dis) / distance, t));
            else
                mod += dis;
        }

        // We should never hit this last one if our t is less than 1.
        return path[path.Length - 1];
    }

    /// <summary>
    /// Uses lerp to generate a smoothed out path for a given array of vector3 points.
    /// </summary>
    /// <param name="arrayToCurve"> Array of Vector3 points that will be converted to smooth curve</param>
    /// <param name="smoothness"> Determines how much segments are added to each segment of curve.</param>
    /// <returns></returns>
    public static Vector3[] SmoothPath(Vector3[] arrayToCurve, float smoothness)
    {
        System.Collections.Generic.List<Vector3> points;
        int pointsLength = 0;
        int curvedLength = 0;

        // Smoothness is raised to at least 1 and then rounded, so 1.4 acts as 1.
        if (smoothness < 1.0f) smoothness = 1.0f;

        pointsLength = arrayToCurve.Length;
        // The curve is sampled at curvedLength + 1 evenly spaced t values from 0 to 1. For
        // example, 4 points with smoothness 2 give curvedLength 7 and 8 samples at t = 0, 1/7,
        // ..., 1.
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        System.Collections.Generic.List<Vector3> curvedPoints;
        curvedPoints = new System.Collections.Generic.List<Vector3>(curvedLength);

        float t = 0.0f;
        for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++)
        {
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);

            // A fresh copy is needed for each sample because the reduction below overwrites the
            // list.
            points = new System.Collections.Generic.List<Vector3>(arrayToCurve);

            // Repeated pairwise lerps collapse the points into one (De Casteljau's method), which
            // gives a Bézier curve with every input point as a control point. The curve starts and
            // ends on the end points but generally misses the interior ones.
            for (int j = pointsLength - 1; j > 0; j--)
            {
                for (int i = 0; i < j; i++)
                {
                    points[i] = (1 - t) * points[i] + t * points[i + 1];
                }
            }

            curvedPoints.Add(points[0]);
        }
        return curvedPoints.ToArray();
    }
    #endregion
}
