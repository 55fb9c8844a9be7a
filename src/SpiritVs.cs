/*
 * Effect that shows a spirit thumbnail inside a border sprite and can fade both to black over a
 * chosen time. It darkens them by scaling RGB, and alpha stays 1.
 */
using UnityEngine;

public class SpiritVs : Effect
{
    public SpriteRenderer spiritImage;

    SpriteRenderer border;

    float fadeTime = 0;
    float fadeProgress = 0;

    public void SetId(string spiritId)
    {
        // The thumbnail is loaded as a UI Image resource and only its sprite is used. If the
        // resource is missing, the sprite is cleared.
        UnityEngine.UI.Image spiritThumb = Resources.Load<UnityEngine.UI.Image>("UI/SpiritThumbs/" + spiritId);

        spiritImage.sprite = spiritThumb == null ? null : spiritThumb.sprite;
    }

    public override void Initialize()
    {
        fadeTime = 0;
        fadeProgress = 0;

        // The border must be cached before SetAlpha runs, because SetAlpha uses it.
        border = GetComponent<SpriteRenderer>();
        SetAlpha(1);

        base.Initialize();
    }

    public void FadeOut(float time)
    {
        // Progress is not reset here, so a second call continues from the time already elapsed.
        fadeTime = time;
    }

    void SetAlpha(float value)
    {
        border.color = new Color(value, value, value);
        spiritImage.color = new Color(value, value, value);
    }

    protected override void OnUpdate()
    {
        // A fadeTime of 0 means no fade. For example, after FadeOut(0.5) and 0.25s, brightness is
        // 1 - 0.5 = 0.5.
        if (fadeTime > 0 && fadeProgress < fadeTime)
        {
            fadeProgress += Time.deltaTime;

            SetAlpha(1 - Mathf.Clamp01(fadeProgress / fadeTime));
        }
    }
}
