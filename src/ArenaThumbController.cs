/*
 * Shows one arena in the selection strip. Init loads its sprite from Resources by thumbnail name,
 * gives it a private copy of the desaturating material, and greys out locked arenas with a lock
 * icon. Update, run at Init and each frame, shrinks, raises, fades and darkens the thumb as it
 * moves off centre.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ArenaThumbController : MonoBehaviour
{
    public Image Thumb;
    public Material DesaturatedSpriteMaterial;
    public CanvasGroup Alpha;
    public GameObject LockIcon;

    private Material mat;
    private ArenaDesc desc;
    private Color SelectedColor = Color.white;

    public void Init(ArenaDesc desc)
    {
        this.desc = desc;
        // A per-thumb copy, so setting _Saturation changes only this thumb.
        this.mat = new Material(DesaturatedSpriteMaterial);

        Sprite thumbSprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + desc.Thumbnail);

        this.Thumb.sprite = thumbSprite;
        this.Thumb.material = this.mat;

        if (desc.Prefab == "ArenaColossus")
        {
            Thumb.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        if (!PlayerSaveDataManager.Instance.IsArenaUnlocked(desc.Id))
        {
            this.Thumb.material.SetFloat("_Saturation", 0);
            // Gray as the base colour dims a locked thumb even at centre.
            SelectedColor = Color.gray;
            LockIcon.SetActive(true);
        }
        else
        {
            this.Thumb.material.SetFloat("_Saturation", 1);
            LockIcon.SetActive(false);
        }

        Update();
    }

    public void Update()
    {
        // Both fades are 0 at centre; distFade reaches 1 at 700 units and colorFade at 500. At 350
        // units the scale is 0.425, y 37.5, alpha 0.9 and colorFade 0.7.
        float distFade = Mathf.Min(Mathf.Abs(DistaceFromCenter() / 700f), 1);
        float colorFade = Mathf.Min(Mathf.Abs(DistaceFromCenter() / 500f), 1);

        float scaleVal = Mathf.Lerp(0.5f, 0.35f, distFade);
        float yVal = Mathf.Lerp(0.0f, 75, distFade);
        float alpha = Mathf.Lerp(1.0f, 0.8f, distFade);

        Color blendedColor = Color.Lerp(SelectedColor, Color.black, colorFade);

        this.transform.localScale = new Vector3(scaleVal, scaleVal, 1);
        // Keeps x, which ArenaSelectController sets.
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, yVal, 0);
        this.Alpha.alpha = alpha;
        this.Thumb.color = blendedColor;
    }

    public float DistaceFromCenter()
    {
        // Parent x plus own x, which is 0 when the thumb is centred.
        return this.transform.parent.localPosition.x + this.transform.localPosition.x;
    }

    public ArenaDesc Description
    {
        get
        {
            return desc;
        }
    }

    public string ArenaName
    {
        get
        {
            return desc.ArenaName;
        }
    }
}
