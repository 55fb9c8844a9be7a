/*
 * Lets the player pick battle league or quick battle. Each choice moves the current state to
 * BATTLE_MENU with a matching intent flag and then hides this dialog by its Name. Back runs the
 * optional callback set through SetBackCallback before hiding.
 */
using System;

/// <summary>
/// Dialog to choose a battle type or other things.
/// </summary>
public class BattleTypeSelectDialog : DialogController
{
    #region Fields
    private Action _backCallback;
    #endregion

    #region Lifecycle
    public override void Enter()
    {
        base.Enter();
        quickNavigation.MenuButtonEnabled = false;
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }
    #endregion

    #region Public API
    public void SetBackCallback(Action callback)
    {
        _backCallback = callback;
    }
    #endregion

    #region Dialog Controller Impl
    protected override void OnBack()
    {
        // The callback may be unset, in which case back only hides the dialog.
        _backCallback?.Invoke();
        CloseDialog();
    }
    #endregion

    #region UI Handlers
    public void OnBattleLeagueClicked()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, (int)BaseState.IntentFlags.BATTLE_LEAGUE_MENU);
        CloseDialog();
    }

    public void OnQuickBattleClicked()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, (int)BaseState.IntentFlags.QUICK_BATTLE_MENU);
        CloseDialog();
    }
    #endregion

    #region Helpers
    private void CloseDialog()
    {
        DialogManager.Instance.Hide(Name);
    }
    #endregion
}
