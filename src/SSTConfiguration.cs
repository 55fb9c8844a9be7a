/*
 * Shows a part-switching panel for a blade, with one PartSwitcher per switchable part and stat
 * bars that compare the blade's current stats with the selected configuration. Initialize must run
 * first: it clears the container, builds the switchers and fills `_switchers`, which every other
 * method reads. Each switcher's selection-change event triggers an animated stat refresh.
 * ConfirmSelection gathers the switch states the same way the preview does and sends them over the
 * network for the local blade.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SSTConfiguration : MonoBehaviour
{
    //////////////////////////////////////////////////////////////
    #region Variables
    //////////////////////////////////////////////////////////////

    //Public
    public PartSwitcher SwitcherPrefab;
    public BladeRoomTypeIconGroup TypeIcons;
    public Transform PanelContainer;

    public UIStatBar AttackStats;
    public UIStatBar BurstStats;
    public UIStatBar DefenseStats;
    public UIStatBar WeightStats;
    public UIStatBar AgilityStats;
    public UIStatBar StaminaStats;

    //Private
    private SelroTor _blade;
    List<PartSwitcher> _switchers;
    float _delay = 0.25f;


	#endregion

    //////////////////////////////////////////////////////////////
    #region Initialization
    //////////////////////////////////////////////////////////////

    public bool Initialize( SelroTor blade )
    {
        // Reset on every Initialize so the staggered entrance restarts; AddPart adds 0.05 before
        // each load, so the first switcher gets 0.25 and the second 0.3.
        _delay = 0.2f;

        _blade = blade;
        _switchers = new List<PartSwitcher>();

        //Clean up any switchers that are in the container
        PartSwitcher[] switchers = PanelContainer.GetComponentsInChildren<PartSwitcher>();
        // Leftover switchers are not in the new `_switchers` list, so removing them here keeps
        // them from showing alongside the new ones.
        foreach (PartSwitcher switcher in switchers) {
            Destroy(switcher.gameObject);
        }

        // Only the top and bottom parts are offered for switching here.
        AddPart(blade.Top);
        AddPart(blade.Bottom);

        //Don't return true unless we have switchers, otherwise the switching system doesn't function.
        if (_switchers.Count > 0)
        {
            // The first fill is not animated; later refreshes from selection changes are.
            UpdateStats(false);
            return true;
        }

        return false;
    }

    void UpdateStats(bool animate)
    {
        //Cycle through this builder's switchers and add up the value mods
        
		//Get the base. Putting this on its own for clarity. 
        BladeManager.BladeStats baseStats = new BladeManager.BladeStats();
        // The base call passes -1 for every part, while the modified call below passes the switch
        // values gathered from the switchers.
        baseStats.SetStats(_blade.Top, _blade.Middle, _blade.Bottom, -1, -1, -1);

        //Get the modified.
        BladeManager.BladeStats modifiedStats = new BladeManager.BladeStats();
        // The accumulators start at zero, and each switcher adjusts them through `ref` in turn.
        int topDifference = 0;
        int middleDifference = 0;
        int bottomDifference = 0;
        foreach (PartSwitcher switcher in _switchers)
        {
            switcher.ModifySwitches(ref topDifference, ref middleDifference, ref bottomDifference);
        }

        modifiedStats.SetStats(_blade.Top, _blade.Middle, _blade.Bottom,
                                                topDifference, middleDifference, bottomDifference);

		//Output the values to the UI
		AttackStats.SetValue(baseStats.Attack, modifiedStats.Attack - baseStats.Attack, animate);
		BurstStats.SetValue(baseStats.Burst, modifiedStats.Burst - baseStats.Burst, animate);
		DefenseStats.SetValue(baseStats.Defense, modifiedStats.Defense - baseStats.Defense, animate);
		WeightStats.SetValue(baseStats.Weight, modifiedStats.Weight - baseStats.Weight, animate);
		AgilityStats.SetValue(baseStats.Agility, modifiedStats.Agility - baseStats.Agility, animate);
		StaminaStats.SetValue(baseStats.Stamina, modifiedStats.Stamina - baseStats.Stamina, animate);

		//Output the icons to the UI
		switch(modifiedStats.GetBladeType())
		{
		case Ability.AbilityType.ATTACK:
			TypeIcons.SetAsAttack ();
			break;
		case Ability.AbilityType.DEFEND:
			TypeIcons.SetAsDefense ();
			break;
		case Ability.AbilityType.STAMINA:
			TypeIcons.SetAsStamina ();
			break;
		case Ability.AbilityType.BALANCED:
			TypeIcons.SetAsBalanced ();
			break;
		}
    }


    #endregion

    //////////////////////////////////////////////////////////////
    #region Functions
    //////////////////////////////////////////////////////////////

    /// <summary>
    /// Show or hide the part images and animate their entrance
    /// </summary>
    /// <param name="showing"></param>
    public void SetPartsShowing(bool showing)
    {
        // Calls made before Initialize do nothing.
        if (_switchers == null)
            return;

        foreach (PartSwitcher switcher in _switchers)
        {
            switcher.SetPartsShowing(showing);
        }
    }

    void AddPart(BladePart part)
    {
        // A part with no BladePartSwitch components gets no switcher.
        if (part.GetComponents<BladePartSwitch>().Length > 0)
        {
            PartSwitcher switcher = Instantiate(SwitcherPrefab) as PartSwitcher;
            // With worldPositionStays false, the prefab keeps its local layout under the
            // container.
            switcher.transform.SetParent(PanelContainer, false);

            _delay += 0.05f;
            switcher.LoadPart(part, _delay);
            _switchers.Add(switcher);

            // Subscribing here is what lets selection changes refresh the preview.
            switcher.SelectedIndexChanged += OnSelectedIndexChanged;
        }
    }

    /// <summary>
    /// Send a request to switch the blade to the new part configuration. 
    /// </summary>
    public void ConfirmSelection()
    {
        BladeManager.BladeStats stats = new BladeManager.BladeStats();
        int topState = 0;
        int middleState = 0;
        int bottomState = 0;

        // This is the same accumulation as UpdateStats, so the sent states match the previewed
        // stats. It needs `_switchers` from Initialize.
        foreach (PartSwitcher switcher in _switchers)
        {
            switcher.ModifySwitches(ref topState, ref middleState, ref bottomState);
        }

        // The message carries the local blade's Id and the three gathered states.
        NetworkMessageManager.Instance.SendMessage(
            101,
            new SwitchBladeMessage(BladeManager.Instance.GetLocalBlade().Id, topState, middleState, bottomState), true);
    }

    void OnSelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateStats(true);
    }
    #endregion
}
