/*
 * Runs the arena selection screen: entering shows the arena dialog and fades in, and each exit
 * fades out first and hides the dialog in the fade callback. Going back returns to blade selection
 * in exhibition and host modes. Confirming either requests a multiplayer battle or sets up both
 * blades for an exhibition.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#pragma warning disable 649

public class ArenaSelectState : BaseState
{
    public ArenaSelectState()
    {
    }

    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("ArenaSelectDialog", null, -1);
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
    }

    /// <summary>
    /// Modes not listed fall through with no transition, so the screen stays open.
    /// </summary>
    public void GoBack()
    {
        switch (BattleMenuModel.Instance.Mode)
        {
            case BattleMenuModel.BattleMode.EXHIBITION_CUSTOM:
            case BattleMenuModel.BattleMode.EXHIBITION_RANDOM:
            case BattleMenuModel.BattleMode.EXHIBITION_RECENT:
            case BattleMenuModel.BattleMode.MULTIPLAYER_HOST:
                this.NextState(StateType.SELECT_BLADE, -1);
                break;
        }
    }

    public void BattleMultiplayer()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, this.FadeOutForMultiplayer);
    }

    public void BattleExhibition()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, this.FadeOutForExhibition);
    }

    public override void NextState(StateType nextState, int nextStateParameter = -1)
    {
        // The dialog is hidden and the state switched only after the fade completes, so the change
        // happens behind the faded screen.
        UIManager.Instance.FadeOut(true, true, 0.25f, () =>
        {
            DialogManager.Instance.Hide("ArenaSelectDialog", null);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        });
    }

    private void FadeOutForMultiplayer()
    {
        DialogManager.Instance.Hide("ArenaSelectDialog", null);

        // The battle request uses the arena currently selected in ArenaManager.
        ChatServer.Instance.RequestBattle(BattleMenuModel.Instance.FriendUsername, ArenaManager.Instance.GetCurrentArenaId());
        GameStateManager.Instance.SwitchToState(StateType.BATTLE_MENU, 8);
    }

    private void FadeOutForExhibition()
    {
        DialogManager.Instance.Hide("ArenaSelectDialog", null);

        BladeDescription playerBladeDescription = BattleMenuModel.Instance.PlayerBladeDescription;
        BladeDescription opponentBladeDescription = BattleMenuModel.Instance.OpponentBladeDescription;

        MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
        // Index 0 carries the player's blade and index 1 the opponent's; unlike the multiplayer
        // path, no state switch happens here.
        NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(0, playerBladeDescription), true);
        NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(1, opponentBladeDescription), true);
    }
}
