using UnityEngine;

/// <summary>
/// Tweens the alpha of the CanvasGroup on the same object from start to end.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class AnimateAlpha : AnimateProperty<float>
{
    public AnimateAlpha()
    {
        start = 0f;
        end = 1f;
    }

    CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    protected override void HandleValue(float newValue)
    {
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = newValue;
    }

    protected override float InterpolateValue(float start, float end, float t)
    {
        return Interpolate(start, end, t);
    }
}
