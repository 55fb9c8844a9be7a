/*
 * Runs a step-by-step tutorial overlay on the blade-choosing screen, moving one page forward each
 * time NextTutorialPage is called. Enter may preselect a slot away from the target, resets the
 * state to None and shows the first page. Each step goes through SwitchTo, which hides every page,
 * shows the next one above a dimmer, and lends an optional highlighted object to this dialog so it
 * draws above the dimmer too. Saved tutorial flags pick the start: the full walkthrough before the
 * first battle, a single continue page after it, or an immediate close.
 */
using UnityEngine;

public class ChooseBladeTutorialDialog : DialogController 
{
    [SerializeField]
    private CanvasGroup tutorialDimmer;
    [SerializeField]
    private GameObject welcomeTutorial;

    [SerializeField]
    private GameObject selectBladeTutorial;
    [SerializeField]
    private GameObject selectBladeTutorialContainer;
    [SerializeField]
    private GameObject selectBladeTutorialArrow;

    [SerializeField]
    private GameObject editBladeTutorial;
    [SerializeField]
    private GameObject editBladeTutorialContainer;
    [SerializeField]
    private GameObject editBladeTutorialArrow;

    [SerializeField]
    private GameObject bladeTypeTutorial;
    [SerializeField]
    private GameObject avatarTrackTutorial;
    [SerializeField]
    private GameObject statsTutorial;
    [SerializeField]
    private GameObject storeTutorial;
    [SerializeField]
    private GameObject battleHistoryTutorial;
    [SerializeField]
    private GameObject scanTutorial;
    [SerializeField]
    private GameObject battleTutorial;

    [SerializeField]
    private GameObject continueTutorial;

    [SerializeField]
    private GameObject modifyTutorial;

    /// <summary>
    /// Declaration order is not page order; NextTutorialPage defines the sequence Welcome,
    /// SelectBlade, EditBlade, BladeType, Stats, Modify, Store, BattleHistory, Scan, AvatarTrack,
    /// Battle.
    /// </summary>
    private enum TutorialState
    {
        None,
        Welcome,
        SelectBlade,
        EditBlade,
        BladeType,
        Stats,
        AvatarTrack,
        Store,
        BattleHistory,
        Scan,
        Battle,
        Modify,
        Continue
    }

    /// <summary>
    /// Page currently shown; NextTutorialPage reads it to pick the next page and SwitchTo writes it
    /// as its last step.
    /// </summary>
    private TutorialState tutorialState;
    /// <summary>
    /// Set by SetupTargetBladePanel during the Welcome step and reused as the highlight for the
    /// SelectBlade and EditBlade pages.
    /// </summary>
    private BladeSelectPanel targetBladePanel;
    /// <summary>
    /// Stays -1 unless Enter finds the state in grid mode before the first battle is done, so later
    /// lookups by this index find no panel in that case.
    /// </summary>
    private int targetBladeIndex = -1;

    /// <summary>
    /// Object currently reparented under this dialog and its original parent, kept so the next
    /// SwitchTo can put it back.
    /// </summary>
    private Transform tempHighlightObject;
    private Transform tempHighlightPreviousParent;

    public override void Enter()
    {
        base.Enter();

        ChooseBladesState chooseBladesState = GameStateManager.Instance.GetCurrentState() as ChooseBladesState;
        if (chooseBladesState != null && chooseBladesState.InGridState() &&
            !PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.FirstBattle))
        {
            // Moves the current slot two away from the target so the player has to select the
            // target, e.g. target 3 selects 1, while target 1 gives -1 and so selects 3.
            targetBladeIndex = chooseBladesState.GetCurrentBladeSlotIndex();
            int selectIndex = targetBladeIndex - 2;
            if (selectIndex < 0)
                selectIndex = targetBladeIndex + 2;
            chooseBladesState.GetChooseBlade().SetCurrentSlot(selectIndex, true);
        }

