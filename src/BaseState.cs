using UnityEngine;

/// <summary>
/// A state of the game state machine. GameStateManager creates one object per StateType (see
/// GameStateManager.CreateState), calls StartState when it is entered, Update every frame while it
/// is current and EndState when it is left. While BattleSimulator runs, the Simulate* versions are
/// called instead.
/// </summary>
public abstract class BaseState : GameStateController
{
    /// <summary>
    /// Every state the game can be in. NONE marks "no state" (e.g. PreviousState before the first
    /// switch); INTRO, the title screen, is the zero value.
    /// </summary>
    public enum StateType
    {
        NONE = -1,
        INTRO = 0,
        ACHIEVEMENTS,
        AVATARTRACKRESULTS,
        BATTLE,
        BATTLEINTRO,
        BATTLE_LEAGUE,
        BATTLE_MENU,
        BATTLE_TRACKS,
        BLADESELECTOR,
        CHOOSEBLADE,
        CHOOSEOPPONENT,
        LAUNCH,
        PLAYER_PROFILE,
        RC,
        RC_CONNECT,
        RC_SELECT,
        RESULTS,
        SCAN,
        SELECT_BLADE,
        SINGLEPLAYERSETUP,
        STORE,
        TOURNAMENTMENU,
        TOURNAMENTPROGRESS,
        TOURNAMENTRESULTS,
        TRAINING,
        VIDEOS,
    }

    /// <summary>
    /// Parameters a caller passes to NextState to tell the next state why it is entered. Each value
    /// is what the next state's dialog reads from its Parameter.
    /// </summary>
    public enum IntentFlags
    {
        // CHOOSEBLADE: come back to the blade room grid.
        ACT_AS_RETURN = ChooseBladesState.GRID_STATE,
        // BATTLE_MENU: the menu BattleMenuDialog opens on.
        BATTLE_LEAGUE_MENU = (int)BattleMenuModel.MenuType.MENU_MAIN,
        QUICK_BATTLE_MENU = (int)BattleMenuModel.MenuType.MENU_QUICK_BATTLE,
        // BATTLE_LEAGUE: the page LeagueDialog opens on.
        LEAGUE_CHALLENGE = (int)BattleLeagueDialog.State.SelectMode,
        EVENT_CHALLENGE = (int)BattleLeagueDialog.State.SpecialEvent,
    }

    /// <summary>
    /// Sub pages of a state, passed as its parameter.
    /// </summary>
    public enum SubStateType
    {
        // BATTLE_LEAGUE: the special event page of LeagueDialog.
        SPECIAL_EVENT = (int)BattleLeagueDialog.State.SpecialEvent,
    }

    /// <summary>
    /// The StateType this object serves; set by GameStateManager when it creates the state.
    /// </summary>
    public StateType Type { get; set; }

    /// <summary>
    /// Enters the state; parameter is what the caller of SwitchToState passed (-1 for none).
    /// </summary>
    public virtual void StartState(int parameter = -1)
    {
    }

    public virtual void EndState()
    {
    }

    public virtual void Update(float dTime)
    {
    }

    /// <summary>
    /// Leaves this state for nextState. States override it to fade out and hide their dialogs
    /// first.
    /// </summary>
    public virtual void NextState(StateType nextState, int nextStateParameter = -1)
    {
        GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
    }

    /// <summary>
    /// Headless start used by BattleSimulator; by default the normal start.
    /// </summary>
    public virtual void SimulateStartState(int parameter)
    {
        StartState(parameter);
    }

    /// <summary>
    /// Headless update used by BattleSimulator; by default the normal update.
    /// </summary>
    public virtual void SimulateUpdate(float dTime)
    {
        Update(dTime);
    }
}
