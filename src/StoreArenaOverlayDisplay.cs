/*
 * Shows one arena as a store overlay: its thumbnail and shortened name, and a scale animation when
 * it is bought. Init fills the view, and Open and Close toggle the object and the isOpen flag.
 * Purchase starts a tween that Update applies each frame to the product and glow containers.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreArenaOverlayDisplay : MonoBehaviour
{
    [SerializeField] private GameObject productContainer;
    [SerializeField] private Image arenaImage;
    [SerializeField] private Text arenaNameText;
    [SerializeField] private Text arenaDescriptionText;
    [SerializeField] private GameObject glowContainer;

    [HideInInspector]
    public bool isOpen = false;

    private BasicTween purchaseScaleTween = null;

    public void Init(ArenaDesc arena)
    {
        // The sprite is loaded by name from Resources under UI/ArenaIcons/Thumbs.
        arenaImage.sprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + arena.Thumbnail);

        string a = arena.ArenaName.ToUpper();
        // E.g. "Tower Beystadium" becomes "TOWER BEYSTADIUM", then "TOWER".
        a = a.Replace(" BEYSTADIUM", string.Empty);
        arenaNameText.text = a;
    }

    public void Open()
    {
        gameObject.SetActive(true);
        isOpen = true;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        // Drops any running tween, so a reopened overlay does not resume it.
        purchaseScaleTween = null;
        isOpen = false;
    }

    public void Update()
    {
        if (purchaseScaleTween != null)
        {
            // Runs only after Purchase, and scales both containers alike from the tween's value.
            float scale = purchaseScaleTween.Update();
            productContainer.transform.localScale = new Vector3(scale, scale, 1);
            glowContainer.transform.localScale = new Vector3(scale, scale, 1);
        }
    }

    public void Purchase()
    {
        purchaseScaleTween = new BasicTween(0.3f, 1, 0.5f, Ease.ExpoEaseOut);
        productContainer.transform.localScale = new Vector3(purchaseScaleTween.value, purchaseScaleTween.value, 1);
        glowContainer.transform.localScale = new Vector3(purchaseScaleTween.value, purchaseScaleTween.value, 1);
    }
}
