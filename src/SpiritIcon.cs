/*
 * Shows a spirit thumbnail whose sprite is loaded from Resources whenever iconName changes, hiding
 * the image when nothing is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiritIcon : MonoBehaviour
{
    public Image target;
    public string iconName;

    private string lastIconName;
    private Color originalColor;

    void Start()
    {
        // Keeps the designed colour, then hides the image until a sprite loads.
        originalColor = target.color;
        target.color = Color.clear;
    }

    void Update()
    {
        if (iconName != lastIconName)
        {
            lastIconName = iconName;

            // The resource is loaded as an Image component and its sprite is taken; a missing
            // resource clears the sprite and makes the image transparent.
            var sprite = Resources.Load<Image>("UI/SpiritThumbs/" + iconName);
            target.sprite = sprite == null ? null : sprite.sprite;
            target.color = sprite == null ? Color.clear : originalColor;
        }
    }
}