        // Starting from None lets NextTutorialPage choose the first page from the saved flags.
        tutorialState = TutorialState.None;
        NextTutorialPage();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// Shows tutorialPage, or with null hides the dimmer and all pages, then records newState.
    /// </summary>
    private void SwitchTo(GameObject tutorialPage, GameObject highlightObject, TutorialState newState)
    {
        tutorialDimmer.transform.SetAsLastSibling();

        // Returns the previous highlight to its own parent, keeping its world position, before any
        // new one is taken.
        if (tempHighlightObject != null)
        {
            tempHighlightObject.SetParent(tempHighlightPreviousParent, true);
            tempHighlightObject = null;
            tempHighlightPreviousParent = null;
        }

        if (tutorialPage != null)
        {
            tutorialPage.transform.SetAsLastSibling();
            if (!tutorialDimmer.gameObject.activeSelf)
                tutorialDimmer.gameObject.SetActive(true);

            // The highlight is moved under this dialog with its world position kept and placed
            // last, so it draws above both the dimmer and the page.
            if (highlightObject != null)
            {
                tempHighlightObject = highlightObject.transform;
                tempHighlightPreviousParent = tempHighlightObject.parent;
                highlightObject.transform.SetParent(this.transform, true);
                highlightObject.transform.SetAsLastSibling();
            }

        }
        else
        {
            tutorialDimmer.gameObject.SetActive(false);
        }

        // All pages are hidden and only tutorialPage is turned back on, so earlier pages never
        // stay visible.
        welcomeTutorial.SetActive(false);

        selectBladeTutorial.SetActive(false);
        editBladeTutorial.SetActive(false);

        bladeTypeTutorial.SetActive(false);
        statsTutorial.SetActive(false);
        avatarTrackTutorial.SetActive(false);
        storeTutorial.SetActive(false);
        battleHistoryTutorial.SetActive(false);
        scanTutorial.SetActive(false);
        battleTutorial.SetActive(false);
        modifyTutorial.SetActive(false);

        continueTutorial.SetActive(false);

        if (tutorialPage != null)
        {
            tutorialPage.SetActive(true);
        }

        ChooseBladesState chooseBladesState = GameStateManager.Instance.GetCurrentState() as ChooseBladesState;
        // Pages from BladeType on, including Continue, need the edit view, so the state is
        // switched into edit mode on the current slot if it is not there already.
        if (chooseBladesState != null && !chooseBladesState.InEditState())
        {
            if (newState == TutorialState.BladeType ||
                newState == TutorialState.Stats ||
                newState == TutorialState.AvatarTrack ||
                newState == TutorialState.Store ||
                newState == TutorialState.BattleHistory ||
                newState == TutorialState.Scan ||
                newState == TutorialState.Battle ||
                newState == TutorialState.Modify ||
                newState == TutorialState.Continue)
            {
                chooseBladesState.GoToEditState(chooseBladesState.GetCurrentBladeSlotIndex());
            }
        }

        tutorialState = newState;
    }

    /// <summary>
    /// Called by Enter and by the click handlers SetupTargetBladePanel attaches to the target
    /// panel; each call shows the page after tutorialState.
    /// </summary>
    public void NextTutorialPage()
    {
        switch (tutorialState)
        {
            // Before the first battle the welcome page starts the walkthrough; after it, the
            // continue page shows until its flag is set; otherwise the dialog clears and closes.
            case TutorialState.None:
                {
                    if (!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.FirstBattle))
                    {
                        SwitchTo(welcomeTutorial, null, TutorialState.Welcome);
                    }
                    else if (!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.ContinueAfterBattle))
                    {
                        SwitchTo(continueTutorial, null, TutorialState.Continue);
                    }
                    else
                    {   
                        SwitchTo(null, null, TutorialState.None);
                        Close();
                    }
                }
                break;

