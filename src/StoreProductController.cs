using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One product panel of the store: a part in a colour variant, a whole blade or an arena, with its
/// price. A tap offers it for purchase through StoreModel; a bought (or owned) product is disabled.
/// </summary>
public class StoreProductController : MonoBehaviour
{
    [SerializeField] private Text nameText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text priceText;
    [SerializeField] private Image thumbImage;
    [SerializeField] private GameObject priceContainer;
    [SerializeField] private GameObject ownedContainer;

    public float openTime = 0.35f;

    // The product; only one of the three is set by Init.
    [HideInInspector] public BladePart mainPart;
    [HideInInspector] public BladeConfiguration bladeConfiguration;
    [HideInInspector] public ArenaDesc arenaDesc;

    private int variant;
    private int price;
    private bool disabled;
    private BasicTween openTween;

    public int Price
    {
        get
        {
            return price;
        }
    }

    public bool IsDisabled
    {
        get
        {
            return disabled;
        }
    }

    /// <summary>
    /// A part in the given variant; cost 0 means the player owns it already.
    /// </summary>
    public void Init(BladePart part, int variant, int cost)
    {
        // The panel holds its own (hidden) object of the part in this variant, so the part it
        // offers, and the id the store unlocks from it (GetBladePartId), is that variant.
        BladePartId id = part.GetBladePartId();
        id = new BladePartId(id.ObjectName, variant, id.PartType);
        GameObject partObject = id.PartType == BladeManager.BladePartType.TOP ? BladeManager.Instance.GetBladeTopObj(id)
            : id.PartType == BladeManager.BladePartType.MIDDLE ? BladeManager.Instance.GetBladeMiddleObj(id)
            : BladeManager.Instance.GetBladeBottomObj(id);
        partObject.SetActive(false);
        partObject.transform.SetParent(transform, false);
        mainPart = partObject.GetComponent<BladePart>();
        this.variant = variant;
        nameText.text = part.PartName.ToUpper();
        descriptionText.text = string.IsNullOrEmpty(part.AliasName) ? string.Empty : part.AliasName.ToUpper();
        thumbImage.color = part.GetSwatchColor(variant);
        SetPrice(cost);
    }

    /// <summary>
    /// A whole blade; its thumbnail is the configuration's rendered thumb when there is one.
    /// </summary>
    public void Init(BladeConfiguration configuration, int variant, int cost)
    {
        bladeConfiguration = configuration;
        this.variant = variant;
        nameText.text = configuration.Layer != null ? configuration.Layer.PartName.ToUpper() : configuration.ProjectNumItemName;
        descriptionText.text = configuration.Disk != null && configuration.Driver != null
            ? (configuration.Disk.PartName + " | " + configuration.Driver.PartName).ToUpper()
            : string.Empty;
        Texture2D thumb = BladeThumbManager.Instance.LoadConfigThumb(configuration.Id);
        if (thumb != null)
        {
            thumbImage.sprite = Sprite.Create(thumb, new Rect(0, 0, thumb.width, thumb.height), new Vector2(0.5f, 0.5f));
        }
        SetPrice(cost);
    }

    public void Init(ArenaDesc arena, int variant, int cost)
    {
        arenaDesc = arena;
        this.variant = variant;
        nameText.text = arena.ArenaName.ToUpper();
        descriptionText.text = string.Empty;
        thumbImage.sprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + arena.Thumbnail);
        SetPrice(cost);
    }

    public void Open(float delay)
    {
        gameObject.SetActive(true);
        openTween = new BasicTween(0.1f, 1f, openTime, Ease.ExpoEaseOut, delay);
        transform.localScale = new Vector3(openTween.value, openTween.value, 1f);
    }

    public void Close()
    {
        openTween = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The product is bought: it shows as owned and can't be offered again.
    /// </summary>
    public void Disable()
    {
        SetPrice(0);
    }

    public void Kill()
    {
        openTween = null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Tap on the panel: offers the product unless it is owned.
    /// </summary>
    public void OnClick()
    {
        if (disabled)
        {
            return;
        }
        if (arenaDesc != null)
        {
            StoreModel.Instance.SelectArena(arenaDesc, price);
        }
        else if (bladeConfiguration != null)
        {
            StoreModel.Instance.SelectConfiguration(bladeConfiguration, price);
        }
        else if (mainPart != null)
        {
            StoreModel.Instance.SelectPart(mainPart, variant, price);
        }
    }

    public void Update()
    {
        if (openTween != null)
        {
            float scale = openTween.Update();
            transform.localScale = new Vector3(scale, scale, 1f);
        }
    }

    private void SetPrice(int cost)
    {
        price = cost;
        disabled = cost <= 0;
        priceText.text = cost.ToString("#,##0");
        priceContainer.SetActive(!disabled);
        ownedContainer.SetActive(disabled);
    }
}
