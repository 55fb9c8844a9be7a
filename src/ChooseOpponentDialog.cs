/*
 * Drives the opponent-picking dialog, where the player cycles through top, middle and bottom blade
 * parts and sets a level for each one. It shows the combined stats, the type icon, the
 * switch-strike and sling-shock markers, the rip-fire panel and the spirit thumbnail. The selected
 * parts live in the chooser held by the current game state, which every method reaches by casting
 * that state to ChooseOpponentState, so the cast throws if another state is current. Enter
 * registers the swipe and level-change handlers and Exit removes them, and the first Update after
 * entering syncs every widget. Each swipe is routed by its height to the Next or Prev method for
 * one part, and that method refreshes the labels, then the stats, then the icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseOpponentDialog : DialogController
{
    public OpponentLevelSelect topLevelSelect;
    public OpponentLevelSelect middleLevelSelect;
    public OpponentLevelSelect bottomLevelSelect;
    public GameObject middleSelect;

    /// <summary>
    /// Screen area used to decide which part row a swipe targets; HandleSwipe reads its sizeDelta
    /// to get the band limits.
    /// </summary>
    [SerializeField]
    private RectTransform swipeZone;
    [SerializeField]
    private BladeRoomStatController attackStats;
    [SerializeField]
    private BladeRoomStatController burstStats;
    [SerializeField]
    private BladeRoomStatController defenseStats;
    [SerializeField]
    private BladeRoomStatController weightStats;
    [SerializeField]
    private BladeRoomStatController agilityStats;
    [SerializeField]
    private BladeRoomStatController staminaStats;
    [SerializeField]
    private BladeRoomTypeIconGroup icons;
    [SerializeField]
    private GameObject disabledBurst;
    [SerializeField]
    private OpponentSelectRipFireController ripFireUI;

    /// <summary>
    /// Moved between the two anchored positions below by UpdateSST, depending on whether the
    /// driver's switch-strike marker is shown.
    /// </summary>
    [SerializeField]
    private RectTransform slingShockIcon;
    [SerializeField]
    private Vector2 slingShockSSTPosition;
    [SerializeField]
    private Vector2 slingShockNormalPosition;

	public SpiritThumbsController spiritThumb;

    /// <summary>
    /// Stats buffer that is reused across refreshes: UpdateStats fills it from the chooser and
    /// UpdateTypeIcons reads the blade type from it, so the icons are only current after a stats
    /// refresh.
    /// </summary>
    private BladeManager.BladeStats mBladeStats;

    /// <summary>
    /// False until the first Update has pushed the current parts into every widget; Initialize and
    /// Exit clear it, so the next Update after entering repeats the full sync.
    /// </summary>
    private bool mInitialized;

	public GameObject LayerSSTLogo;
	public GameObject DriverSSTLogo;
    /// <summary>
    /// Allocates the stats buffer once per Initialize and marks the dialog as not yet synced before
    /// the base setup runs.
    /// </summary>
    public override bool Initialize(string name)
    {
        mBladeStats = new BladeManager.BladeStats();

        mInitialized = false;

		base.Initialize(name);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// Hooks both swipe directions and the "change" event of each level selector, initialising each
	/// selector before its listener is added; Exit removes exactly these handlers, so any handler
	/// added here needs a matching removal there.
	/// </summary>
	public override void Enter()
	{
		base.Enter();

        AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Bootup", 0, true);

        InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDLEFT, HandleLeftSwipe);
        InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDRIGHT, HandleRightSwipe);

        this.topLevelSelect.Init();
        this.topLevelSelect.dispatch.AddEventListener("change", this.onPartLevelChange);
        this.middleLevelSelect.Init();
        this.middleLevelSelect.dispatch.AddEventListener("change", this.onPartLevelChange);
        this.bottomLevelSelect.Init();
        this.bottomLevelSelect.dispatch.AddEventListener("change", this.onPartLevelChange);
        
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		DisableInput();
        
        this.topLevelSelect.dispatch.RemoveEventListener("change", this.onPartLevelChange);
        this.middleLevelSelect.dispatch.RemoveEventListener("change", this.onPartLevelChange);
        this.bottomLevelSelect.dispatch.RemoveEventListener("change", this.onPartLevelChange);

        mInitialized = false;

		Exited();
	}
    /// <summary>
    /// Runs the one-time sync deferred from Enter: it restarts the spirit thumbnail for the current
    /// top even if the id is unchanged, writes part and alias names into all three selectors, then
    /// refreshes stats, type icons and SST markers in that order, because UpdateTypeIcons reads
    /// what UpdateStats stores.
    /// </summary>
    void Update()
    {
        if (!mInitialized)
        {
			string spiritID =  ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().SpiritThumb;
			spiritThumb.Close();
			spiritThumb.Init(spiritID);
			spiritThumb.Open(true);

            topLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().PartName);
            middleLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().PartName);
            bottomLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom().PartName);

            topLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().AliasName);
            middleLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().AliasName);
            bottomLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom().AliasName);

            UpdateStats();
            UpdateTypeIcons();
            UpdateSST();

            mInitialized = true;
        }
    }

    public void Back()
    {
        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GoBack();
    }

    /// <summary>
    /// Tells the state to play first, then collects the three part ids through ref arguments and
    /// pairs them with the selectors' current levels in a BladeDescription under the custom
    /// exhibition mode.
    /// </summary>
    public void Play()
    {
        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).Play();
    
        BladePartId topName = null;
        BladePartId middleName = null;
        BladePartId bottomName = null;

        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetNames(ref topName, ref middleName, ref bottomName);

        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_CUSTOM;
        BladeDescription bladeDescription = new BladeDescription(
            topName, middleName, bottomName,
            this.topLevelSelect.Level, this.middleLevelSelect.Level, this.bottomLevelSelect.Level
        );
    }

    /// <summary>
    /// Advances the top part; the spirit thumbnail is closed and reopened only when the new top has
    /// a different spirit id, and stats, icons and SST markers are all refreshed because the top
    /// decides both the middle row's visibility and the layer marker.
    /// </summary>
    public void NextTop()
    {
        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextTop();
		string spiritID = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().SpiritThumb;

		//Update spirit thumbs 
		if (spiritThumb.CurrentSpiritID != spiritID)
		{
			spiritThumb.Close();
			spiritThumb.Init(spiritID);
			spiritThumb.Open(true);
		}

        topLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().PartName);
        topLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().AliasName);

        UpdateStats();
        UpdateTypeIcons();
        UpdateSST();
    }

    /// <summary>
    /// Mirror of NextTop that steps the top part backwards.
    /// </summary>
    public void PrevTop()
    {
        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevTop();
		string spiritID = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().SpiritThumb;

		//Update spirit thumbs 
		if (spiritThumb.CurrentSpiritID != spiritID)
		{
			spiritThumb.Close();
			spiritThumb.Init(spiritID);
			spiritThumb.Open(true);
		}

        topLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().PartName);
        topLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().AliasName);

        UpdateStats();
        UpdateTypeIcons();
        UpdateSST();
    }

    /// <summary>
    /// Changes only the middle part; UpdateSST is not called because it reads only the top and
    /// bottom parts.
    /// </summary>
    public void NextMiddle()
    {
        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextMiddle();
        middleLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().PartName);
        middleLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().AliasName);
        UpdateStats();
        UpdateTypeIcons();
    }

    public void PrevMiddle()
    {
        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevMiddle();
        middleLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().PartName);
        middleLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().AliasName);
        UpdateStats();
        UpdateTypeIcons();
    }

    /// <summary>
    /// After stepping the bottom part, the middle labels are rewritten too, so they show whatever
    /// middle the chooser reports after the change; then all three refresh steps follow.
    /// </summary>
    public void NextBottom()
    {
        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextBottom();
        bottomLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom().PartName);
        bottomLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom().AliasName);
        middleLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().PartName);
        middleLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().AliasName);
        UpdateStats();
        UpdateTypeIcons();
        UpdateSST();
    }

    /// <summary>
    /// Mirror of NextBottom that steps the bottom part backwards.
    /// </summary>
    public void PrevBottom()
    {
        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevBottom();
        bottomLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom().PartName);
        bottomLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom().AliasName);
        middleLevelSelect.UpdatePart(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().PartName);
        middleLevelSelect.UpdateAlias(((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle().AliasName);
        UpdateStats();
        UpdateTypeIcons();
        UpdateSST();
    }

    /// <summary>
    /// Shows a marker for the layer or the driver when that part has a BladePartSwitch component or
    /// a SwitchStrikeAbility other than NONE; either test alone is enough.
    /// </summary>
    private void UpdateSST()
    {
		var sstFusionLayer = false;
		var sstFusionDriver = false;

        var topLayer = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop();
        var bottomDriver = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom();
		
		//SST case 1
		//check BladePartSwitch script
		if (topLayer.GetComponent<BladePartSwitch>() != null) 
			sstFusionLayer = true;
		
		//SST case 2
		//compare to 'normal' layer enum
		if (topLayer.SwitchStrikeAbility != Ability.BladeAbilityType.NONE) 
			sstFusionLayer = true;
		
		//SST case 3
		//check BladePartSwitch script
		if (bottomDriver.GetComponent<BladePartSwitch>() != null) 
			sstFusionDriver = true;

		//SST case 4
		//compare to 'normal' driver enum
		if (bottomDriver.SwitchStrikeAbility != Ability.BladeAbilityType.NONE) 
			sstFusionDriver = true;

        LayerSSTLogo.SetActive(sstFusionLayer);
        DriverSSTLogo.SetActive(sstFusionDriver);

        //SST case 5
        slingShockIcon.gameObject.SetActive(bottomDriver.IsSlingShock);
        // The sling-shock icon's visibility comes from IsSlingShock alone, but its position
        // depends on the driver marker: while that marker is active the icon sits at
        // slingShockSSTPosition, otherwise at slingShockNormalPosition.
        slingShockIcon.anchoredPosition = (sstFusionDriver) ? (slingShockSSTPosition) : (slingShockNormalPosition);
    }

    /// <summary>
    /// Listener for every selector's "change" event; it recomputes the stat bars from the new
    /// levels.
    /// </summary>
    private void onPartLevelChange()
    {
        this.UpdateStats();
    }

    /// <summary>
    /// Hides the middle level selector and its picker when the top is a fused layer, then copies
    /// the current part stats into mBladeStats and sets each of the six bars from the three
    /// selectors' levels; the middle level is still passed while the middle row is hidden.
    /// </summary>
    private void UpdateStats()
    { 
		BladeLayer layer = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop();
		if (layer.FusedLayer)
		{
            middleLevelSelect.gameObject.SetActive(false);
            middleSelect.SetActive(false);
		}
		else
		{
            //make back to normal
            middleLevelSelect.gameObject.SetActive(true);
            middleSelect.SetActive(true);
		}

        BladeDisk disk = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle();
        BladeDriver driver = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom();

        ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(this.mBladeStats);

        this.attackStats.SetStat(this.mBladeStats.GetAttack(this.topLevelSelect.Level, this.middleLevelSelect.Level, this.bottomLevelSelect.Level));
        this.defenseStats.SetStat(this.mBladeStats.GetDefense(this.topLevelSelect.Level, this.middleLevelSelect.Level, this.bottomLevelSelect.Level));
        this.staminaStats.SetStat(this.mBladeStats.GetStamina(this.topLevelSelect.Level, this.middleLevelSelect.Level, this.bottomLevelSelect.Level));
        this.weightStats.SetStat(this.mBladeStats.GetWeight(this.topLevelSelect.Level, this.middleLevelSelect.Level, this.bottomLevelSelect.Level));
        this.agilityStats.SetStat(this.mBladeStats.GetAgility(this.topLevelSelect.Level, this.middleLevelSelect.Level, this.bottomLevelSelect.Level));
        this.burstStats.SetStat(this.mBladeStats.GetBurst(this.topLevelSelect.Level, this.middleLevelSelect.Level, this.bottomLevelSelect.Level));

		// The rip-fire panel is refilled with the current disk and driver and opened only for
		// drivers with RipFire; any other driver closes it.
		if (driver.RipFire)
		{
			ripFireUI.UpdateParts(disk, driver);
			ripFireUI.Open();
		}
		else
		{
			ripFireUI.Close();
		}
    }

    /// <summary>
    /// Public so the swipe handlers can be dropped outside Exit; the level-selector listeners are
    /// left in place here.
    /// </summary>
    public void DisableInput()
    {
		InputManager.Instance.RemoveEventHandler(HandleLeftSwipe);
		InputManager.Instance.RemoveEventHandler(HandleRightSwipe);
    }
    
    /// <summary>
    /// Maps the blade type stored by the last UpdateStats onto the icon group; any value other than
    /// ATTACK, DEFEND or STAMINA shows the balanced icon.
    /// </summary>
    private void UpdateTypeIcons()
    {
        Ability.AbilityType bladeType = this.mBladeStats.GetBladeType();

        if (bladeType == Ability.AbilityType.ATTACK)
        {
            icons.SetAsAttack();
        }
        else if (bladeType == Ability.AbilityType.DEFEND)
        {
            icons.SetAsDefense();
        }
        else if (bladeType == Ability.AbilityType.STAMINA)
        {
            icons.SetAsStamina();
        }
        else
        {
            icons.SetAsBalanced();
        }
    }

	/// <summary>
	/// Left swipes step backwards (prev is true) and right swipes step forwards.
	/// </summary>
	void HandleLeftSwipe(Vector2 pos)
	{
		HandleSwipe(pos.x, pos.y, true);
	}

	void HandleRightSwipe(Vector2 pos)
	{
		HandleSwipe(pos.x, pos.y, false);
	}

	/// <summary>
	/// Converts the screen point into swipeZone's local space through the UI camera and picks a row
	/// by height: at or above half the height is the top row, strictly between the two half heights
	/// is the middle row, and at or below minus half is the bottom row. Points farther than half
	/// the width to either side are ignored. Example: with sizeDelta (400, 200), local (50, 100)
	/// hits the top row, (50, 0) the middle, (50, -100) the bottom and (250, 0) nothing.
	/// </summary>
	void HandleSwipe(float x, float y, bool prev)
	{
        Vector2 swipePos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(swipeZone, new Vector2(x, y), UIManager.Instance.UICamera, out swipePos);

        // The bands are symmetric around the zone's local origin, with sizeDelta taken as the
        // zone's width and height.
        float topBandPos = swipeZone.sizeDelta.y / 2f;
        float bottomBandPos = -swipeZone.sizeDelta.y / 2f;

        if (Mathf.Abs(swipePos.x) > (swipeZone.sizeDelta.x / 2f))
            return;

        if (swipePos.y >= topBandPos)
        {
            if (prev)
                PrevTop();
            else
                NextTop();
        }
        else if (swipePos.y > bottomBandPos && swipePos.y < topBandPos)
        {
            if (prev)
                PrevMiddle();
            else
                NextMiddle();
        }
        else
        {
            if (prev)
                PrevBottom();
            else
                NextBottom();
        }

	}
}
