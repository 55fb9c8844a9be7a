/// <summary>
/// Training for one blade type (CurrentType): TrainingDialog shows the lesson slides, then
/// BeginBattle starts a practice match against a random opponent. A lost practice match comes back
/// here with parameter 1 (the second try), which skips straight to "try again".
/// </summary>
public class TrainingState : BaseState
{
    /// <summary>
    /// The blade type being trained; set by the menu before switching here.
    /// </summary>
    public static Ability.AbilityType CurrentType = Ability.AbilityType.ATTACK;

    bool mSecondTry;
    bool mBattleStarted;

    public override void StartState(int parameter)
    {
        mSecondTry = parameter == 1;
        mBattleStarted = false;

        CameraManager.Instance.KillCamera();
        AIBrain.Instance.StopMatch();
        BladeManager.Instance.ClearBlades();
        ArenaManager.Instance.ShowArena(false);

        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.TRAINING;

        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        DialogManager.Instance.Show("TrainingDialog", null, parameter);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("TrainingDialog");
    }

    public bool IsSecondTry()
    {
        return mSecondTry;
    }

    /// <summary>
    /// The player's current blade against a random level 1 opponent, in the saved arena.
    /// </summary>
    public void BeginBattle()
    {
        if (mBattleStarted)
            return;
        mBattleStarted = true;

        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("TrainingDialog");

            MatchManager.Instance.NewMatch();
            ArenaManager.Instance.SetCurrentArena(PlayerSaveDataManager.Instance.CurrentArena);

            BladeDescription player = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
            BladeDescription opponent = BladeManager.Instance.GetRandomBlade(1);

            MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
            NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(0, player), true);
            NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(1, opponent), true);

            // The blade messages may already have moved the game on; if not, start the intro.
            if (GameStateManager.Instance.GetCurrentState() == this)
                GameStateManager.Instance.SwitchToState(StateType.BATTLEINTRO, 0);
        });
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("TrainingDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }
}
