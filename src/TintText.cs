/*
 * Switches a Text, and optionally its Outline, between an initial and a tint color. The
 * constructor records the outline's starting alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class TintText {
    Text text;
    Color tintColor;
    Color initialColor;
    Outline outline;
    float outlineAlpha;

    public TintText(Text text, Color initialColor, Color tintColor, Outline outline = null)
    {
        this.text = text;
        this.initialColor = initialColor;
        this.tintColor = tintColor;
        this.outline = outline;
        if (this.outline != null) outlineAlpha = outline.effectColor.a;
    }

    public void Tint(bool tint)
    {
        if (tint)
        {
            text.color = tintColor;
            if (outline != null)
            {
                // Outline takes the chosen color's RGB but keeps its original alpha, so its
                // opacity never changes.
                Color tempColor = tintColor;
                tempColor.a = outlineAlpha;
                outline.effectColor = tempColor;
            }
        } else
        {
            text.color = initialColor;
            if (outline != null)
            {
                Color tempColor = initialColor;
                tempColor.a = outlineAlpha;
                outline.effectColor = tempColor;
            }
        }
    }
}
