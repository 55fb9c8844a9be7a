using UnityEngine;

/// <summary>
/// Layered Perlin noise (fractal Brownian motion) for natural flicker, e.g. lights powering up.
/// </summary>
public static class FractionalBrownianMotion
{
    /// <summary>
    /// Sums octaves of Perlin noise at (x, y): each octave has lacunarity times the frequency and
    /// persistence times the amplitude of the one before. normalize divides by the total amplitude
    /// (giving 0..1); ridged folds each octave around its middle (1 - |2n - 1|), which keeps the
    /// value mostly high with sharp dips, like a light flickering on; the result is then raised to
    /// exponent. Always within 0..1.
    /// </summary>
    public static float Sample(float x, float y, float frequency, int octaves, float persistence, float lacunarity, bool normalize, bool ridged, float exponent)
    {
        float sum = 0.0f;
        float amplitude = 1.0f;
        float totalAmplitude = 0.0f;
        float currentFrequency = frequency;

        for (int i = 0; i < octaves; i++)
        {
            float noise = Mathf.PerlinNoise(x * currentFrequency, y * currentFrequency);
            if (ridged)
                noise = 1.0f - Mathf.Abs(noise * 2.0f - 1.0f);

            sum += noise * amplitude;
            totalAmplitude += amplitude;

            amplitude *= persistence;
            currentFrequency *= lacunarity;
        }

        if (normalize && totalAmplitude > 0.0f)
            sum /= totalAmplitude;

        sum = Mathf.Clamp01(sum);
        if (exponent != 1.0f)
            sum = Mathf.Pow(sum, exponent);

        return sum;
    }
}
