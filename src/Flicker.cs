using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes a UI element flicker: every frame its opacity (its CanvasGroup's alpha, or else its
/// Graphic's colour alpha) is set to a noisy value between MinValue and MaxValue. Seed offsets the
/// noise so that elements side by side flicker differently. MinValue = MaxValue holds it steady.
/// </summary>
public class Flicker : MonoBehaviour
{
    public float MinValue = 0.0f;
    public float MaxValue = 1.0f;
    public float Seed = 0.0f;
    // Noise cycles per second.
    public float Speed = 12.0f;

    private CanvasGroup mCanvasGroup;
    private Graphic mGraphic;
    private float mTime;

    void Awake()
    {
        mCanvasGroup = GetComponent<CanvasGroup>();
        if (mCanvasGroup == null)
            mGraphic = GetComponent<Graphic>();
    }

    void Update()
    {
        mTime += Time.deltaTime;

        float noise = Mathf.PerlinNoise(Seed, mTime * Speed);
        float value = Mathf.Lerp(MinValue, MaxValue, Mathf.Clamp01(noise));

        if (mCanvasGroup != null)
        {
            mCanvasGroup.alpha = value;
        }
        else if (mGraphic != null)
        {
            Color color = mGraphic.color;
            color.a = value;
            mGraphic.color = color;
        }
    }
}
