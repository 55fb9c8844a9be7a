using UnityEngine;

/// <summary>
/// The store's purchase flow. Mode is "overview" while the products are shown and "confirmation"
/// while one is offered for purchase; every assignment raises "change". A chosen product fills
/// price and one of arenaDesc, bladeConfiguration or purchasedPart (with confirmBlade, the blade to
/// show for it). Purchase raises "purchaseMade" only when the player's coins cover the price; the
/// store dialog then takes the coins and unlocks the product.
/// </summary>
public class StoreModel : EventDispatcher
{
    public const string MODE_OVERVIEW = "overview";
    public const string MODE_CONFIRMATION = "confirmation";
    public const string PURCHASE_MADE = "purchaseMade";

    private static StoreModel s_Instance;
    public static StoreModel Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new StoreModel();
            }
            return s_Instance;
        }
    }

    private string mMode = MODE_OVERVIEW;

    // The product on offer; only one of the three is set.
    public ArenaDesc arenaDesc;
    public BladeConfiguration bladeConfiguration;
    public BladePart purchasedPart;
    // The blade shown for a blade or a part (null for an arena).
    public GameObject confirmBlade;
    public int price;

    /// <summary>
    /// Raised on every assignment, so re-entering the store in "overview" opens the products again.
    /// </summary>
    public string Mode
    {
        get
        {
            return mMode;
        }
        set
        {
            mMode = value;
            DispatchEvent(CHANGE);
        }
    }

    public bool CanAfford
    {
        get
        {
            return PlayerSaveDataManager.Instance.GetNumPoints() >= price;
        }
    }

    /// <summary>
    /// Offers a part (in its variant) for purchase. The blade shown is the player's current blade
    /// with this part in place.
    /// </summary>
    public void SelectPart(BladePart part, int variant, int cost)
    {
        ClearSelection();
        purchasedPart = part;
        price = cost;

        BladePartId partId = part.GetBladePartId();
        partId = new BladePartId(partId.ObjectName, variant, partId.PartType);
        BladeDescription current = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
        BladePartId top = current != null ? current.Top : null;
        BladePartId middle = current != null ? current.Middle : null;
        BladePartId bottom = current != null ? current.Bottom : null;
        switch (partId.PartType)
        {
            case BladeManager.BladePartType.TOP:
                top = partId;
                break;
            case BladeManager.BladePartType.MIDDLE:
                middle = partId;
                break;
            case BladeManager.BladePartType.BOTTOM:
                bottom = partId;
                break;
        }
        confirmBlade = BuildBlade(top, middle, bottom);
        Mode = MODE_CONFIRMATION;
    }

    /// <summary>
    /// Offers a whole blade for purchase.
    /// </summary>
    public void SelectConfiguration(BladeConfiguration configuration, int cost)
    {
        ClearSelection();
        bladeConfiguration = configuration;
        price = cost;
        confirmBlade = BuildBlade(configuration.GetTopPartId(), configuration.GetMiddlePartId(), configuration.GetBottomPartId());
        Mode = MODE_CONFIRMATION;
    }

    /// <summary>
    /// Offers an arena for purchase.
    /// </summary>
    public void SelectArena(ArenaDesc arena, int cost)
    {
        ClearSelection();
        arenaDesc = arena;
        price = cost;
        Mode = MODE_CONFIRMATION;
    }

    /// <summary>
    /// Buys the product on offer. Refused (false, nothing raised) when nothing is on offer or the
    /// player's coins don't cover the price.
    /// </summary>
    public bool Purchase()
    {
        if (arenaDesc == null && bladeConfiguration == null && purchasedPart == null)
        {
            return false;
        }
        if (!CanAfford)
        {
            return false;
        }
        DispatchEvent(PURCHASE_MADE);
        return true;
    }

    /// <summary>
    /// Forgets the product on offer and drops the blade made to show it.
    /// </summary>
    public void ClearSelection()
    {
        if (confirmBlade != null)
        {
            Object.Destroy(confirmBlade);
        }
        confirmBlade = null;
        arenaDesc = null;
        bladeConfiguration = null;
        purchasedPart = null;
        price = 0;
    }

    /// <summary>
    /// A blade of three part objects, as children 0, 1 and 2 (layer, disk, driver) of one root.
    /// </summary>
    private static GameObject BuildBlade(BladePartId top, BladePartId middle, BladePartId bottom)
    {
        if (ReferenceEquals(top, null) || ReferenceEquals(middle, null) || ReferenceEquals(bottom, null))
        {
            return null;
        }
        GameObject blade = new GameObject("StoreBlade");
        GameObject layer = BladeManager.Instance.GetBladeTopObj(top);
        GameObject disk = BladeManager.Instance.GetBladeMiddleObj(middle);
        GameObject driver = BladeManager.Instance.GetBladeBottomObj(bottom);
        if (layer == null || disk == null || driver == null)
        {
            Object.Destroy(blade);
            return null;
        }
        layer.transform.SetParent(blade.transform, false);
        disk.transform.SetParent(blade.transform, false);
        driver.transform.SetParent(blade.transform, false);
        blade.SetActive(false);
        return blade;
    }
}
