using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tints a button's Text and its optional Outline.
/// The outline keeps the alpha it had when this was constructed.
/// </summary>
public class SnappyButtonText {
    //fields
    Text text;
    Color tintColor;
    Color initialColor;
    Outline outline;
    float outlineAlpha;

    //constructor
    public SnappyButtonText(Text text, Color initialColor, Color tintColor, Outline outline = null) {
        this.text = text;
        this.initialColor = initialColor;
        this.tintColor = tintColor;
        this.outline = outline;
        // Only the outline's alpha is captured once; later tints copy the RGB of the chosen colour
        // but keep this alpha, so a half-transparent outline stays half-transparent.
        if (outline != null) {
            outlineAlpha = outline.effectColor.a;
        }
    }


    public void Tint(bool tint) {
        if (tint) {
            this.text.color = tintColor;
            if (outline != null) {
                Color outlineColor = tintColor;
                // With tintColor (1,0,0,1) and a stored alpha of 0.5, the outline becomes
                // (1,0,0,0.5).
                outlineColor.a = outlineAlpha;
                outline.effectColor = outlineColor;
            }
        } else {
            this.text.color = initialColor;
            if (outline != null) {
                // The untinted outline uses the RGB of initialColor, not whatever colour the
                // outline had at construction.
                Color outlineColor = initialColor;
                outlineColor.a = outlineAlpha;
                outline.effectColor = outlineColor;
            }
        }
    }
}
