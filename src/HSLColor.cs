/*
 * Turns a Color into hue, saturation and luminosity and back; the public fields may be changed in
 * between. The constructor derives all three from the largest and smallest channels, and GetColor
 * clamps saturation and luminosity, wraps hue into 0..1, then builds each channel with
 * HueToChannel at hue offsets a third apart.
 */
using UnityEngine;

/// <summary>
/// A colour as hue, saturation and luminosity (each 0..1) plus alpha, to change its lightness or
/// saturation and turn it back into a Color.
/// </summary>
public class HSLColor
{
    public double Hue;
    public double Saturation;
    public double Luminosity;
    public double Alpha;

    public HSLColor(Color color)
    {
        double r = color.r;
        double g = color.g;
        double b = color.b;
        double max = System.Math.Max(r, System.Math.Max(g, b));
        double min = System.Math.Min(r, System.Math.Min(g, b));
        double delta = max - min;

        Alpha = color.a;
        Luminosity = (max + min) / 2.0;

        // Equal channels are a grey with no hue, and the steps below would divide by a zero delta.
        if (delta <= 0.0)
        {
            Hue = 0.0;
            Saturation = 0.0;
            return;
        }

        Saturation = Luminosity < 0.5 ? delta / (max + min) : delta / (2.0 - max - min);

        double hue;
        // The largest channel picks the hue sector: pure green (0,1,0) gives (0-0)/1+2 = 2, so Hue
        // = 2/6 = 1/3; adding 6 keeps reds leaning blue non-negative.
        if (max == r)
            hue = (g - b) / delta + (g < b ? 6.0 : 0.0);
        else if (max == g)
            hue = (b - r) / delta + 2.0;
        else
            hue = (r - g) / delta + 4.0;
        Hue = hue / 6.0;
    }

    public Color GetColor()
    {
        double s = Clamp01(Saturation);
        double l = Clamp01(Luminosity);

        if (s <= 0.0)
            return new Color((float)l, (float)l, (float)l, (float)Alpha);

        double q = l < 0.5 ? l * (1.0 + s) : l + s - l * s;
        double p = 2.0 * l - q;
        double h = Hue - System.Math.Floor(Hue);

        return new Color((float)HueToChannel(p, q, h + 1.0 / 3.0),
                         (float)HueToChannel(p, q, h),
                         (float)HueToChannel(p, q, h - 1.0 / 3.0),
                         (float)Alpha);
    }

    private static double HueToChannel(double p, double q, double t)
    {
        // The ±1/3 offsets can push t out of 0..1, so it wraps once.
        if (t < 0.0) t += 1.0;
        if (t > 1.0) t -= 1.0;
        if (t < 1.0 / 6.0) return p + (q - p) * 6.0 * t;
        if (t < 0.5) return q;
        if (t < 2.0 / 3.0) return p + (q - p) * (2.0 / 3.0 - t) * 6.0;
        return p;
    }

    private static double Clamp01(double value)
    {
        return value < 0.0 ? 0.0 : (value > 1.0 ? 1.0 : value);
    }
}
