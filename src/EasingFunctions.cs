using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Easing of a 0..1 ratio (t in, eased t out) and a helper to set a graphic's opacity.
/// </summary>
public static class EasingFunctions
{
    public static float QuadraticEaseInOut(float t)
    {
        return Ease.QuadEaseInOut(t, 0f, 1f, 1f);
    }

    public static float CubicEaseInOut(float t)
    {
        return Ease.CubicEaseInOut(t, 0f, 1f, 1f);
    }

    /// <summary>
    /// t to the given power: a slow start that speeds up (power 2 is quadratic).
    /// </summary>
    public static float EaseIn(float t, float power)
    {
        return Mathf.Pow(Mathf.Clamp01(t), power);
    }

    /// <summary>
    /// Sets graphic's alpha, keeping its colour.
    /// </summary>
    public static void ChangeAlpha(Graphic graphic, float alpha)
    {
        if (graphic == null)
            return;

        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }
}
