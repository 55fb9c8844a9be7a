using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overlay offering one store product: the blade (spinning) or the arena, the price and the buy
/// button. A purchase the player's coins don't cover is refused and says so. After a purchase the
/// product plays its purchase animation and Continue returns the store to its overview.
/// </summary>
public class StoreConfirmation : MonoBehaviour
{
    [SerializeField] private StoreBladeOverlayDisplay bladeDisplay;
    [SerializeField] private StoreArenaOverlayDisplay arenaDisplay;
    [SerializeField] private Text priceText;
    [SerializeField] private GameObject purchaseButton;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject insufficientFunds;

    private bool _open;

    public bool IsOpen
    {
        get
        {
            return _open;
        }
    }

    public void Open(GameObject blade, BladeConfiguration configuration, ArenaDesc arena, int price)
    {
        gameObject.SetActive(true);
        _open = true;

        if (arena != null)
        {
            bladeDisplay.Close();
            arenaDisplay.Init(arena);
            arenaDisplay.Open();
        }
        else
        {
            arenaDisplay.Close();
            if (blade != null)
            {
                bladeDisplay.Init(blade);
                if (configuration != null && configuration.OverrideBladeType != Ability.AbilityType.NONE)
                {
                    bladeDisplay.OverrideBladeType(configuration.OverrideBladeType);
                }
                bladeDisplay.Open();
            }
            else
            {
                bladeDisplay.Close();
            }
        }

        priceText.text = price.ToString("#,##0");
        purchaseButton.SetActive(true);
        continueButton.SetActive(false);
        insufficientFunds.SetActive(false);
    }

    public void Close()
    {
        bladeDisplay.Close();
        arenaDisplay.Close();
        gameObject.SetActive(false);
        _open = false;
    }

    /// <summary>
    /// Buy button.
    /// </summary>
    public void OnPurchaseClick()
    {
        if (!StoreModel.Instance.Purchase())
        {
            insufficientFunds.SetActive(true);
            AudioManager.Instance.PlayCue("Audio/Cues/MessagePrompt_General", 0, true);
            return;
        }

        purchaseButton.SetActive(false);
        continueButton.SetActive(true);
        if (bladeDisplay.isOpen)
        {
            bladeDisplay.Purchase();
        }
        if (arenaDisplay.isOpen)
        {
            arenaDisplay.Purchase();
        }
    }

    /// <summary>
    /// Continue after a purchase, or cancel: back to the products.
    /// </summary>
    public void OnContinueClick()
    {
        StoreModel.Instance.Mode = StoreModel.MODE_OVERVIEW;
    }
}
