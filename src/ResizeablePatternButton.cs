/*
 * Every frame, centres an icon and label side by side and widens the backing, outline and mask
 * rects to fit them.
 */
using UnityEngine;

public class ResizeablePatternButton : MonoBehaviour
{
	[SerializeField]
	private GameObject label;

	[SerializeField]
    private GameObject icon;

    [SerializeField]
    private GameObject sheen;

    [SerializeField]
    private RectTransform outlineRect;

    [SerializeField]
    private RectTransform backingRect;

    [SerializeField]
    private RectTransform maskRect;

    [SerializeField]
    private GameObject maskGraphic;

    public float maskBuffer;
    public float outlineBuffer;

    private void Update()
    {
        // resize
        float iconWidth = icon.GetComponent<RectTransform>().sizeDelta.x;
        float labelWidth = label.GetComponent<RectTransform>().sizeDelta.x;
        float spacing = 10;
        // Content width is icon + label + 10. For example, icon 40 and label 150 give 200, placing
        // the icon at -100 and the label at -100 + 40 + 10 = -50.
        float totalContentWidth = iconWidth + labelWidth + spacing;

        icon.transform.localPosition = new Vector3(-totalContentWidth/2, 0, 0);
        label.transform.localPosition = new Vector3(icon.transform.localPosition.x + iconWidth +spacing, 0, 0);

        float backingBleed = 64;
        // The backing adds a fixed 64 units of bleed. The outline and mask are then inset from the
        // backing width by their own buffers.
        float totalWidth = totalContentWidth + backingBleed;
        backingRect.sizeDelta = new Vector2(totalWidth, backingRect.sizeDelta.y);

        outlineRect.sizeDelta = new Vector2(backingRect.sizeDelta.x - outlineBuffer, outlineRect.sizeDelta.y);
        maskRect.sizeDelta = new Vector2(backingRect.sizeDelta.x - maskBuffer, maskRect.sizeDelta.y);
    }
}
