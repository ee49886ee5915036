/*
 * Builds random colour palettes by choosing colours in CIE LCh space and converting them to sRGB.
 * Hues step around the circle by about the golden angle with some jitter, so neighbouring colours
 * differ strongly. Lightness and chroma come from given ranges. Conversion runs LCh to Lab, then
 * XYZ, then gamma-encoded RGB. The RGB-to-Lab/LCh direction is also kept.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ColorPaletteGenerator
{
    [System.Serializable]
    public struct ColorLch
    {
        public float L, C, H;
        
        public ColorLch(float l, float c, float h)
        {
            L = l;
            C = c;
            H = h;
        }
    }

    [System.Serializable]
    public struct ColorXyz
    {
        public float X, Y, Z;
        
        public ColorXyz(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    [System.Serializable]
    public struct ColorLab
    {
        public float L, A, B;
    }

    /// <summary>
    /// The D65 reference white, with XYZ scaled so Y is 100.
    /// </summary>
    internal static readonly ColorXyz WhiteReference = new ColorXyz(95.047f, 100.000f, 108.883f);
    
    private const float GOLDEN_RATIO_CONJUGATE = 137.50777f;
    /// <summary>
    /// The default lightness and chroma ranges favour bright, saturated colours.
    /// </summary>
    private const float L_MIN = 60.0f;
    private const float L_MAX = 100.0f;
    private const float C_MIN = 60.0f;
    private const float C_MAX = 100.0f;
    /// <summary>
    /// The CIE constants where Lab switches between its cube-root curve and its linear segment near
    /// black.
    /// </summary>
    internal const float Epsilon = 0.008856f;
    internal const float Kappa = 903.3f;

    public static List<Color> GenerateColors(int num, float lMin, float lMax, float cMin, float cMax)
    {
        var colors = new List<Color>();
        // The integer overload of Random.Range gives a starting hue from 0 to 359 degrees.
        float randomOffset = Random.Range(0, 360);
        for (int i = 0; i < num; i++)
        {
            var color = new ColorLch(Random.Range(lMin, lMax), Random.Range(cMin, cMax), randomOffset);
            colors.Add(LchToRGB(color));
            // Each step is 137.50777 degrees, varied by up to 20 percent. From 0 the next hue lies
            // between about 110 and 165. Hues grow past 360, which the cosine and sine in LchToRGB
            // treat as wrapped.
            randomOffset += GOLDEN_RATIO_CONJUGATE * (1f + Random.Range(-0.2f, 0.2f));
        }

        return colors;
    }
    
    public static List<Color> GenerateColors(int num)
    {
        return GenerateColors(num, L_MIN, L_MAX, C_MIN, C_MAX);
    }
    
    /// <summary>
    /// Linearises each channel and scales it to 0 to 100, then applies the standard sRGB to XYZ
    /// matrix.
    /// </summary>
    static ColorXyz RGBToXyz(Color color)
    {
        var item = new ColorXyz();

        float pr = PivotRgb(color.r);
        float pg = PivotRgb(color.g);
        float pb = PivotRgb(color.b);

        item.X = pr * 0.4124f + pg * 0.3576f + pb * 0.1805f;
        item.Y = pr * 0.2126f + pg * 0.7152f + pb * 0.0722f;
        item.Z = pr * 0.0193f + pg * 0.1192f + pb * 0.9505f;

        return item;
    }

    static ColorLab RGBToLab(Color color)
    {
        var item = new ColorLab();

        var xyz = RGBToXyz(color);
        float fx = PivotXyz(xyz.X / WhiteReference.X);
        float fy = PivotXyz(xyz.Y / WhiteReference.Y);
        float fz = PivotXyz(xyz.Z / WhiteReference.Z);

        // Lightness is kept from going below zero.
        item.L = Mathf.Max(0, 116 * fy - 16);
        item.A = 500 * (fx - fy);
        item.B = 200 * (fy - fz);

        return item;
    }

    static ColorLch RGBToLch(Color color)
    {
        var item = RGBToLab(color);

        ColorLch lch;
        // hue
        float result = XyzToDegrees(item.B, item.A);
        if (result < 0) result += 360;
        else if (result >= 360) result -= 360;

        lch.L = item.L;
        lch.C = Mathf.Sqrt(item.A * item.A + item.B * item.B);
        lch.H = result;

        return lch;
    }

    static Color XYZToRGB(ColorXyz item)
    {
        float fx = item.X / 100.0f;
        float fy = item.Y / 100.0f;
        float fz = item.Z / 100.0f;

        float r = fx * 3.2406f + fy * -1.5372f + fz * -0.4986f;
        float g = fx * -0.9689f + fy * 1.8758f + fz * 0.0415f;
        float b = fx * 0.0557f + fy * -0.2040f + fz * 1.0570f;

        // The inverse sRGB matrix gives linear values, encoded with exponent 1/2.4, with a linear
        // segment near zero.
        r = r > 0.0031308f ? 1.055f * Mathf.Pow(r, 0.4166666666666667f) - 0.055f : 12.92f * r;
        g = g > 0.0031308f ? 1.055f * Mathf.Pow(g, 0.4166666666666667f) - 0.055f : 12.92f * g;
        b = b > 0.0031308f ? 1.055f * Mathf.Pow(b, 0.4166666666666667f) - 0.055f : 12.92f * b;

        // Colours outside the sRGB gamut, common at high chroma, are clamped per channel, so the
        // hue may shift slightly.
        return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b));
    }

    static Color LabToRGB(ColorLab item)
    {
        float fy = (item.L + 16) / 116;
        float fx = item.A / 500 + fy;
        float fz = fy - item.B / 200;

        var wr = WhiteReference;

        float fx3 = fx * fx * fx;
        float fz3 = fz * fz * fz;

        var result = new ColorXyz
        {
            X = wr.X * (fx3 > Epsilon ? fx3 : (fx - 16.0f / 116.0f) / 7.787f),
            Y = wr.Y * (item.L > Kappa * Epsilon ? Mathf.Pow((item.L + 16) / 116, 3) : item.L / Kappa),
            Z = wr.Z * (fz3 > Epsilon ? fz3 : (fz - 16.0f / 116.0f) / 7.787f)
        };

        return XYZToRGB(result);
    }

    static Color LchToRGB(ColorLch item)
    {
        // Hue turns from degrees into a direction in the a-b plane, with chroma as its length.
        float radian = 2 * Mathf.PI * (item.H / 360);

        return LabToRGB(new ColorLab
        {
            L = item.L,
            A = Mathf.Cos(radian) * item.C,
            B = Mathf.Sin(radian) * item.C
        });
    }

    static float PivotRgb(float n)
    {
        return ((n > 0.04045f) ? Mathf.Pow((n + 0.055f) / 1.055f, 2.4f) : n / 12.92f) * 100.0f;
    }

    static float PivotXyz(float n)
    {
        // Values at or below Epsilon use the linear segment so the curve stays continuous near
        // black.
        return n > Epsilon ? CubicRoot(n) : (Kappa * n + 16) / 116;
    }

    static float CubicRoot(float n)
    {
        return Mathf.Pow(n, 1.0f / 3.0f);
    }

    static float XyzToDegrees(float value1, float value2)
    {
        return Mathf.Atan2(value1, value2) * (180.0f / Mathf.PI);
    }
}
