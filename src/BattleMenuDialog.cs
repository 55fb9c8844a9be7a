/*
 * Runs the battle menu, a set of BattleMenu panels shown one at a time and switched through the
 * shared BattleMenuModel singleton. Enter closes the panels, subscribes OnMenuChange to the model,
 * picks the starting menu from Parameter and resets the model's match restrictions. When the model
 * raises OnMenuChange, the handler closes the old panel, sets the headline, camera and navigation
 * buttons, then opens the panel that GetBattleMenu maps to the new MenuType. OnBack moves up one
 * level by assigning model.Menu, and Exit unsubscribes and closes the current panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleMenuDialog : DialogController
{
    public GameObject   Headline;
    public Text         HeadlineText;

    public BattleMenu   Main;
    public BattleMenu   Exhibition;
    public BattleMenu   HeadToHead;
    public BattleMenu   Challenges;
    public BattleMenu   Training;
    public BattleMenu   VELDAREX;
    public BattleMenu   VELDAREXOverivew;
    public BattleMenu   MultiplayerLounge;
    public BattleMenu   QuickBattle;

    public Image        ArenaTint;
    /// <summary>
    /// The panel opened by the last OnMenuChange; it stays null until the first menu change, and
    /// Exit closes it.
    /// </summary>
    private BattleMenu  currentMenu;
    /// <summary>
    /// Cached in Enter from BattleMenuModel.Instance; OnBack moves between menus only by assigning
    /// its Menu.
    /// </summary>
    private BattleMenuModel model;

    public override void Enter()
    {
        base.Enter();

        AchievementManager.Instance.RefreshWeeklyAchievement();
        AchievementManager.Instance.SyncAchievements();

        model = BattleMenuModel.Instance;
        // The model holds the tint image only while this dialog is active; Exit sets it back to
        // null.
        model.ArenaTint = ArenaTint;

        Headline.SetActive(false);

        // These panels are closed before the first menu is chosen, so none left open from an
        // earlier visit shows beside the new one.
        Main.Close();
        Exhibition.Close();
        HeadToHead.Close();
        Challenges.Close();
        Training.Close();
        VELDAREX.Close();
        VELDAREXOverivew.Close();
        MultiplayerLounge.Close();

        // The handler is attached before model.Menu is assigned below, so if that assignment
        // raises OnMenuChange, the starting panel opens through the same path as every later
        // switch.
        model.OnMenuChange += OnMenuChange;

        // Parameter -1 means no menu was requested and the main menu opens; any other value is
        // cast straight to MenuType, so a caller passing the integer value of MENU_QUICK_BATTLE
        // lands on the quick battle menu.
        if (Parameter == -1)
        {
            model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
        }
        else
        {
            model.Menu = (BattleMenuModel.MenuType)Parameter;
        }

        // Clears restrictions and VELDAREX selections left over from an earlier battle so they cannot
        // carry into the next one.
        model.AbilityTypeRequirement = Ability.AbilityType.NONE;
        model.LevelRequirement = 0;
        model.ChallengeRestrictionType = TournamentManager.RestrictionType.None;
        model.VELDAREXSelectedTournament = VELDAREXTournamentType.None;
        model.IsVeldarexMatch = false;
        model.VELDAREXOpponentProfile = null;

        // MatchManager keeps its own VELDAREX flag apart from the model's IsVeldarexMatch, so both
        // are cleared.
        MatchManager.Instance.IsVELDAREX = false;

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Unsubscribing stops a later model change from opening a panel on a closed dialog; Enter
        // subscribes again on the next visit, so the handler is attached once per visit.
        model.OnMenuChange -= OnMenuChange;

        currentMenu.Close();

        model.ArenaTint = null;

        Exited();
    }

    protected override void OnBack()
    {
        // Back walks up one level. Exhibition, challenges and training go to quick battle, as does
        // the lounge outside league challenger mode. Head-to-head and both VELDAREX menus go to
        // main, and main or quick battle leave the battle menu state.
        switch (model.Menu)
        {
            case BattleMenuModel.MenuType.MENU_MAIN:
                // The preselected blade slot is reset to -1 so the next visit starts with no slot
                // chosen. When PreviousState equals the enum's default value, GoBack is used;
                // otherwise the current state moves to INTRO.
                BattleMenuModel.Instance.PreSelectedBladeSlotIndex = -1;
                if (GameStateManager.Instance.PreviousState == default(BaseState.StateType))
                {
                    GameStateManager.Instance.GoBack();
                }
                else
                {
                    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
                }

                break;
            case BattleMenuModel.MenuType.MENU_EXHIBITION:
                model.Menu = BattleMenuModel.MenuType.MENU_QUICK_BATTLE;
                break;
            case BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD:
                model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
                break;
            case BattleMenuModel.MenuType.MENU_CHALLENGES:
                model.Menu = BattleMenuModel.MenuType.MENU_QUICK_BATTLE;
                break;
            case BattleMenuModel.MenuType.MENU_TRAINING:
                model.Menu = BattleMenuModel.MenuType.MENU_QUICK_BATTLE;
                break;
            case BattleMenuModel.MenuType.MENU_VELDAREX:
                model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
                break;
            case BattleMenuModel.MenuType.MENU_VELDAREX_OVERVIEW:
                model.Menu = BattleMenuModel.MenuType.MENU_MAIN;
                break;
            case BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE:
                // The lounge's network connection is dropped before either path. A league
                // challenger returns to the battle league state, with the event-challenge intent
                // when the current league is a special event and the league-challenge intent
                // otherwise.
                NetworkConnectionManager.Instance.Disconnect();
                if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_CHALLENGER)
                {
                    int intent = (int)BaseState.IntentFlags.LEAGUE_CHALLENGE;
                    if (BattleLeagueDialog.CurrentLeagueIsSpecialEvent())
                    {
                        intent = (int)BaseState.IntentFlags.EVENT_CHALLENGE;
                    }
                    GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_LEAGUE, intent);
                }
                else
                {
                    model.Menu = BattleMenuModel.MenuType.MENU_QUICK_BATTLE;
                }
                break;
            case BattleMenuModel.MenuType.MENU_QUICK_BATTLE:
                // Same exit as the main menu case: clear the preselected slot, then go back or
                // move to INTRO depending on PreviousState.
                BattleMenuModel.Instance.PreSelectedBladeSlotIndex = -1;
                if (GameStateManager.Instance.PreviousState == default(BaseState.StateType))
                {
                    GameStateManager.Instance.GoBack();
                }
                else
                {
                    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
                }
                break;
        }
    }

    /// <summary>
    /// Called when menu navigation changes in BattleMenuModel instance.
    /// </summary>
    /// <param name="menuType"></param>
    private void OnMenuChange(BattleMenuModel.MenuType menuType)
    {
        // currentMenu is null on the first change after Enter, so there is nothing to close yet.
        if (currentMenu != null)
        {
            currentMenu.Close();
        }
        SetHeadline(menuType);
        // The camera is adjusted only when the active camera is a FlyByCamera. Main and quick
        // battle get one parameter vector and every other menu gets another, both with the same
        // two trailing arguments.
        FlyByCamera camera = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
        if (camera != null)
        {
            if (menuType.Equals(BattleMenuModel.MenuType.MENU_MAIN) || menuType.Equals(BattleMenuModel.MenuType.MENU_QUICK_BATTLE))
            {
                camera.ModifyParams(camera.GetCurrentParams(), new Vector3(-0.02f, 30, 20), 0.2f, 0f);
            }
            else
            {
                camera.ModifyParams(camera.GetCurrentParams(), new Vector3(-0.04f, 10, 5), 0.2f, 0f);
            }
        }
        // Init is called before Open on every switch, including a return to a panel that was
        // already shown earlier.
        currentMenu = GetBattleMenu(menuType);
        currentMenu.Init();
        currentMenu.Open();
        // The quick navigation menu button and the player panel's store button are turned off
        // while the lounge is open and turned back on for any other menu.
        if(menuType.Equals(BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE))
        {
            quickNavigation.MenuButtonEnabled = false;
            playerPanel.StoreButtonEnabled = false;
        }
        else
        {
            quickNavigation.MenuButtonEnabled = true;
            playerPanel.StoreButtonEnabled = true;
        }
    }

    /// <summary>
    /// Gets the appropriate instance class of BattleMenu based on the passed enum MenuType.
    /// </summary>
    /// <param name="menuType"></param>
    /// <returns></returns>
    private BattleMenu GetBattleMenu(BattleMenuModel.MenuType menuType)
    {
        // Each MenuType handled here maps to one panel field; a value not listed falls through to
        // Main.
        switch (menuType)
        {
            case BattleMenuModel.MenuType.MENU_MAIN:
                return Main;
            case BattleMenuModel.MenuType.MENU_EXHIBITION:
                return Exhibition;
            case BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD:
                return HeadToHead;
            case BattleMenuModel.MenuType.MENU_CHALLENGES:
                return Challenges;
            case BattleMenuModel.MenuType.MENU_TRAINING:
                return Training;
            case BattleMenuModel.MenuType.MENU_VELDAREX:
                return VELDAREX;
            case BattleMenuModel.MenuType.MENU_VELDAREX_OVERVIEW:
                return VELDAREXOverivew;
            case BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE:
                return MultiplayerLounge;
            case BattleMenuModel.MenuType.MENU_QUICK_BATTLE:
                return QuickBattle;
        }

        return Main;
    }


    /// <summary>
    /// Sets the battle menu headline.
    /// </summary>
    /// <param name="menuType"></param>
    public void SetHeadline(BattleMenuModel.MenuType menuType)
    {
        // VELDAREX overview and the multiplayer lounge take the default case and show no headline.
        Headline.SetActive(false);

        // Each listed menu loads its headline from a Translator token and shows it. The
        // SetActive(false) above means a switch into an unlisted menu hides the headline left by
        // the previous one.
        switch (menuType)
        {
            case BattleMenuModel.MenuType.MENU_MAIN:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_main");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_EXHIBITION:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_exhibition");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_head_to_head");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_CHALLENGES:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_challenge");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_TRAINING:
                HeadlineText.text = Translator.Instance.Token("battle_menu_headline_training");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_VELDAREX:
                HeadlineText.text = Translator.Instance.Token("veldarex_select_headline");
                Headline.SetActive(true);
                break;
            case BattleMenuModel.MenuType.MENU_QUICK_BATTLE:
                HeadlineText.text = Translator.Instance.Token("battle_menu_quick_battle_headline");
                Headline.SetActive(true);
                break;
            default:
                Headline.SetActive(false);
                break;
        }
    }
}
