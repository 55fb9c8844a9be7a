/// <summary>
/// Setting up a single player match after the blade room (SinglePlayerDialog): the player's blade
/// is already created (slot 0) and the dialog picks the arena; the opponent is then chosen
/// (CustomOpponent) or made up (RandomOpponent).
/// </summary>
public class SinglePlayerSetupState : BaseState
{
    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        DialogManager.Instance.Show("SinglePlayerDialog", null, parameter);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("SinglePlayerDialog");
    }

    /// <summary>
    /// Back to the blade room; the blade made for this match is dropped.
    /// </summary>
    public void GoBack()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("SinglePlayerDialog");
            BladeManager.Instance.ClearBlades();
            GameStateManager.Instance.SwitchToState(StateType.CHOOSEBLADE, -1);
        });
    }

    public void CustomOpponent()
    {
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_CUSTOM;
        NextState(StateType.CHOOSEOPPONENT, 0);
    }

    /// <summary>
    /// Random parts at the levels of the player's blade, then the battle intro.
    /// </summary>
    public void RandomOpponent()
    {
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_RANDOM;

        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("SinglePlayerDialog");

            BladeDescription player = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);

            BladePartId top = new BladePartId();
            BladePartId middle = new BladePartId();
            BladePartId bottom = new BladePartId();
            BladeManager.Instance.GetRandomParts(ref top, ref middle, ref bottom);

            NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(1, top, middle, bottom, player.TopLevel, player.MiddleLevel, player.BottomLevel), true);

            // The blade message may already have moved the game on; if not, start the intro.
            if (GameStateManager.Instance.GetCurrentState() == this)
                GameStateManager.Instance.SwitchToState(StateType.BATTLEINTRO, 0);
        });
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("SinglePlayerDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }
}
