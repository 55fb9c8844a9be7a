/*
 * Maps elapsed time to an eased value between a start and an end, for callers that step t from 0
 * to d themselves. Every method is static and keeps no state; the only value they share is the
 * k_Back constant. Each curve comes in In, Out and InOut forms. InOut forms split the duration
 * into two halves, and the bounce curves are all built from BounceEaseOut. Only the Expo and
 * Elastic curves check t against the ends; a d of zero divides by zero.
 */
using UnityEngine;

/// <summary>
/// The easing curves, all of the EaseFuntion shape (t = time, b = start, c = change, d = duration):
/// at t = 0 they give b and at t = d they give b + c.
/// </summary>
public static class Ease
{
    public static float Linear(float t, float b, float c, float d)
    {
        // Example: t = 1, b = 0, c = 10, d = 4 gives 2.5.
        return c * t / d + b;
    }

    public static float QuadEaseIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t + b;
    }

    public static float QuadEaseOut(float t, float b, float c, float d)
    {
        t /= d;
        return -c * t * (t - 2f) + b;
    }

    public static float QuadEaseInOut(float t, float b, float c, float d)
    {
        // Rescales t so that half the duration equals 1. At t = d/2 the second branch gets t = 0
        // and returns b + c/2, so the two halves meet.
        t /= d / 2f;
        if (t < 1f) return c / 2f * t * t + b;
        t -= 1f;
        return -c / 2f * (t * (t - 2f) - 1f) + b;
    }

    public static float CubicEaseIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t + b;
    }

    public static float CubicEaseOut(float t, float b, float c, float d)
    {
        // Shifts t to run from -1 to 0, so t³ + 1 rises from 0 to 1.
        t = t / d - 1f;
        return c * (t * t * t + 1f) + b;
    }

    public static float CubicEaseInOut(float t, float b, float c, float d)
    {
        t /= d / 2f;
        if (t < 1f) return c / 2f * t * t * t + b;
        // Shifting by 2 makes the second half's t run from -1 to 0, the same range CubicEaseOut
        // uses.
        t -= 2f;
        return c / 2f * (t * t * t + 2f) + b;
    }

    public static float QuartEaseIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t * t + b;
    }

    public static float QuartEaseOut(float t, float b, float c, float d)
    {
        t = t / d - 1f;
        return -c * (t * t * t * t - 1f) + b;
    }

    public static float QuartEaseInOut(float t, float b, float c, float d)
    {
        t /= d / 2f;
        if (t < 1f) return c / 2f * t * t * t * t + b;
        t -= 2f;
        return -c / 2f * (t * t * t * t - 2f) + b;
    }

    public static float QuintEaseIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t * t * t + b;
    }

    public static float QuintEaseOut(float t, float b, float c, float d)
    {
        t = t / d - 1f;
        return c * (t * t * t * t * t + 1f) + b;
    }

    public static float QuintEaseInOut(float t, float b, float c, float d)
    {
        t /= d / 2f;
        if (t < 1f) return c / 2f * t * t * t * t * t + b;
        t -= 2f;
        return c / 2f * (t * t * t * t * t + 2f) + b;
    }

    public static float SineEaseIn(float t, float b, float c, float d)
    {
        // The cosine falls from 1 to 0 over a quarter turn, so -c·cos + c rises from 0 to c.
        return -c * Mathf.Cos(t / d * (Mathf.PI / 2f)) + c + b;
    }

    public static float SineEaseOut(float t, float b, float c, float d)
    {
        return c * Mathf.Sin(t / d * (Mathf.PI / 2f)) + b;
    }

    public static float SineEaseInOut(float t, float b, float c, float d)
    {
        return -c / 2f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
    }

    public static float ExpoEaseIn(float t, float b, float c, float d)
    {
        // The guard is needed because 2^-10 is not zero. Without it, t = 0 would give b + c/1024.
        return t <= 0f ? b : c * Mathf.Pow(2f, 10f * (t / d - 1f)) + b;
    }

    public static float ExpoEaseOut(float t, float b, float c, float d)
    {
        // Without this guard, t = d would stop at b + c·(1 − 1/1024) instead of reaching b + c.
        return t >= d ? b + c : c * (-Mathf.Pow(2f, -10f * t / d) + 1f) + b;
    }

    public static float ExpoEaseInOut(float t, float b, float c, float d)
    {
        if (t <= 0f) return b;
        if (t >= d) return b + c;
        t /= d / 2f;
        if (t < 1f) return c / 2f * Mathf.Pow(2f, 10f * (t - 1f)) + b;
        t -= 1f;
        return c / 2f * (-Mathf.Pow(2f, -10f * t) + 2f) + b;
    }

    // Overshoot of the back curves.
    private const float k_Back = 1.70158f;

    public static float BackEaseIn(float t, float b, float c, float d)
    {
        t /= d;
        // Dips below b before it rises. At t/d = 0.5 it gives about b − 0.088c.
        return c * t * t * ((k_Back + 1f) * t - k_Back) + b;
    }

    public static float BackEaseOut(float t, float b, float c, float d)
    {
        t = t / d - 1f;
        return c * (t * t * ((k_Back + 1f) * t + k_Back) + 1f) + b;
    }

    public static float BackEaseInOut(float t, float b, float c, float d)
    {
        float s = k_Back * 1.525f;
        t /= d / 2f;
        if (t < 1f) return c / 2f * (t * t * ((s + 1f) * t - s)) + b;
        t -= 2f;
        return c / 2f * (t * t * ((s + 1f) * t + s) + 2f) + b;
    }

    public static float ElasticEaseIn(float t, float b, float c, float d)
    {
        if (t <= 0f) return b;
        t /= d;
        if (t >= 1f) return b + c;
        // p divides the sine's argument, so it is the oscillation period in time units, and s
        // shifts the phase by a quarter of p. After t −= 1, the 2^(10t) amplitude grows toward 1
        // at the end.
        float p = d * 0.3f;
        float s = p / 4f;
        t -= 1f;
        return -(c * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p)) + b;
    }

    public static float ElasticEaseOut(float t, float b, float c, float d)
    {
        if (t <= 0f) return b;
        t /= d;
        if (t >= 1f) return b + c;
        float p = d * 0.3f;
        float s = p / 4f;
        return c * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p) + c + b;
    }

    public static float ElasticEaseInOut(float t, float b, float c, float d)
    {
        if (t <= 0f) return b;
        t /= d / 2f;
        if (t >= 2f) return b + c;
        // The in-out curve uses a period 1.5 times longer than the single-sided curves.
        float p = d * (0.3f * 1.5f);
        float s = p / 4f;
        t -= 1f;
        if (t < 0f)
            return -0.5f * (c * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p)) + b;
        return c * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p) * 0.5f + c + b;
    }

    public static float BounceEaseOut(float t, float b, float c, float d)
    {
        t /= d;
        // Uses four parabolic arcs, split at 1/2.75, 2/2.75 and 2.5/2.75. Each later arc is
        // re-centred on its midpoint and lifted nearer to c. Example: t/d = 0.5 falls in the
        // second arc, giving about 0.766c.
        if (t < 1f / 2.75f)
            return c * (7.5625f * t * t) + b;
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return c * (7.5625f * t * t + 0.75f) + b;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return c * (7.5625f * t * t + 0.9375f) + b;
        }
        t -= 2.625f / 2.75f;
        return c * (7.5625f * t * t + 0.984375f) + b;
    }

    public static float BounceEaseIn(float t, float b, float c, float d)
    {
        // Mirrors BounceEaseOut in both time and value, so the bounces happen near the start.
        return c - BounceEaseOut(d - t, 0f, c, d) + b;
    }

    public static float BounceEaseInOut(float t, float b, float c, float d)
    {
        // Each half runs a full-duration bounce at double speed, scaled by half. The second half
        // is lifted by c/2 so it continues from where the first half ends.
        if (t < d / 2f)
            return BounceEaseIn(t * 2f, 0f, c, d) * 0.5f + b;
        return BounceEaseOut(t * 2f - d, 0f, c, d) * 0.5f + c * 0.5f + b;
    }
}
