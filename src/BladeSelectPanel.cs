/*
 * Fills one blade list entry from a saved blade slot. It looks up the three parts, applies their
 * saved levels and writes the name and level text. It then derives the blade's ability type from
 * the combined stats and shows icons for that type and for rip fire, switch strike and sling
 * shock. It also asks the battle menu model whether the blade is compatible and greys the entry
 * out when it is not. Owners subscribe to the three click events and call SetSelected to switch
 * between the normal, selected and selected-for-editing looks. ClearClickHandlers drops every
 * subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BladeSelectPanel : MonoBehaviour
{
	public Text BladeNameText;
	public Text BladePartNamesText;
	public Text BladeLevelText;
	public RawImage BladeImage;
	public GameObject SelectedPanel;
	public GameObject SelectedForEditingPanel;

	public Text EditingBladeNameText;
	public Text EditingBladePartNamesText;
	public Text EditingBladeLevelText;
	public SnappyButton2 EditingEditButton;
    public SnappyButton2 EditingBattleButton;

    public SnappyButton2 Button;

 	public GameObject IconAttack;
	public GameObject IconStamina;
	public GameObject IconDefense;
	public GameObject IconBalance;
    public GameObject RipFireIcon;
    public GameObject SSTIcon;
    public GameObject SlingShockIcon;
    public GameObject DisabledPanel;

	public event Action<BladeSelectPanel> OnPanelClick;
	public event Action<BladeSelectPanel> OnPanelEditClick;
    public event Action<BladeSelectPanel> OnPanelBattleClick;

	private string spiritName;
	private Color spiritColor;
	private Ability.AbilityType abilityType;
	private BladeDescription bladeDescription;
	private PlayerSaveDataManager.BladeSlot bladeSlot;

	private bool _editMode;
    private bool _isCompatible = true;

	public void Init(PlayerSaveDataManager.BladeSlot bladeSlot, Texture2D thumbTexture, bool editMode)
	{
		this.bladeSlot = bladeSlot;

		Button.Init();

		BladeLayer layerPart = BladeManager.Instance.GetBladeTop(bladeSlot.mTop);
		BladeDisk diskPart = BladeManager.Instance.GetBladeMiddle(bladeSlot.mMiddle);
		BladeDriver driverPart = BladeManager.Instance.GetBladeBottom(bladeSlot.mBottom);

		// Levels are set on the part objects that BladeManager returns, so later reads such as
		// layerPart.Level see the saved level.
		layerPart.SetLevel(PlayerSaveDataManager.Instance.GetBladeTopLevel(layerPart.name));
		diskPart.SetLevel (PlayerSaveDataManager.Instance.GetBladeMiddleLevel(diskPart.name));
		driverPart.SetLevel (PlayerSaveDataManager.Instance.GetBladeBottomLevel(driverPart.name));

		// The spirit color and name, and the level shown below, come from the layer part alone.
		spiritColor = layerPart.UIColor1;
		spiritName = layerPart.SpiritAbilityName;
		BladeNameText.text = layerPart.PartName.ToUpper();
		BladePartNamesText.text = diskPart.PartName.ToUpper() + " | " + driverPart.PartName.ToUpper();
		BladeLevelText.text = layerPart.Level.ToString();

		BladeImage.texture = thumbTexture;

		BladeManager.BladeStats stats = new BladeManager.BladeStats();
		stats.SetStats(layerPart, diskPart, driverPart);
		// This must run before SetCompatibility, which reads the abilityType field that
		// SetAbilityType writes.
		SetAbilityType(stats.GetBladeType());

		SetRipFire(driverPart.RipFire);
        SetSST(layerPart, driverPart);


		bladeDescription = PlayerSaveDataManager.Instance.GetBladeDescription(bladeSlot.mIndex);

        SetCompatibility(layerPart.Level, abilityType, layerPart.PartName);

		// _editMode is only ever set to true, so a panel once initialised in edit mode stays in
		// edit mode if Init is called again with false.
		if(editMode)
		{
			_editMode = editMode;

			EditingBladeNameText.text = BladeNameText.text;
			EditingBladePartNamesText.text = BladePartNamesText.text;
			EditingBladeLevelText.text = BladeLevelText.text;
		}
	}

    private void SetCompatibility(int level, Ability.AbilityType ability, string layerName)
    {
        // The IsCompatible setter also shows the disabled overlay when the result is false.
        IsCompatible = BattleMenuModel.Instance.CheckCompatibility(level, ability, layerName, bladeSlot.mConfigurationIds);
    }

	public void SetSelected(bool value)
	{
		// Selecting disables the panel's button and shows one of the two overlays, chosen by edit
		// mode. Deselecting enables the button again and hides both overlays.
		if(value)
		{
			Button.Disable(false);

			if(_editMode)
			{
				SelectedPanel.SetActive(false);
				SelectedForEditingPanel.SetActive(true);
			}
			else
			{
				SelectedPanel.SetActive(true);
				SelectedForEditingPanel.SetActive(false);
			}
		}
		else
		{
			Button.Enable();
			SelectedPanel.SetActive(false);
			SelectedForEditingPanel.SetActive(false);
		}
	}

	public string SpiritName
	{
		get{return spiritName;}
	}

	private void SetAbilityType(Ability.AbilityType ability)
	{
		// A type with no case, such as NONE, leaves every icon as it was but is still stored.
		switch (ability)
		{
		case Ability.AbilityType.ATTACK:
			IconAttack.SetActive(true);
			IconStamina.SetActive(false);
			IconDefense.SetActive(false);
			IconBalance.SetActive(false);
			break;
		case Ability.AbilityType.STAMINA:
			IconAttack.SetActive(false);
			IconStamina.SetActive(true);
			IconDefense.SetActive(false);
			IconBalance.SetActive(false);
			break;
		case Ability.AbilityType.DEFEND:
			IconAttack.SetActive(false);
			IconStamina.SetActive(false);
			IconDefense.SetActive(true);
			IconBalance.SetActive(false);
			break;
		case Ability.AbilityType.BALANCED:
			IconAttack.SetActive(false);
			IconStamina.SetActive(false);
			IconDefense.SetActive(false);
			IconBalance.SetActive(true);
			break;
		}

		abilityType = ability;
	}

    public bool IsCompatible
    {
        set
        {
            _isCompatible = value;
            DisabledPanel.SetActive(!_isCompatible);
        }
        get
        {
            return _isCompatible;
        }
    }

    private void SetRipFire(bool value)
    {
        RipFireIcon.SetActive(value);
    }

    private void SetSST(BladeLayer layerPart, BladeDriver driverPart)
    {
        bool value = false;
        // The switch strike icon shows when either part has a switch strike type other than NONE
        // or carries at least one BladePartSwitch component.
        if (layerPart.SwitchStrikeAbility != global::BladeAbility.SwitchStrikeType.NONE || layerPart.GetComponents<BladePartSwitch>().Length > 0)
        {
            value = true;
        }
        if (driverPart.SwitchStrikeAbility != global::BladeAbility.SwitchStrikeType.NONE || driverPart.GetComponents<BladePartSwitch>().Length > 0)
        {
            value = true;
        }
        SSTIcon.SetActive(value);

        SlingShockIcon.SetActive(driverPart.IsSlingShock);
    }

    /// <summary>
    /// Removes every subscriber at once; OnClick, OnEditClick and OnBattleClick then do nothing
    /// until new handlers are added.
    /// </summary>
    public void ClearClickHandlers()
    {
        //Clears Delegates
        OnPanelClick = null;
        OnPanelEditClick = null;
        OnPanelBattleClick = null;
    }

	public void OnClick()
	{
		if (OnPanelClick != null)
		{
			OnPanelClick(this);
		}
	}

	public void OnEditClick()
	{
		if (OnPanelEditClick != null)
		{
			OnPanelEditClick(this);
		}
	}

    public void OnBattleClick()
    {
        if (OnPanelBattleClick != null)
        {
            OnPanelBattleClick(this);
        }
    }

	public Color SpiritColor
	{
		get{return spiritColor;}
	}

	public Ability.AbilityType BladeAbility
	{
		get{ return abilityType; }
	}

	public PlayerSaveDataManager.BladeSlot BladeSlot
	{
		get{return bladeSlot;}
	}

	public BladeDescription GetBladeDescription()
	{
		return bladeDescription;
	}
}
