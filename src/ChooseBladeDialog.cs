/*
 * Runs the blade room screen, where the player browses saved blades and swaps their parts. Enter
 * wires up button, input-panel, model and contest listeners, and Exit removes them in turn. Two
 * modes share one set of panels: choose mode pages through blade slots, and modify mode separates
 * the blade so the middle and bottom parts can be cycled. A stat snapshot is taken when modify
 * begins and compared each frame against live stats. Cancel and Save both fuse the blade and
 * finish in FuseStarted, which flips the mode back and re-fires the model's "bladeChange" event
 * that refreshes the panels.
 */
using UnityEngine;

public class ChooseBladeDialog : DialogController
{
    /// <summary>
    /// Serialized references are set in the Unity inspector; Enter calls Init on most of these
    /// panels and Exit calls Exit on most of them.
    /// </summary>
    [SerializeField]
    private BladeRoomStats stats;
    [SerializeField]
    private BladeRoomHistoryPanelController historyPanel;
    [SerializeField]
    private BladeRoomModifyStatsController modifyStats;
    [SerializeField]
    private BladeRoomHeadlineController headline;
    [SerializeField]
    private BladeRoomBottomNavigation bottomNavigation;
    [SerializeField]
    private AvatarTrackButton avatarTrackButton;
    [SerializeField]
    private BladeRoomPartSelector middlePartSelector;
    [SerializeField]
    private BladeRoomPartSelector bottomPartSelector;
    [SerializeField]
    private BladeSelectPanelController bladeSelector;
    [SerializeField]
    private SnappyButton2[] buttons;
    /// <summary>
    /// Type icons for the modified build, driven by mModifiedBladeStats; Icons below shows the
    /// baseline build from mCurrentBladeStats.
    /// </summary>
    [SerializeField]
    private BladeRoomTypeIconGroup modifyIcons;

    public BladeRoomTypeIconGroup Icons;
    public BladeRoomSwatchButton LayerSwatchButton;
    public BladeRoomSwatchButton DiskSwatchButton;
    public BladeRoomSwatchButton DriverSwatchButton;
    public InputPanel layerInput;
    public InputPanel discInput;
    public InputPanel driverInput;
	[SerializeField]
	private BladeRoomRipFireController ripFireUI;

    private BladeRoomEnvironmentController environment;

	public ElitePromoProgressController ElitePromo;

	public ElitePromoTimerController ElitePromoTimer;

    /// <summary>
    /// Local Y of the layer input panel in each mode; Update moves the panel between them every
    /// frame, a 90-unit shift.
    /// </summary>
    private float layerInputModifyY = 55f; 
    private float layerInputSelectY = -35f; 

    /// <summary>
    /// Baseline stats, captured when modify mode starts or a different blade is selected; the stat
    /// bars compare the live build against it.
    /// </summary>
    private BladeManager.BladeStats mCurrentBladeStats;
    /// <summary>
    /// Live stats of the build being edited; refreshed after every part change and on every frame
    /// while modifying.
    /// </summary>
    private BladeManager.BladeStats mModifiedBladeStats;
    /// <summary>
    /// True while in modify mode; set only at the end of SwitchToModifyBlade.
    /// </summary>
    private bool mIsModifying;
    /// <summary>
    /// Set by Save and consumed by FuseStarted, so only a Save-triggered fuse writes the blade.
    /// </summary>
    private bool mNeedToSave;

    private BladeRoomModel model;

    /// <summary>
    /// Cleared in Enter so that the first Update after entering reads stats and sets the icons once
    /// the chooser has a current blade.
    /// </summary>
    private bool mIconsInitialized = false;

    /// <summary>
    /// Grows by deltaTime each frame; ModifyBlade and Cancel reset it to zero, and ModifyBlade only
    /// acts once it exceeds one second.
    /// </summary>
    private float mTimeSinceModifySelected;
    
    bool _battleModeSelectOpen;

