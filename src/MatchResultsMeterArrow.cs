using UnityEngine;

/// <summary>
/// Arrow beside a part's experience meter on the results screens. Open pops it in after the
/// meter's delay; the meter keeps it beside its headline.
/// </summary>
public class MatchResultsMeterArrow : MonoBehaviour
{
    public float openTime = 0.35f;
    // The arrow follows the headline, which appears half a second after the meter's delay.
    public float openFuse = 0.5f;

    private BasicTween scaleTween;

    public void Open(float delay)
    {
        gameObject.SetActive(true);
        scaleTween = new BasicTween(0f, 1f, openTime, Ease.ExpoEaseOut, delay + openFuse);
        transform.localScale = new Vector3(scaleTween.value, scaleTween.value, 1f);
        scaleTween.AddEventListener(EventDispatcher.COMPLETE, OnOpenComplete);
    }

    public void Close()
    {
        if (scaleTween != null)
        {
            scaleTween.RemoveEventListener(EventDispatcher.COMPLETE, OnOpenComplete);
            scaleTween = null;
        }
        gameObject.SetActive(false);
    }

    private void OnOpenComplete()
    {
        scaleTween.RemoveEventListener(EventDispatcher.COMPLETE, OnOpenComplete);
    }

    public void Update()
    {
        if (scaleTween != null)
        {
            float scale = scaleTween.Update();
            transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
