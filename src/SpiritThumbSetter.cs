/*
 * Keeps a UI Image showing the spirit thumbnail of the top part of the local blade (Player 1) or
 * the remote blade (Player 2). Each frame it compares the icon name with the last one it applied,
 * and it reloads the sprite from Resources only when the name changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiritThumbSetter : MonoBehaviour
{
    private Image image;
    private bool initialized;

    private string lastIconName;
    public int Player = 1;

    void Start()
    {
        Initialize();
    }

    void OnEnable()
    {
        Initialize();
    }

    void Initialize()
    {
        // The Image is cached once, even though Initialize runs from both OnEnable and Start.
        if (!initialized)
        {
            image = GetComponent<Image>();
            initialized = true;
        }

        // Clearing the cached name makes the Update call below reload the icon whenever the
        // current name is not null.
        lastIconName = null;

        image.sprite = null;
        Update();
    }

    SelroTor GetBlade()
    {
        // Any Player value other than 1 or 2 gives no blade, so no icon name.
        if (Player == 1)
            return BladeManager.Instance.GetLocalBlade();
        else if (Player == 2)
            return BladeManager.Instance.GetRemoteBlade();
        else
            return null;
    }

    string GetIconName()
    {
        SelroTor currentBlade = GetBlade();
        if (currentBlade == null)
            return null;

        return currentBlade.Top.SpiritThumb;
    }

    void Update()
    {
        string currentIconName = GetIconName();

        if (currentIconName != lastIconName)
        {
            lastIconName = currentIconName;

            // An Image asset is loaded and its sprite used. If nothing is found, the image is made
            // fully transparent instead of showing an empty white box.
            Image iconImage = Resources.Load<Image>("UI/SpiritThumbs/" + currentIconName);
            image.sprite = iconImage == null ? null : iconImage.sprite;
            image.color = iconImage == null ? new Color(0, 0, 0, 0) : new Color(1, 1, 1, 1);
        }
    }
}
