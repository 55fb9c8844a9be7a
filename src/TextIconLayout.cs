/*
 * Centres an icon and text side by side and sizes an optional backing behind them, in edit mode as
 * well. It redoes the layout only when the combined width changes.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class TextIconLayout: MonoBehaviour
{
    public RectTransform textRect;
    public RectTransform iconRect;
    public RectTransform backingRect;

    public float spacing = 10;
    public float backingBleed = 10;

    private float _width;

    public void Update()
    {
        float iconWidth = iconRect.rect.width;
        float textWidth = textRect.rect.width;

        float totalWidth = iconWidth + spacing + textWidth;

        // Positions are centres. Icon 40, spacing 10 and text 100 give a total of 150, with the
        // icon at -55 and the text at 25.
        float iconX = -totalWidth/2 + iconWidth/2;
        float textX = iconX + iconWidth/2 + spacing + textWidth/2;

        if(_width == totalWidth)
        {
            return;
        }

        iconRect.transform.localPosition = new Vector3(iconX, iconRect.transform.localPosition.y, 0);
        textRect.transform.localPosition = new Vector3(textX, textRect.transform.localPosition.y, 0);

        if(backingRect != null)
        {
            // The bleed is added on both sides of the backing.
            backingRect.sizeDelta = new Vector2(totalWidth + backingBleed * 2, backingRect.rect.height);
        }

        _width = totalWidth;
    }
}
