/*
 * Shows a coin count beside an icon and centres the two as one row every frame. Init sets the
 * starting value without animation. Later changes to Coins set the text, zero the number's
 * CanvasGroup alpha and play scale and alpha animations; a rise also plays a sound and restarts
 * the coin effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyPanel : MonoBehaviour
{
    [SerializeField] private GameObject icon;
    [SerializeField] private GameObject currency;
    [SerializeField] private Text currencyText;
    [SerializeField] private GameObject coinFX;

    /// <summary>
    /// -1 marks that no value is set yet, so without Init any first assignment of zero or more
    /// counts as a gain.
    /// </summary>
    private int _coins = -1;

    public int Coins
    {
        get
        {
            return _coins;
        }
        set
        {
            if (_coins == value)
            {
                return;
            }

            currency.GetComponent<CanvasGroup>().alpha = 0;
            // The format groups thousands, for example 12345 shows as 12,345.
            currencyText.text = value.ToString("#,##0");
            bool isGainingCoins = false;
            if (_coins < value)
            {
                isGainingCoins = true;
            }
            AnimateChange(isGainingCoins);
            _coins = value;
        }
    }
    
    public void Init(int initCoins)
    {
        _coins = initCoins;
        currencyText.text = initCoins.ToString("#,##0");

        if (coinFX != null)
        {
            coinFX.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        RectTransform iconRect = icon.GetComponent<RectTransform>();
        RectTransform currencyRect = currency.GetComponent<RectTransform>();
        var iconWidth = iconRect.sizeDelta.x;
        var spacingWidth = 10;
        var currencyWidth = currencyRect.sizeDelta.x;
        var totalWidth = iconWidth + spacingWidth + currencyWidth;
        // For example, an icon 40 wide and a number 100 wide give a total of 150, so the icon sits
        // at -75 and the number at -25.
        var startingPoint = -totalWidth / 2;

        var iconX = startingPoint;
        var currencyX = startingPoint + iconWidth + spacingWidth;

        icon.transform.localPosition = new Vector3(iconX, icon.transform.localPosition.y, 0);
        currency.transform.localPosition = new Vector3(currencyX, currency.transform.localPosition.y, 0);
    }

    public void AnimateChange(bool addCoins)
    {
        currency.GetComponent<AnimateScale>().Play(null, false);
        currency.GetComponent<AnimateAlpha>().Play(null, false);
        if (addCoins && coinFX != null)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/Button_Small", 0, true);
            // Switching the effect off and then on restarts it even when it is already active.
            coinFX.SetActive(false);
            coinFX.SetActive(true);
        }
    }
}
