using UnityEngine;

/// <summary>
/// Tweens the anchored position of the RectTransform on the same object from start to end.
/// </summary>
public class AnimateAnchoredPosition : AnimateProperty<Vector2>
{
    protected override void HandleValue(Vector2 newValue)
    {
        this.transform.GetComponent<RectTransform>().anchoredPosition = newValue;
    }

    protected override Vector2 InterpolateValue(Vector2 start, Vector2 end, float t)
    {
        return Interpolate(start, end, t);
    }
}
