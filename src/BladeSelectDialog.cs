/*
 * Lists the player's saved blade slots as a grid of panels, lets the player pick one, and passes
 * the choice to whichever game state is current. Enter spawns an avatar scene, wires filter
 * navigation, and switches to locker mode when Parameter is 1. It then starts LoadBlades, which
 * sorts the slots, lays out and animates the panels, auto-selects one and finally calls Entered.
 * FilterBlades re-lays out only the panels matching an ability, and OnPanelClick is the shared
 * selection path that updates highlight, selected id, avatar and select button. Exit unhooks
 * events and destroys the panels and the avatar scene.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class BladeSelectDialog : DialogController
{
    public enum BladeSelectMode
    {
        SELECT, BEYLOCKER
    }
    /// <summary>
    /// Reset to SELECT in Enter and switched only by InitializeBeylockerMode; it decides whether
    /// panels get edit and battle handlers and whether those handlers act.
    /// </summary>
    private BladeSelectMode mode;

    public BladeSelectFilterNavigation FilterNavigation;
    public ScrollRect BladeScrollRect;
    public RectTransform BladeContainer;
    public RectTransform BladeListRect;
    public GameObject BladeSelectPanelPrefab;

    public RectTransform ScreenRect;

    public GameObject SelectButton;
    public SlidePanel SelectButtonSlide;

    public Text NoBladesText;

    public GameObject BeylockerModeButtons;
    public GameObject BattleTrackCompleteIndicator;

    private BladeSelectAvatarScene avatarScene;

    /// <summary>
    /// -1 means nothing selected yet; OnPanelClick checks it so the automatic first selection from
    /// LoadBlades plays no click sound.
    /// </summary>
    private int selectedBladeId = -1;
    /// <summary>
    /// Sorted copy built in LoadBlades; the panels list is filled in this same order.
    /// </summary>
    private List<PlayerSaveDataManager.BladeSlot> bladeSlots;

    /// <summary>
    /// Holds every panel created, including ones a filter has hidden; FilterBlades, FindPanel,
    /// OnPanelClick and ClearBlades all walk this full list.
    /// </summary>
    private List<BladeSelectPanel> panels = new List<BladeSelectPanel>();

    private List<string> spiritList;

    private BladeDescription selectedBladeDescription;

    public override void Enter()
    {
        base.Enter();

        // The avatar scene must exist before LoadBlades auto-selects a panel, because OnPanelClick
        // calls SetAvatar on it.
        var avatarGo = Instantiate(Resources.Load("Scenes/SelectBladeAvatarScene")) as GameObject;
        avatarGo.layer = LayerMask.NameToLayer("AvatarScene");
        
        avatarScene = avatarGo.GetComponent<BladeSelectAvatarScene>();

        FilterNavigation.Init();
        FilterNavigation.OnFilterClick += FilterBlades;

        // Closing instantly without animation before Open makes the button slide in from its
        // closed position rather than appearing already open.
        SelectButtonSlide.Init(0f, 0f, -44f, -344f);
        SelectButtonSlide.Close(0f, 0f, false);

        SelectButtonSlide.Open(1f, 0f);

        NoBladesText.gameObject.SetActive(false);

        quickNavigation.MenuButtonEnabled = false;

        mode = BladeSelectMode.SELECT;

        // Locker mode must be set before LoadBlades runs, since the coroutine reads mode when
        // initialising and wiring each panel.
        if (Parameter == 1)
        {
            InitializeBeylockerMode();
        }

        StartCoroutine(LoadBlades());

        // Subscribed only for Parameter 1, matching the conditional unsubscribe in Exit.
        if (Parameter == 1)
        {
            RCBladeController.Instance.OnDisconnect += OnDisconnect;
        }

        AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Bootup", 250, true);

    }
    /// <summary>
    /// Shows the locker buttons in place of the select button, clears any pre-selected battle slot
    /// and re-enables the menu button.
    /// </summary>
    private void InitializeBeylockerMode()
    {
        mode = BladeSelectMode.BEYLOCKER;

        if (BeylockerModeButtons != null)
        {
            BeylockerModeButtons.SetActive(true);
        }
        SelectButton.SetActive(false);

        if (BattleTrackCompleteIndicator != null)
        {
            // The indicator lights if any scanned, non-null slot has an active track whose end
            // time is strictly before the local time now; the loop stops at the first such slot.
            bool isComplete = false;
            DateTime now = DateTime.Now;
            int num = PlayerSaveDataManager.Instance.mBladeSlots.Count;
            for (int i = 0; i < num; i++)
            {
                var bladeSlot = PlayerSaveDataManager.Instance.GetBladeSlot(i);
                if (bladeSlot != null && bladeSlot.mWasScanned)
                {
                    if (bladeSlot.mTrackActive && DateTime.Compare(now, bladeSlot.mTrackEnd) > 0)
                    {
                        isComplete = true;
                        break;
                    }
                }
            }
            BattleTrackCompleteIndicator.SetActive(isComplete);
        }

        BattleMenuModel.Instance.PreSelectedBladeSlotIndex = -1;
        quickNavigation.MenuButtonEnabled = true;
    }

    /// <summary>
    /// Expects the current state to be an RCSelectState, the only case in which this handler is
    /// subscribed.
    /// </summary>
    void OnDisconnect(object sender, System.EventArgs e)
    {
        var state = GameStateManager.Instance.GetCurrentState();
        ((RCSelectState)state).GoBack();
    }

    /// <summary>
    /// Unsubscribes before base.Exit, then destroys every panel and the avatar scene; Exited is
    /// called last.
    /// </summary>
    public override void Exit(bool terminate)
    {
        if (Parameter == 1)
        {
            RCBladeController.Instance.OnDisconnect -= OnDisconnect;
        }

        base.Exit(terminate);

        ClearBlades();

        Destroy(avatarScene.gameObject);
        avatarScene = null;

        FilterNavigation.Kill();
        FilterNavigation.OnFilterClick -= FilterBlades;

        Exited();
    }

    /// <summary>
    /// Chooses the back action by current state type; the ChooseBladesState check is a separate if
    /// that sends the state to INTRO with -1.
    /// </summary>
    protected override void OnBack()
    {
        var state = GameStateManager.Instance.GetCurrentState();

        if (state is BladeSelectState)
        {
            ((BladeSelectState)state).GoBack();
        } 
        else if( state is RCSelectState)
        {
            RCBladeController.Instance.Disconnect();
            ((RCSelectState)state).GoBack();
        }

        if( state is ChooseBladesState)
        {
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO, -1);
        }
    }

    /// <summary>
    /// False until the list size animation's callback fires, so Update does not resize the rect
    /// while it is still animating.
    /// </summary>
    private bool buildOutComplete;

    private void OnBuiloutComplete()
    {
        buildOutComplete = true;
    }

    public void Update()
    {
        if (!buildOutComplete)
        {
            return;
        }

        // After build-out the list is kept at 65% of the screen every frame, the same factor used
        // for the animation target and the layout width.
        BladeListRect.sizeDelta = new Vector2(ScreenRect.rect.width * 0.65f, ScreenRect.rect.height * 0.65f);
    }

    /// <summary>
    /// In RCSelectState the choice is written to CurrentBlade and saved before continuing;
    /// BladeSelectState gets the id and description; any other state does nothing.
    /// </summary>
    public void OnSelectBlade()
    {
        var state = GameStateManager.Instance.GetCurrentState();

        if (state is RCSelectState)
        {
            PlayerSaveDataManager.Instance.CurrentBlade = selectedBladeId;
            PlayerSaveDataManager.Instance.SavePlayerData(false);
            ((RCSelectState)state).Continue();
        }
        else if (state is BladeSelectState)
        {
            ((BladeSelectState)state).HandleBladeSelect(selectedBladeId, selectedBladeDescription);
        }
    }

    private IEnumerator LoadBlades()
    {
        // Waits a frame so ScreenRect has a laid-out size before the grid math reads it.
        yield return new WaitForEndOfFrame();

        // Thumbnails are synced before LoadSlotThumb is called for each panel below.
        BladeThumbManager.Instance.SyncSlotThumbs(Parameter == 1);

        // Sorts by the top's sort name, ordinal and case-insensitive; OrderBy builds a new list,
        // so the saved slot order is untouched.
        bladeSlots = PlayerSaveDataManager.Instance.mBladeSlots.OrderBy(slot => BladeManager.Instance.GetBladeTop(slot.mTop).GetSortName(), StringComparer.OrdinalIgnoreCase).ToList();
       
        float screenWindth = ScreenRect.rect.width;

        // Five 116x150 columns across 65% of the screen width with six equal gaps; e.g. width 1280
        // gives container 832, excess 252, spacing 42.
        float panelWidth = 116f;
        float panelHeight = 150f;

        float totalPanelWidth = (panelWidth * 5f);
        float containerWidth = screenWindth * 0.65f;
        float excessSpace = containerWidth - totalPanelWidth;
        float spacing = excessSpace / 6f;

        int columnCount = 0;
        int rowCount = 0;

        float containerHeight = 0f;

        panels = new List<BladeSelectPanel>();

        for (int i = 0; i < bladeSlots.Count; i++)
        {
            var panelGo = Instantiate(BladeSelectPanelPrefab);
            var panel = panelGo.GetComponent<BladeSelectPanel>();

            panel.Init(bladeSlots[i], BladeThumbManager.Instance.LoadSlotThumb(bladeSlots[i], Parameter == 1), mode == BladeSelectMode.BEYLOCKER);
            panel.OnPanelClick += OnPanelClick;

            if (mode == BladeSelectMode.BEYLOCKER)
            {
                panel.OnPanelEditClick += OnPanelEditClick;
                panel.OnPanelBattleClick += OnPanelBattleClick;
            }

            panel.gameObject.transform.SetParent(BladeContainer);

            // With spacing 42, column 2 of row 1 lands at x = 42 + 232 + 84 = 358 and y = -42 -
            // 150 - 42 = -234.
            float x = spacing + (panelWidth * columnCount) + (spacing * columnCount);
            float y = -spacing + (-panelHeight * rowCount) + (-spacing * rowCount);

            panel.gameObject.transform.localPosition = new Vector3(x, y, 0f);
            panel.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            columnCount++;
            if (columnCount == 5)
            {
                columnCount = 0;
                rowCount++;
            }

            panels.Add(panel);

            // After the loop this is the last panel's bottom edge minus one gap; for y = -234 it
            // is -426, negated below to a content height of 426.
            containerHeight = y - (panelHeight ) - spacing;
        }

        BladeContainer.sizeDelta = new Vector2(0, -containerHeight);

        BladeSelectPanel selectedPanel = GetFirstCompatiblePanel(panels); 

        // Selecting first sets the avatar and select button; normalizedPosition then resets to the
        // top before ScrollToItem moves to the chosen panel.
        OnPanelClick(selectedPanel);

        BladeScrollRect.normalizedPosition = new Vector2(1f, 1f);

        ScrollToItem(selectedPanel);

        // Panels before the selected one share the base delay; the selected one and each after it
        // add 0.025s, e.g. selected at index 2 gives 0.5, 0.5, 0.525, 0.55.
        bool sawSelected = false;
        int delayCount = 0;

        for (int i = 0; i < panels.Count; i++)
        {
            var panel = panels[i];


            if (panel == selectedPanel)
            {
                sawSelected = true;
            }

            if (sawSelected)
            {
                delayCount++;
            }

            Vector3 panelPos = panel.transform.localPosition;

            const float PANEL_DELAY = 0.025f;
            float th = (delayCount * PANEL_DELAY) + 0.5f;

            // Each panel animates up from 1000 units below its laid-out position over 0.5 seconds.
            panel.gameObject.AnimateUIPositionTo(panelPos, 0.5f, EaseMode.Out, EaseType.Exponential, new Vector2(panelPos.x, panelPos.y - 1000f), th);
        }

        float screenWidth = ScreenRect.rect.width; 
        float screenHeight = ScreenRect.rect.height;

        buildOutComplete = false;

        // The list rect grows from zero height to 65% of the screen; OnBuiloutComplete then lets
        // Update take over sizing.
        BladeListRect.gameObject.AnimateSizeTo(new Vector2(screenWidth * 0.65f, screenHeight * 0.65f), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector2(screenWidth * 0.65f, 0f), 0.5f, OnBuiloutComplete);

        Entered();
    }

    /// <summary>
    /// Hides every panel and ends and removes any running position animation so an old tween cannot
    /// move a panel after it is re-laid out; NONE keeps all panels.
    /// </summary>
    private void FilterBlades(Ability.AbilityType type, float buildoutDelay = 0f)
    {
        List<BladeSelectPanel> filtered = new List<BladeSelectPanel>();

        for (int i = 0; i < panels.Count; i++)
        {
            panels[i].gameObject.SetActive(false);

            var anim = panels[i].gameObject.GetComponent<AnimateAnchoredPosition>();
            if (anim != null)
            {
                anim.ForceEnd();
                DestroyImmediate(anim);
            }

            if (panels[i].BladeAbility == type)
            {
                filtered.Add(panels[i]);
            }

            if( type == Ability.AbilityType.NONE)
            {
                filtered.Add(panels[i]);
            }
        }

        // Same grid math as LoadBlades, applied only to the filtered panels so hidden ones leave
        // no gaps.
        float screenWindth = ScreenRect.rect.width;

        float panelWidth = 116f;
        float panelHeight = 150f;

        float totalPanelWidth = (panelWidth * 5f);
        float containerWidth = screenWindth * 0.65f;
        float excessSpace = containerWidth - totalPanelWidth;
        float spacing = excessSpace / 6f;

        int columnCount = 0;
        int rowCount = 0;

        float containerHeight = 0f;

        for (int i = 0; i < filtered.Count; i++)
        {
            var panel = filtered[i];

            float x = spacing + (panelWidth * columnCount) + (spacing * columnCount);
            float y = -spacing + (-panelHeight * rowCount) + (-spacing * rowCount);

            panel.gameObject.transform.localPosition = new Vector3(x, y, 0f);
            panel.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            columnCount++;
            if (columnCount == 5)
            {
                columnCount = 0;
                rowCount++;
            }

            panel.gameObject.SetActive(true);

            containerHeight = y - (panelHeight) - spacing;
        }

        BladeContainer.sizeDelta = new Vector2(0, -containerHeight);

        BladeScrollRect.normalizedPosition = new Vector2(1f, 1f);
        
        // With no matches the message has "#ability" replaced by the ability name and is
        // upper-cased, and the select button slides away; the previous selection is kept.
        if (filtered.Count == 0)
        {
            string noBladesStr = Translator.Instance.Token("blade_select_no_blades");
            noBladesStr = noBladesStr.Replace("#ability", Ability.GetAbilityString(type));

            NoBladesText.text = noBladesStr.ToUpper();
            NoBladesText.gameObject.SetActive(true);

            if (SelectButtonSlide.IsOpen)
            {
                SelectButtonSlide.Close(0f, 0f, true);
            }
        }
        else
        {
            var selectedPanel = GetFirstCompatiblePanel(filtered); 

            OnPanelClick(selectedPanel);
            ScrollToItem(selectedPanel);

            NoBladesText.gameObject.SetActive(false);
            
            bool sawSelected = false;
            int delayCount = 0;

            for (int i = 0; i < filtered.Count; i++)
            {
                var panel = filtered[i];

                if (panel == selectedPanel)
                {
                    sawSelected = true;
                }

                if (sawSelected)
                {
                    delayCount++;
                }

                Vector3 panelPos = panel.transform.localPosition;

                const float PANEL_DELAY = 0.025f;
                // Uses buildoutDelay, 0 by default, so without it panels up to the selected one
                // start animating at once.
                float th = (delayCount * PANEL_DELAY) + buildoutDelay;

                panel.gameObject.AnimateUIPositionTo(panelPos, 0.5f, EaseMode.Out, EaseType.Exponential, new Vector2(panelPos.x, panelPos.y - 1000f), th);
            }
        }
    }

    /// <summary>
    /// Prefers the panel for the current blade slot (the ChooseBladesState slot when in that state)
    /// if compatible, then the first compatible panel, then the first panel; the list must be
    /// non-empty.
    /// </summary>
    BladeSelectPanel GetFirstCompatiblePanel(List<BladeSelectPanel> panels)
    {
        int currentBlade = PlayerSaveDataManager.Instance.CurrentBlade;
        var currentState = GameStateManager.Instance.GetCurrentState();
        if (currentState is ChooseBladesState)
        {
            currentBlade = ((ChooseBladesState)currentState).GetCurrentBladeSlotIndex();
        }

        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].BladeSlot.mIndex == currentBlade && panels[i].IsCompatible)
            {
                return panels[i];
            }
        }

        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].IsCompatible)
            {
                return panels[i];
            }
        }

        return panels[0];
    }

    /// <summary>
    /// Searches all panels, hidden ones included; returns null when no panel has that slot index.
    /// </summary>
    public BladeSelectPanel FindPanel(int bladeSlotIndex)
    {
        foreach (BladeSelectPanel panel in panels)
        {
            if (panel.BladeSlot.mIndex == bladeSlotIndex)
            {
                return panel;
            }
        }
        return null;
    }

    /// <summary>
    /// Unhooks the click handler and destroys each panel's game object.
    /// </summary>
    private void ClearBlades()
    {
        foreach (BladeSelectPanel panel in panels)
        {
            panel.OnPanelClick -= OnPanelClick;
            Destroy(panel.gameObject);
        }
    }

    /// <summary>
    /// Sets content y to -(viewport y + panel y), so a panel at y -234 with the viewport at 0
    /// scrolls content by 234, clamped between 0 and content height minus viewport height.
    /// </summary>
    public void ScrollToItem(BladeSelectPanel panel)
    {
        Vector2 viewportSpace = BladeScrollRect.viewport.localPosition;
        Vector2 panelSpace = panel.transform.localPosition;

        Vector2 contentSpace = BladeScrollRect.content.localPosition;

        contentSpace.y = -(viewportSpace.y + panelSpace.y);
        contentSpace.y = Mathf.Clamp(contentSpace.y, 0f, BladeScrollRect.content.rect.height - BladeScrollRect.viewport.rect.height);

        BladeScrollRect.content.localPosition = contentSpace;
    }

    /// <summary>
    /// Public entry into the same selection path as a real click.
    /// </summary>
    public void ForcePanelClick(BladeSelectPanel panel)
    {
        OnPanelClick(panel);

    }
    /// <summary>
    /// Marks only the given panel selected and moves it to the last sibling so it draws over its
    /// neighbours, then updates id, description, avatar and the ChooseBladesState slot.
    /// </summary>
    void OnPanelClick(BladeSelectPanel panel)
    {
        if (selectedBladeId != -1)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/Button_Small", 0, true);
        }

        foreach (BladeSelectPanel loopPanel in panels)
        {
            if (panel == loopPanel)
            {
                loopPanel.SetSelected(true);
                loopPanel.transform.SetAsLastSibling();
            }
            else
            {
                loopPanel.SetSelected(false);
            }
        }

        selectedBladeId = panel.BladeSlot.mIndex;
        selectedBladeDescription = panel.GetBladeDescription();

        avatarScene.SetAvatar(panel.SpiritName, panel.SpiritColor);

        var state = GameStateManager.Instance.GetCurrentState();
        if (state is ChooseBladesState)
        {
            ((ChooseBladesState)state).GetChooseBlade().SetCurrentSlot(selectedBladeId, true);
        }

        // The select button is visible only while the selected panel is compatible.
        if (!panel.IsCompatible)
        {
            if (SelectButtonSlide.IsOpen)
            {
                SelectButtonSlide.Close(0f, 0f, true);
            }
        }
        else
        {
            if (!SelectButtonSlide.IsOpen)
            {
                SelectButtonSlide.Open(0f, 0f);
            }
        }
    }
    /// <summary>
    /// Acts only in locker mode while the current state is ChooseBladesState.
    /// </summary>
    void OnPanelEditClick(BladeSelectPanel panel)
    {
        var state = GameStateManager.Instance.GetCurrentState();
        if (mode != BladeSelectMode.BEYLOCKER || !(state is ChooseBladesState))
        {
            return;
        }
        ((ChooseBladesState)state).GoToEditState(panel.BladeSlot.mIndex);
    }
    /// <summary>
    /// Stores the slot as pre-selected before showing the battle type dialog; backing out of that
    /// dialog resets it to -1, the same value InitializeBeylockerMode sets.
    /// </summary>
    void OnPanelBattleClick(BladeSelectPanel panel)
    {
        var state = GameStateManager.Instance.GetCurrentState();
        if (mode != BladeSelectMode.BEYLOCKER || !(state is ChooseBladesState))
        {
            return;
        }
        var preBladeSlotIndex = panel.BladeSlot.mIndex;
        BattleMenuModel.Instance.PreSelectedBladeSlotIndex = preBladeSlotIndex;

        var battleTypeDialog = DialogManager.Instance.Show("BattleTypeSelectDialog", null, -1) as BattleTypeSelectDialog;
        if (battleTypeDialog != null)
        {
            battleTypeDialog.SetBackCallback(() =>
            {
                BattleMenuModel.Instance.PreSelectedBladeSlotIndex = -1;
            });
        }
    }
    /// <summary>
    /// Moves to the store state with parameter 0.
    /// </summary>
    public void OnStoreClicked()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.STORE, 0);
    }

    /// <summary>
    /// Moves to the scan state with parameter 0.
    /// </summary>
    public void OnScanClicked()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SCAN, 0);
    }

    /// <summary>
    /// Passes the selected slot id, which is still -1 if nothing has been selected.
    /// </summary>
    public void OnBattleTrackClicked()
    {
        int bladeIndex = selectedBladeId;
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_TRACKS, bladeIndex);
    }


}
