using UnityEngine;

/// <summary>
/// Choosing the player's blade for a battle set up in the battle menu (BladeSelectDialog in
/// select mode). What happens after the choice depends on BattleMenuModel.Mode: a battle against
/// the chosen or a random opponent, the multiplayer lounge, a battle request to a friend, a
/// VELDAREX tournament entry, a challenge or training.
/// </summary>
public class BladeSelectState : BaseState
{
    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        DialogManager.Instance.Show("BladeSelectDialog", null, -1);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("BladeSelectDialog");
        DialogManager.Instance.Hide("EnterVELDAREXTournamentDialog");
    }

    public void GoBack()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("BladeSelectDialog");
            GameStateManager.Instance.GoBack();
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }

    /// <summary>
    /// The player picked blade slot bladeSlot (description its parts and levels).
    /// </summary>
    public void HandleBladeSelect(int bladeSlot, BladeDescription description)
    {
        BattleMenuModel model = BattleMenuModel.Instance;

        PlayerSaveDataManager.Instance.CurrentBlade = bladeSlot;
        PlayerSaveDataManager.Instance.SavePlayerData(false);
        MatchManager.Instance.SetLocalPlayerBladeSlot(bladeSlot);
        model.PlayerBladeDescription = description;

        switch (model.Mode)
        {
            case BattleMenuModel.BattleMode.VELDAREX:
                // The dialog enters the tournament and then calls BattleVELDAREX.
                DialogManager.Instance.Show("EnterVELDAREXTournamentDialog");
                break;

            case BattleMenuModel.BattleMode.TRAINING:
                // The training menu chose the type through the blade requirement.
                TrainingState.CurrentType = model.AbilityTypeRequirement;
                NextState(StateType.TRAINING, 0);
                break;

            case BattleMenuModel.BattleMode.CHALLENGE:
                // The entry is paid once the blade is chosen; the challenge then runs as a
                // tournament, one opponent a round.
                PlayerSaveDataManager.Instance.ModifyPoints(-model.SelectedChallenge.entryCost);
                PlayerSaveDataManager.Instance.SavePlayerData(true);
                MatchManager.Instance.StartTournament(model.SelectedChallenge, 0);
                NextState(StateType.TOURNAMENTPROGRESS, 0);
                break;

            case BattleMenuModel.BattleMode.MULTIPLAYER_HOST:
                // Ask the friend, then wait for the answer in the battle menu (parameter 8).
                UIManager.Instance.FadeOut(true, true, 0.25f, delegate
                {
                    DialogManager.Instance.Hide("BladeSelectDialog");
                    ChatServer.Instance.RequestBattle(model.FriendUsername, ArenaManager.Instance.GetCurrentArenaId());
                    GameStateManager.Instance.SwitchToState(StateType.BATTLE_MENU, 8);
                });
                break;

            case BattleMenuModel.BattleMode.MULTIPLAYER_GUEST:
            case BattleMenuModel.BattleMode.MULTIPLAYER_RANDOM:
            case BattleMenuModel.BattleMode.LEAGUE_CHALLENGER:
            case BattleMenuModel.BattleMode.LEAGUE_CHALLENGED:
                // Matched play starts from the multiplayer lounge.
                NextState(StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE);
                break;

            case BattleMenuModel.BattleMode.EXHIBITION_RANDOM:
                {
                    BladePartId top = new BladePartId();
                    BladePartId middle = new BladePartId();
                    BladePartId bottom = new BladePartId();
                    BladeManager.Instance.GetRandomParts(ref top, ref middle, ref bottom);
                    model.OpponentBladeDescription = new BladeDescription(top, middle, bottom, description.TopLevel, description.MiddleLevel, description.BottomLevel);
                    StartBattle();
                }
                break;

            default:
                // Custom, recent and league exhibitions: the opponent was chosen before this
                // screen.
                StartBattle();
                break;
        }
    }

    /// <summary>
    /// Called by EnterVELDAREXTournamentDialog once the entry is accepted: on to the tournament's
    /// overview in the battle menu, where each opponent is chosen before its match.
    /// </summary>
    public void BattleVELDAREX()
    {
        NextState(StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_VELDAREX_OVERVIEW);
    }

    private void StartBattle()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("BladeSelectDialog");
            CreateBladesAndStart();
        });
    }

    /// <summary>
    /// Slot 0 is the player, slot 1 the opponent; then the battle intro, unless the blade messages
    /// already moved the game on.
    /// </summary>
    private void CreateBladesAndStart()
    {
        MatchManager.Instance.NewMatch();

        NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(0, BattleMenuModel.Instance.PlayerBladeDescription), true);
        NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(1, BattleMenuModel.Instance.OpponentBladeDescription), true);

        if (GameStateManager.Instance.GetCurrentState() == this)
            GameStateManager.Instance.SwitchToState(StateType.BATTLEINTRO, 0);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("BladeSelectDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }
}
