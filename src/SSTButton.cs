/*
 * Drives one special-ability button. Init stores the ability and its message type. A NONE ability
 * hides the button; any other ability sets its colours and the one matching icon. A click is
 * ignored while ClickEnabled is false. Otherwise it plays the effect sheet, fades the fill, raises
 * OnButtonClicked with the stored pair, dims the icon and disables the button. Reset restores
 * alphas, stops the effect and re-enables the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SSTButton : MonoBehaviour
{
    public SnappyButton2 Button;
    public GameObject FillContainer;
    public CanvasGroup FillAlpha;
    public CanvasGroup IconAlpha;
    public SpriteSheet FXSheet;
    public Image MainColorImage;
    public Image GlowImage;
    public GameObject AttackIcon;
    public GameObject StaminaIcon;
    public GameObject DefenseIcon;
    public Color AttackMainColor;
    public Color AttackGlowColor;
    public Color StaminaMainColor;
    public Color StaminaGlowColor;
    public Color DefenseMainColor;
    public Color DefenseGlowColor;

    private ActivateAbilityMessage.ABILITYTYPE sstType;
    private Ability.AbilityType abilityType;
    private bool clickEnabled = true;

    public event System.Action<ActivateAbilityMessage.ABILITYTYPE, Ability.AbilityType> OnButtonClicked;

    public void Init(Ability.AbilityType abilityType, ActivateAbilityMessage.ABILITYTYPE sstType)
    {
        this.sstType = sstType;
        this.abilityType = abilityType;

        if (abilityType == Ability.AbilityType.NONE)
        {
            // A NONE button is hidden, but the effect is still stopped and the icon alpha reset
            // below.
            gameObject.SetActive(false);
        }
        else
        {
            SetAbility(abilityType);
        }
        FXSheet.Stop();
        IconAlpha.alpha = 1f;
    }

    public bool ClickEnabled
    {
        get { return clickEnabled; }
        set { clickEnabled = value; }
    }

    public void OnClick()
    {
        // Only this flag gates the handler. The button's own disabled state, set at the end of
        // this method, is separate from it.
        if ( !clickEnabled ) return;
        FXSheet.Play();
        FillContainer.AnimateAlphaTo(0f, 1.5f, EaseMode.Out, EaseType.Exponential, 1f);
        // Raised before the icon is dimmed and the button disabled, with the pair stored by Init.
        if (OnButtonClicked != null)  OnButtonClicked(sstType, abilityType);
        IconAlpha.alpha = 0.5f;
        Button.Disable(false);
    }

    public void Reset()
    {
        FillAlpha.alpha = 1f;
        FXSheet.Stop();
        Button.Enable();
        IconAlpha.alpha = 1f;
    }

    public void SetAbility(Ability.AbilityType type)
    {
        Color fxColor = GetGlowColor(type);
        Color mainColor = GetMainColor(type);
        FXSheet.color = fxColor;
        GlowImage.color = fxColor;
        MainColorImage.color = mainColor;
        // All three icons are hidden first, so only the matching one shows. A type other than
        // ATTACK, STAMINA or DEFEND leaves all three hidden and both colours white.
        AttackIcon.SetActive(false);
        StaminaIcon.SetActive(false);
        DefenseIcon.SetActive(false);
        switch (type)
        {
            case Ability.AbilityType.ATTACK:
                AttackIcon.SetActive(true);
                break;
            case Ability.AbilityType.STAMINA:
                StaminaIcon.SetActive(true);
                break;
            case Ability.AbilityType.DEFEND:
                DefenseIcon.SetActive(true);
                break;
        }
    }

    private Color GetMainColor(Ability.AbilityType type)
    {
        switch (type)
        {
            case Ability.AbilityType.ATTACK:
                return AttackMainColor;
            case Ability.AbilityType.DEFEND:
                return DefenseMainColor;
            case Ability.AbilityType.STAMINA:
                return StaminaMainColor;
        }
        // White is the fallback for any type without its own colour, NONE included.
        return Color.white;
    }

    private Color GetGlowColor(Ability.AbilityType type)
    {
        switch (type)
        {
            case Ability.AbilityType.ATTACK:
                return AttackGlowColor;
            case Ability.AbilityType.DEFEND:
                return DefenseGlowColor;
            case Ability.AbilityType.STAMINA:
                return StaminaGlowColor;
        }
        return Color.white;
    }
 }