    /// <summary>
    /// The stat objects are created here, not in Enter, so the same two instances are reused and
    /// overwritten by GetCurrentStats on every visit.
    /// </summary>
    public override bool Initialize(string name)
    {
        mCurrentBladeStats = new BladeManager.BladeStats();
        mModifiedBladeStats = new BladeManager.BladeStats();
        base.Initialize(name);
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    /// <summary>
    /// Order matters: panels are initialised before model.ChangeBlade fires, because onBladeChange
    /// writes into them.
    /// </summary>
    public override void Enter()
    {
        base.Enter();

        // play entering audio
        AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Bootup", 0, true);
        // play background music
        MusicManager.Instance.Play("Theme_General", true);

        model = BladeRoomModel.Instance;
        // onBladeChange is the single place that refreshes the panels for the selected slot; Exit
        // removes this listener.
        model.AddEventListener("bladeChange", onBladeChange);

        stats.Init();
        modifyStats.Init();
        headline.Init();
        bottomNavigation.Init();
        bladeSelector.Init();
        middlePartSelector.Init();
        bottomPartSelector.Init();
        historyPanel.Init();
        _battleModeSelectOpen = false;
		ElitePromoTimer.Enter ();

		// Unsubscribed in Exit; leaving it attached would keep calling into this dialog after it
		// closes.
		PromoContestManager.Instance.OnRewardEarned += OnPromoContestRewardEarned;

        foreach (SnappyButton2 button in buttons)
        {
            button.AddEventListener("click", OnButtonClicked);
        }

        // The current game state is assumed to be a ChooseBladesState; the direct cast throws
        // otherwise, as does every similar cast in this class.
        ChooseBlade chooseBlade = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade();
        environment = new BladeRoomEnvironmentController(chooseBlade.environtmentTransform, chooseBlade.bladeTransform);

        // Fires "bladeChange" so onBladeChange fills the panels before the first frame.
        model.ChangeBlade();

        EnableInputPanels();
        // Passing false builds the choose-mode layout: stats, headline, blade selector and history
        // open, part selectors and swatches closed.
        SwitchToModifyBlade(false);

        mIconsInitialized = false;

        // -1 means no slot is preselected for battle; Play sets a real index and its back callback
        // restores -1.
        BattleMenuModel.Instance.PreSelectedBladeSlotIndex = -1;

        Entered();
   
    }


    /// <summary>
    /// Only the layer panel listens for clicks; all three panels take swipes. The part ID passed
    /// with each listener is handed back to the handler so one handler can serve all panels.
    /// </summary>
    void EnableInputPanels()
	{
        layerInput.Dispatch.AddEventListener("click", OnIputPanelClick, (int)BladeRoomPart.BladeRoomPartID.TOP);
        layerInput.Dispatch.AddEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)BladeRoomPart.BladeRoomPartID.TOP);
        layerInput.Dispatch.AddEventListener("swipeRight", OnInputPanelSwipeRight, (int)BladeRoomPart.BladeRoomPartID.TOP);
        discInput.Dispatch.AddEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)BladeRoomPart.BladeRoomPartID.MIDDLE);
        discInput.Dispatch.AddEventListener("swipeRight", OnInputPanelSwipeRight, (int)BladeRoomPart.BladeRoomPartID.MIDDLE);
        driverInput.Dispatch.AddEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)BladeRoomPart.BladeRoomPartID.BOTTOM);
        driverInput.Dispatch.AddEventListener("swipeRight", OnInputPanelSwipeRight, (int)BladeRoomPart.BladeRoomPartID.BOTTOM);

	}
	
	
	
	
	/// <summary>
	/// Must remove with the same handler and ID used in EnableInputPanels so the registrations
	/// match.
	/// </summary>
	void DisableInputPanels()
	{
        layerInput.Dispatch.RemoveEventListener("click", OnIputPanelClick, (int)BladeRoomPart.BladeRoomPartID.TOP);
        layerInput.Dispatch.RemoveEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)BladeRoomPart.BladeRoomPartID.TOP);
        layerInput.Dispatch.RemoveEventListener("swipeRight", OnInputPanelSwipeRight, (int)BladeRoomPart.BladeRoomPartID.TOP);
        discInput.Dispatch.RemoveEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)BladeRoomPart.BladeRoomPartID.MIDDLE);
        discInput.Dispatch.RemoveEventListener("swipeRight", OnInputPanelSwipeRight, (int)BladeRoomPart.BladeRoomPartID.MIDDLE);
        driverInput.Dispatch.RemoveEventListener("swipeLeft", OnInputPanelSwipeLeft, (int)BladeRoomPart.BladeRoomPartID.BOTTOM);
        driverInput.Dispatch.RemoveEventListener("swipeRight", OnInputPanelSwipeRight, (int)BladeRoomPart.BladeRoomPartID.BOTTOM);
	}
	


    /// <summary>
    /// A click on the layer panel toggles between entering modify mode and cancelling it.
    /// </summary>
    void OnIputPanelClick(int panelID)
    {
        // Blades in a contest slot cannot be modified, so clicks are ignored for them.
        if (CurrentSlotIsContest () == true) {
            return;
        }

        if (panelID == (int)BladeRoomPart.BladeRoomPartID.TOP)
        {

            if (!mIsModifying)
            {
                ModifyBlade();
            }
            else
            {
                Cancel();
            }
        }
    }



	/// <summary>
	/// Same scan as TryGetCurrentContestId without returning the id; true if any configuration id
	/// in the current slot is a contest configuration.
	/// </summary>
	bool CurrentSlotIsContest()
	{
		int currentSlot = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentSlot();
		PlayerSaveDataManager.BladeSlot bs = PlayerSaveDataManager.Instance.mBladeSlots[currentSlot];
		
		foreach (int id in bs.mConfigurationIds) {
			if (PromoContestManager.Instance.IsContestConfig(id)) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the first contest configuration id in the current slot; contestId stays -1 and false
	/// is returned when there is none, including when the slot has no configuration ids.
	/// </summary>
	bool TryGetCurrentContestId(out int contestId)
	{
		contestId = -1;
		int currentSlot = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentSlot();
		PlayerSaveDataManager.BladeSlot bs = PlayerSaveDataManager.Instance.mBladeSlots[currentSlot];
		
		foreach (int id in bs.mConfigurationIds) {
			if (PromoContestManager.Instance.IsContestConfig(id)) {
				contestId = id;
				return true;
			}
		}
		
		return false;
	}

    /// <summary>
    /// Swipe direction maps differently per panel: left moves to the next blade on the top panel
    /// but to the previous part on the middle and bottom panels.
    /// </summary>
    void OnInputPanelSwipeLeft(int panelID)
    {
        switch (panelID)
        {
            case (int)BladeRoomPart.BladeRoomPartID.TOP:
                NextBlade();
                break;
            case (int)BladeRoomPart.BladeRoomPartID.MIDDLE:
                PrevMiddle();
                break;
            case (int)BladeRoomPart.BladeRoomPartID.BOTTOM:
                PrevBottom();
                break;
            default:
                break;
        }
    }



    /// <summary>
    /// Mirror of the left-swipe mapping: right gives the previous blade, but the next middle or
    /// bottom part.
    /// </summary>
    void OnInputPanelSwipeRight(int panelID)
    {
        switch (panelID)
        {
            case (int)BladeRoomPart.BladeRoomPartID.TOP:
                PrevBlade();
                break;
            case (int)BladeRoomPart.BladeRoomPartID.MIDDLE:
                NextMiddle();
                break;
            case (int)BladeRoomPart.BladeRoomPartID.BOTTOM:
                NextBottom();
                break;
            default:
                break;
        }
    }



    /// <summary>
    /// Unwinds what Enter set up; the model is reset after its listener is removed so the reset
    /// fires no panel refresh here.
    /// </summary>
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        foreach (SnappyButton2 button in buttons)
        {
            button.RemoveEventListener("click", OnButtonClicked);
        }

		DisableInputPanels();

		PromoContestManager.Instance.OnRewardEarned -= OnPromoContestRewardEarned;

		ElitePromoTimer.Exit();
        stats.Exit();
        environment.Exit();
        bottomNavigation.Exit();
        historyPanel.Exit();
        bladeSelector.Exit();
        middlePartSelector.Exit();
        bottomPartSelector.Exit();

        model.RemoveEventListener("bladeChange", onBladeChange);
        model.Reset();

        Exited();
    }

	/// <summary>
	/// Earned contest rewards change the player's points, so the coin display is refreshed from
	/// saved data.
	/// </summary>
	void OnPromoContestRewardEarned (PromoConstestData constestData)
	{
		playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
	}


    /// <summary>
    /// The button IDs are the strings each SnappyButton2 reports on click; an unknown ID does
    /// nothing.
    /// </summary>
    void OnButtonClicked(string buttonID)
    {
        switch (buttonID)
        {
            case "history":
                ShowHistory();
                break;
            case "scan":
                ScanBlade();
                break;
            case "avatarTrack":
                AvatarTrack();
                break;
            case "battle":
                Play();
                break;
            case "modify":
                ModifyBlade();
                break;
            case "cancel":
                Cancel();
                break;
            case "save":
                Save();
                break;
        }
    }

    /// <summary>
    /// Runs each frame the dialog is active: advances the modify timer, does the deferred first
    /// stat read, and keeps the layer panel's position and swiping in step with the mode.
    /// </summary>
    void Update()
    {
        mTimeSinceModifySelected += Time.deltaTime;

        // Both snapshots get the same stats so the baseline and modified icons match until a part
        // is changed.
        if (!mIconsInitialized)
        {
            ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
            ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
            UpdateTypeIcons();
            UpdateModifyIcons();

            // Fired again now that stats are read, so onBladeChange refreshes with the blade the
            // chooser has settled on.
            model.ChangeBlade();

            mIconsInitialized = true;
        }

        environment.Update();
        UpdateStatBars(true);

        // In modify mode the top panel is used for clicks only, so swiping is turned off to keep
        // the blade from being paged mid-edit.
        if (this.mIsModifying)
        {
            this.layerInput.transform.localPosition = new Vector3(0, this.layerInputModifyY, 0);
            this.layerInput.SwipingEnabled = false;
        }
        else
        {
            this.layerInput.transform.localPosition = new Vector3(0, this.layerInputSelectY, 0);
            this.layerInput.SwipingEnabled = true;
        }
    }

    /// <summary>
    /// Does nothing outside modify mode; inside it re-reads the live build each call and passes
    /// both snapshots so the bars can show the difference.
    /// </summary>
    void UpdateStatBars(bool animate)
    {
        if (mIsModifying)
        {
            ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
            modifyStats.UpdateStats(mCurrentBladeStats, mModifiedBladeStats, animate);
        }
    }

    public GameObject GetStatsObject()
    {
        return stats.gameObject;
    }

    public void ShowHistory()
    {
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).ShowHistory();
    }

    /// <summary>
    /// Changing the whole blade replaces the baseline, so both snapshots are reloaded and both icon
    /// groups updated.
    /// </summary>
    public void NextBlade()
    {
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().NextBlade();

        model.ChangeBlade();

        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
        UpdateTypeIcons();
        UpdateModifyIcons();

        // Only the layer swatch is set here; onBladeChange, triggered by ChangeBlade above, sets
        // all three swatches as well.
        LayerSwatchButton.SetSwatchColor(model.CurrentBlade.top.GetSwatchColor());
    }

    public void PrevBlade()
    {
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().PrevBlade();

        model.ChangeBlade();

        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
        UpdateTypeIcons();
        UpdateModifyIcons();

        LayerSwatchButton.SetSwatchColor(model.CurrentBlade.top.GetSwatchColor());
    }

    /// <summary>
    /// Part changes only touch the modified snapshot, so the baseline from ModifyBlade stays fixed
    /// for comparison.
    /// </summary>
    public void PrevMiddle()
    {
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().PrevMiddle();

        model.ChangeBlade();

        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
        UpdateModifyIcons();

        DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
    }

    public void NextMiddle()
    {
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().NextMiddle();

        model.ChangeBlade();

        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
        UpdateModifyIcons();

        DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
    }

    public void PrevBottom()
    {
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().PrevBottom();

        model.ChangeBlade();

        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
        UpdateModifyIcons();
        
        // The disk swatch is also refreshed after a bottom-part change, in addition to the driver
        // swatch.
        DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
        DriverSwatchButton.SetSwatchColor(model.CurrentBlade.bottom.GetSwatchColor());
    }
    
    public void NextBottom()
    {
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().NextBottom();

        model.ChangeBlade();

        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
        UpdateModifyIcons();
        
        DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
        DriverSwatchButton.SetSwatchColor(model.CurrentBlade.bottom.GetSwatchColor());
    }

    /// <summary>
    /// Debounced: a second request within one second of the last modify or cancel is dropped. At 60
    /// fps that is about 60 frames of Update before it responds again.
    /// </summary>
    public void ModifyBlade()
    {
        if (mTimeSinceModifySelected > 1f)
        {
            mTimeSinceModifySelected = 0;
            ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().SeparateBlade();
            ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);

            // play modify audio
            AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Modify", 0, true);

            // Flips the current mode, so the "modify" button also leaves modify mode if pressed
            // while modifying.
            SwitchToModifyBlade(!mIsModifying);
        }
    }

    /// <summary>
    /// Resets the timer so ModifyBlade is blocked for a second after cancelling; the mode switch
    /// itself happens later in FuseStarted.
    /// </summary>
    public void Cancel()
    {
        mTimeSinceModifySelected = 0;
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().FuseBlade(true, FuseStarted);
    }

    /// <summary>
    /// Marks the save before fusing; FuseStarted writes the blade and then clears the flag.
    /// </summary>
    public void Save()
    {
        mNeedToSave = true;
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().FuseBlade(false, FuseStarted);
    }

    /// <summary>
    /// Remembers which slot to battle with, then opens the battle type chooser on top of this
    /// dialog.
    /// </summary>
    public void Play()
    {
        int bladeSlotIndex = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentSlot();
        BattleMenuModel.Instance.PreSelectedBladeSlotIndex = bladeSlotIndex;
        BattleTypeSelectDialog dialog = DialogManager.Instance.Show("BattleTypeSelectDialog", null, -1) as BattleTypeSelectDialog;
        if (dialog != null)
        {
    		// Backing out of the chooser clears the preselection; if the dialog is not a
    		// BattleTypeSelectDialog, no callback is set and the index stays set.
    		dialog.SetBackCallback(()=>{
            	BattleMenuModel.Instance.PreSelectedBladeSlotIndex = -1;
    		});
        }
    }
    
    /// <summary>
    /// Ignored while the dialog is exiting so a late tap cannot start a second state change.
    /// </summary>
    public void ScanBlade()
    {
        if (this.IsExiting == true)
        {
            return;
        }

        int bladeSlot = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentSlot();
        ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).NextState(BaseState.StateType.SCAN, bladeSlot, false);
    }

    /// <summary>
    /// Back in choose mode leaves to the grid at the current slot; back in modify mode behaves like
    /// Cancel.
    /// </summary>
    protected override void OnBack()
    {
        if (this.IsExiting == true)
            return;

        // model.State is set to "chooseBlade" or "modifyBlade" only in SwitchToModifyBlade.
        if (model.State == "chooseBlade")
        {
            ChooseBladesState chooseBlade = (GameStateManager.Instance.GetCurrentState() as ChooseBladesState);
            if( chooseBlade != null )
            {
                ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GoToGridState(chooseBlade.GetCurrentBladeSlotIndex());
            }
        }
        else
        {
            Cancel();        
        }
    }

    public void AvatarTrack()
    {
        if (this.IsExiting == true)
            return;

        avatarTrackButton.OnClick();
    }

    void SwitchToModifyBlade(bool modify)
    {
        // True when modify is false, so the first branch builds the choose layout and the else
        // branch the modify layout.
        bool isModifying = !modify;

        if (isModifying)
        {
            stats.Open(0);
            model.State = "chooseBlade";

            headline.ShowPanel();

            middlePartSelector.Close();
            bottomPartSelector.Close();

            middlePartSelector.UpdateContent(model.CurrentBlade.middle.PartName,
                model.CurrentBlade.middle.AliasName,
                model.CurrentBlade.middle.Level);
            bottomPartSelector.UpdateContent(model.CurrentBlade.bottom.PartName,
                model.CurrentBlade.bottom.AliasName,
                model.CurrentBlade.bottom.Level);
			ripFireUI.Close();
            LayerSwatchButton.Close();
            DiskSwatchButton.Close();
            DriverSwatchButton.Close();

            Icons.Reset();
            UpdateTypeIcons();

            modifyStats.Close();
            bladeSelector.Open();
            historyPanel.Open();

            ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
            UpdateTypeIcons();
        }
        else
        {
            stats.Close();
            // Modify layout: stats and blade list close; part selectors, rip fire, swatches and
            // the comparison panel open.
            model.State = "modifyBlade";

            modifyIcons.Reset();
            UpdateModifyIcons();

            headline.HidePanel();
            // A top with a fused layer has no separate middle part to swap, so its selector stays
            // closed.
            if (!model.CurrentBlade.top.FusedLayer)
                middlePartSelector.Open();

            bottomPartSelector.Open();
			ripFireUI.Open();
            BladeDriver bottom = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentBottom();
            if (bottom != null)
            {
                // The bottom is marked as switch-strike capable if it has a switch strike ability
                // or carries a BladePartSwitch component.
                if (bottom.SwitchStrikeAbility != BladeAbility.SwitchStrikeType.NONE
                    || bottom.gameObject.GetComponent<BladePartSwitch>() != null)
                    bottomPartSelector.SetSST(true);
                else
                    bottomPartSelector.SetSST(false);

                bottomPartSelector.SetIsSlingShock(bottom.IsSlingShock);
                bottomPartSelector.SetIsRipFire(bottom.RipFire);
            }


            LayerSwatchButton.Open();
            DiskSwatchButton.Open();
            DriverSwatchButton.Open();

            modifyStats.Open();
            bladeSelector.Close();
            historyPanel.Close();
        }

        // The flag changes only after the panels are set up, so UpdateStatBars sees the new mode
        // and draws without animation.
        mIsModifying = modify;
        UpdateStatBars(false);
    }

    /// <summary>
    /// Callback handed to FuseBlade by Cancel and Save; both paths flip the mode, and only Save
    /// writes the blade.
    /// </summary>
    void FuseStarted()
    {
        if (mNeedToSave)
        {
            ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().SaveCurrentBlade();
            mNeedToSave = false;
        }
        SwitchToModifyBlade(!mIsModifying);
        // Fires "bladeChange" so the panels show the fused, possibly saved, blade.
        model.ChangeBlade();
    }

    /// <summary>
    /// Handler for the model's "bladeChange" event: sets contest mode first, then, if the slot
    /// exists, refreshes history, headline, selectors and rip fire; the swatches are always
    /// updated.
    /// </summary>
    void onBladeChange()
    {
		int currentSlot = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetCurrentBladeSlotIndex();
		int contestId;
		// A contest blade cannot be modified and shows its promo progress; the timer and contest
		// navigation appear only while the challenge has time left.
		if (TryGetCurrentContestId(out contestId)) {
			
			bladeSelector.SetModifyEnabled(false);
			
			ElitePromo.gameObject.SetActive(true);
			
			ChooseBlade chooseBlade = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade();
			
			ElitePromo.Init(chooseBlade.GetCurrentTop(), PromoContestManager.Instance.GetContest(contestId));
			

			PromoConstestData  contest = PromoContestManager.Instance.GetContest(contestId);
				if (contest.ChallengeTimesUp == true) {
					bottomNavigation.SetContenstMode(false);
					ElitePromoTimer.Hide();
				}else {


					ElitePromoTimer.SetContest(contest);

					bottomNavigation.SetContenstMode(true);
					ElitePromoTimer.Show();
				}
		} else {
			bladeSelector.SetModifyEnabled(true);
			ElitePromo.gameObject.SetActive(false);
			bottomNavigation.SetContenstMode(false);
			ElitePromoTimer.Hide();
		}
		
		// An empty slot skips the panel refresh but still falls through to the swatch updates
		// below.
		if (PlayerSaveDataManager.Instance.GetBladeSlot(currentSlot) != null)
        {

			
			
            PlayerSaveDataManager.BladeSlot bs = PlayerSaveDataManager.Instance.GetBladeSlot(currentSlot);
            avatarTrackButton.UpdateStatus(bs);

			

			
			
			// The history panel's spirit is only replaced when the thumbnail differs, avoiding a
			// reload on every blade change.
			string newSpirit = BladeManager.Instance.GetBladeTop(PlayerSaveDataManager.Instance.GetBladeSlot(currentSlot).mTop).SpiritThumb;
            if (historyPanel.CurrentSpirit != newSpirit)
            {
                historyPanel.UpdateSpirit(newSpirit);
            }

            historyPanel.UpdateContent(bs);
            UpdateStatBars(true);

            // The headline's switch-strike flag uses the same test as the bottom part: an ability
            // other than NONE or a BladePartSwitch component.
            bool ss = false;
            BladeLayer top = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentTop();
            if (top != null)
            {
                if (top.SwitchStrikeAbility != BladeAbility.SwitchStrikeType.NONE
                    || top.gameObject.GetComponent<BladePartSwitch>() != null)
                    ss = true;
            }
			headline.ChangeContent(ss, CurrentSlotIsContest());

            BladeDriver bottom = ((ChooseBladesState)(GameStateManager.Instance.GetCurrentState())).GetChooseBlade().GetCurrentBottom();
            if (bottom != null)
            {
                if (bottom.SwitchStrikeAbility != BladeAbility.SwitchStrikeType.NONE
                    || bottom.gameObject.GetComponent<BladePartSwitch>() != null)
                    bottomPartSelector.SetSST(true);
                else
                    bottomPartSelector.SetSST(false);

                bottomPartSelector.SetIsSlingShock(bottom.IsSlingShock);
                bottomPartSelector.SetIsRipFire(bottom.RipFire);
            }

            middlePartSelector.UpdateContent(model.CurrentBlade.middle.PartName,
                model.CurrentBlade.middle.AliasName,
                model.CurrentBlade.middle.Level);
            bottomPartSelector.UpdateContent(model.CurrentBlade.bottom.PartName,
                model.CurrentBlade.bottom.AliasName,
                model.CurrentBlade.bottom.Level);
			ripFireUI.UpdateParts(model.CurrentBlade.middle,
				model.CurrentBlade.bottom);


        }


        // Runs for every blade change, whether or not the slot had data.
        LayerSwatchButton.SetSwatchColor(model.CurrentBlade.top.GetSwatchColor());
        DiskSwatchButton.SetSwatchColor(model.CurrentBlade.middle.GetSwatchColor());
        DriverSwatchButton.SetSwatchColor(model.CurrentBlade.bottom.GetSwatchColor());
    }

    /// <summary>
    /// Maps the baseline build's type to the Icons group; any type other than attack, defend or
    /// stamina is shown as balanced.
    /// </summary>
    void UpdateTypeIcons()
    {
        Ability.AbilityType at = mCurrentBladeStats.GetBladeType();
        if (at == Ability.AbilityType.ATTACK)
        {
            Icons.SetAsAttack();
        }
        else if (at == Ability.AbilityType.DEFEND)
        {
            Icons.SetAsDefense();
        }
        else if (at == Ability.AbilityType.STAMINA)
        {
            Icons.SetAsStamina();
        }
        else
        {
            Icons.SetAsBalanced();
        }
    }

    /// <summary>
    /// Same mapping as UpdateTypeIcons, but from the modified build to the modifyIcons group.
    /// </summary>
    void UpdateModifyIcons()
    {
        Ability.AbilityType at = mModifiedBladeStats.GetBladeType();
        if (at == Ability.AbilityType.ATTACK)
        {
            modifyIcons.SetAsAttack();
        }
        else if (at == Ability.AbilityType.DEFEND)
        {
            modifyIcons.SetAsDefense();
        }
        else if (at == Ability.AbilityType.STAMINA)
        {
            modifyIcons.SetAsStamina();
        }
        else
        {
            modifyIcons.SetAsBalanced();
        }
    }
}