            case TutorialState.Welcome:
                {
                    // The current state is cast directly here, so it must be a ChooseBladesState
                    // at this point.
                    if (((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).InGridState())
                    {
                        SetupTargetBladePanel();
                        SwitchTo(selectBladeTutorial, targetBladePanel.gameObject, TutorialState.SelectBlade);
                    }
                    // Checked separately from the grid branch; if neither mode holds, the state
                    // stays Welcome and the page remains.
                    if (((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).InEditState())
                    {
                        SwitchTo(bladeTypeTutorial, null, TutorialState.BladeType);
                    }
                }
                break;

            case TutorialState.SelectBlade:
                {
                    // Selects the target slot and forces its panel click, then keeps the same
                    // panel highlighted for the edit page.
                    DoBladeSelection(targetBladeIndex);
                    SwitchTo(editBladeTutorial, targetBladePanel.gameObject, TutorialState.EditBlade);
                }
                break;

            case TutorialState.EditBlade:
                {
                    SwitchTo(bladeTypeTutorial, null, TutorialState.BladeType);
                }
                break;

            case TutorialState.BladeType:
                {
                    // May be null when the ChooseBladeDialog is not found, in which case the stats
                    // page shows without a highlight.
                    GameObject statsObject = FindStatsObject();
                    SwitchTo(statsTutorial, statsObject, TutorialState.Stats);
                }
                break;

            case TutorialState.Stats:
                {
                    SwitchTo(modifyTutorial, null, TutorialState.Modify);
                }
                break;

            case TutorialState.Modify:
                {
                    SwitchTo(storeTutorial, null, TutorialState.Store);
                }
                break;

            case TutorialState.Store:
                {
                    SwitchTo(battleHistoryTutorial, null, TutorialState.BattleHistory);
                }
                break;

            case TutorialState.BattleHistory:
                {
                    SwitchTo(scanTutorial, null, TutorialState.Scan);
                }
                break;

            case TutorialState.Scan:
                {
                    SwitchTo(avatarTrackTutorial, null, TutorialState.AvatarTrack);
                }
                break;

            case TutorialState.AvatarTrack:
                {
                    SwitchTo(battleTutorial, null, TutorialState.Battle);
                }
                break;

            case TutorialState.Battle:
                {
                    ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).PlayTutorial();
                    // Clears the overlay before hiding so any borrowed highlight goes back to its
                    // parent.
                    SwitchTo(null, null, TutorialState.None);
                    Close();
                }
                break;

            case TutorialState.Continue:
                {
                    // Setting and saving this flag makes the next Enter take the closing branch
                    // under None.
                    PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
                    PlayerSaveDataManager.Instance.SavePlayerData(false);
                    SwitchTo(null, null, TutorialState.None);
                    Close();
                }
                break;
        }
    }

    /// <summary>
    /// Looks up the panel for targetBladeIndex, replaces its click handling so a panel click or
    /// edit click advances the tutorial, disables its battle button and lines both arrow pages up
    /// with it.
    /// </summary>
    private void SetupTargetBladePanel()
    {
        BladeSelectDialog bladeSelectDialog = DialogManager.Instance.GetDialog<BladeSelectDialog>("BladeSelectDialog");
        if (bladeSelectDialog != null)
        {
            targetBladePanel = bladeSelectDialog.FindPanel(targetBladeIndex);
            if (targetBladePanel != null)
            {
                //Remove the panel's click handling so the dialog won't close in the
                //normal way and just show our specific tutorial sequence
                targetBladePanel.ClearClickHandlers();
                targetBladePanel.OnPanelClick += (BladeSelectPanel obj) =>
                {
                    NextTutorialPage();
                };

                targetBladePanel.OnPanelEditClick += (BladeSelectPanel obj) =>
                {
                    NextTutorialPage();
                };

                targetBladePanel.EditingBattleButton.Init();
                targetBladePanel.EditingBattleButton.Disable(true);

                //Align tutorial pages to the blade select panel
                bladeSelectDialog.ScrollToItem(targetBladePanel);
                AlignTutorialPageToTarget(selectBladeTutorialContainer.GetComponent<RectTransform>(), targetBladePanel.GetComponent<RectTransform>(), selectBladeTutorialArrow);
                AlignTutorialPageToTarget(editBladeTutorialContainer.GetComponent<RectTransform>(), targetBladePanel.GetComponent<RectTransform>(), editBladeTutorialArrow);
            }
        }
    }

    /// <summary>
    /// Places the container on the target's world position and then shifts it by an offset in
    /// anchored units, mirroring the arrow when the target's centre lies left of world x = 0.
    /// </summary>
    private void AlignTutorialPageToTarget(RectTransform tutorialPageContainer, RectTransform target, GameObject arrow)
    {
        if (tutorialPageContainer == null || target == null)
            return;

        tutorialPageContainer.position = target.position;

        Vector2 arrowOffset = new Vector2(-260f, -50f);

        Vector3 targetWorldCenter = target.TransformPoint(target.rect.center);
        Vector3 arrowScale = arrow.transform.localScale;

        // Forces the scale positive first, so calling this again on an already flipped arrow does
        // not toggle it back.
        if (arrowScale.x < 0f)
            arrowScale.x *= -1f;

        if (targetWorldCenter.x < 0f)
        {
            // For a left-side target 200 wide the offset becomes 260 + 100 = 360 instead of -260,
            // putting the page on the other side.
            arrowOffset.x = -arrowOffset.x + 0.5f * target.rect.width;
            arrowScale.x *= -1f;
        }

        arrow.transform.localScale = arrowScale;

        tutorialPageContainer.anchoredPosition = tutorialPageContainer.anchoredPosition + arrowOffset;
    }

    /// <summary>
    /// Returns null when no ChooseBladeDialog is registered.
    /// </summary>
    private GameObject FindStatsObject()
    {
        ChooseBladeDialog chooseBladeDialog = DialogManager.Instance.GetDialog<ChooseBladeDialog>("ChooseBladeDialog");
        if (chooseBladeDialog != null)
        {
            return chooseBladeDialog.GetStatsObject();
        }
        return null;
    }

    /// <summary>
    /// Sets the current slot first, then clicks the matching panel only if the select dialog and
    /// the panel are both found.
    /// </summary>
    private void DoBladeSelection(int bladeSlotIndex)
    {
        ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().SetCurrentSlot(bladeSlotIndex, true);
        BladeSelectDialog bladeSelectDialog = DialogManager.Instance.GetDialog<BladeSelectDialog>("BladeSelectDialog");
        if (bladeSelectDialog != null)
        {
            BladeSelectPanel panel = bladeSelectDialog.FindPanel(bladeSlotIndex);
            if (panel != null)
            {
                bladeSelectDialog.ForcePanelClick(panel);
            }
        }
    }

    private void Close()
    {
        DialogManager.Instance.Hide("ChooseBladeTutorialDialog");
    }
}
