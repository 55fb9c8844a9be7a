/*
 * Places an icon and a label side by side, centred as a group, each frame, and stores the group
 * width. A parent row then spaces buttons by reading Width and XPosition.
 */
using UnityEngine;

public class HomeUINavButton : MonoBehaviour
{
    public RectTransform TextRect;
    public RectTransform IconRect;
    public RectTransform HitRect;
    public RectTransform ContainerRect;
    protected float _containerWidth;
    protected float spacing = 10f;

    public HomeUINavButton ()
    {
    }

    public void Update ()
    {
        var iconWidth = this.IconRect.rect.width;
        var textWidth = this.TextRect.rect.width;
        var groupWidth = iconWidth + textWidth + this.spacing;
        // Example: icon 40, text 100 and spacing 10 give a group of 150. The icon sits at x -55
        // and the text at 25, so the group spans -75 to 75.
        this.IconRect.anchoredPosition = new Vector2(-groupWidth / 2f + iconWidth / 2f, 5f);
        this.TextRect.anchoredPosition = new Vector2(this.IconRect.anchoredPosition.x + iconWidth / 2f + this.spacing + textWidth / 2f, 0f);
        this.HitRect.sizeDelta = new Vector2(groupWidth, 80f);
        this._containerWidth = groupWidth;
    }

    public virtual float Width { get {
            return this._containerWidth;
        }
    }

    public virtual float XPosition { get {
            return this.ContainerRect.anchoredPosition.x;
        }
    }
}
