/*
 * Lays out two ability buttons, one for the layer ability and one for the driver ability, and
 * forwards their clicks through OnAbilityClicked. Init sets both buttons up and subscribes to
 * them; Kill removes those subscriptions. DisableButtons and EnableButtons toggle both buttons'
 * click gates together.
 */
using UnityEngine;

public class SSTButtonPanel : MonoBehaviour 
{
    public SSTButton UpperButton;
    public SSTButton LowerButton;

    public event System.Action<ActivateAbilityMessage.ABILITYTYPE, Ability.AbilityType> OnAbilityClicked;

	public void Init(Ability.AbilityType layerAbility, Ability.AbilityType driverAbility)
    {
        bool singleButton = false;
        // Single-button mode holds when exactly one ability is NONE. When both are NONE, both
        // buttons get NONE in the else branch and hide themselves.
        if (layerAbility == Ability.AbilityType.NONE && driverAbility != Ability.AbilityType.NONE) singleButton = true;
        if (layerAbility != Ability.AbilityType.NONE && driverAbility == Ability.AbilityType.NONE) singleButton = true;

        if (singleButton)
        {
            // In single mode the upper button is hidden. The lower button shows whichever ability
            // exists, tagged as a layer or driver ability.
            UpperButton.Init(Ability.AbilityType.NONE, ActivateAbilityMessage.ABILITYTYPE.INVALID);
            if (layerAbility != Ability.AbilityType.NONE) LowerButton.Init(layerAbility, ActivateAbilityMessage.ABILITYTYPE.SSTLAYERABILITY);
            if (driverAbility != Ability.AbilityType.NONE) LowerButton.Init(driverAbility, ActivateAbilityMessage.ABILITYTYPE.SSTDRIVERABILITY);
        }
        else
        {
            UpperButton.Init(layerAbility, ActivateAbilityMessage.ABILITYTYPE.SSTLAYERABILITY);
            LowerButton.Init(driverAbility, ActivateAbilityMessage.ABILITYTYPE.SSTDRIVERABILITY);
        }
        // Kill removes these handlers, one subscription from each button.
        UpperButton.OnButtonClicked += OnButtonClicked;
        LowerButton.OnButtonClicked += OnButtonClicked;

        // Called after Init so both buttons start enabled, with full alpha and no effect playing.
        UpperButton.Reset();
        LowerButton.Reset();
    }
	
    public void DisableButtons()
    {
        UpperButton.ClickEnabled = false;
        LowerButton.ClickEnabled = false;
    }

    public void EnableButtons()
    {
        UpperButton.ClickEnabled = true;
        LowerButton.ClickEnabled = true;
    }

    public void Kill()
    {
        UpperButton.OnButtonClicked -= OnButtonClicked;
        LowerButton.OnButtonClicked -= OnButtonClicked;
    }

    public void OnButtonClicked(ActivateAbilityMessage.ABILITYTYPE sstType, Ability.AbilityType abilityType)
    {
        if (OnAbilityClicked != null) OnAbilityClicked(sstType, abilityType);
    }
 }
