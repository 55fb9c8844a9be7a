/*
 * Drives the quick battle menu: opening clears restrictions in the shared BattleMenuModel. The
 * online handlers proceed only when ChatServer reports Online and otherwise reveal the NoInternet
 * object. The offline handlers just switch BattleMenuModel.Menu to another submenu.
 */
using UnityEngine;

public class QuickBattleMenu : BattleMenu
{
    [Header("Quick Battles")]
    public GameObject NoInternet;

    public override void Open()
    {
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
        BattleMenuModel.Instance.LevelRequirement = 0;
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;

        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnlineBattleFriendClicked()
    {
        ChatServer.State state = ChatServer.Instance.CurrentState;
        // Connectivity is judged from the chat server's state, not device reachability, so a
        // connected device whose chat server is not Online still gets NoInternet.
        if (state == ChatServer.State.Online)
        {
            ChooseFriendDialog friendDialog = DialogManager.Instance.Show("ChooseFriendDialog", null, -1) as ChooseFriendDialog;
            if (friendDialog)
            {
                friendDialog.Init(true, false);
            }
        }
        else
        {
            NoInternet.SetActive(true);
        }
    }

    public void OnlineRandomOpponentClicked()
    {
        ChatServer.State state = ChatServer.Instance.CurrentState;
        if (state == ChatServer.State.Online)
        {
            // Pending chat requests are cleared before the mode is set and the state advances to
            // blade selection.
            ChatServer.Instance.ClearRequests();

            BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_RANDOM;
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
        }
        else
        {
            NoInternet.SetActive(true);
        }
    }

    public void OfflineExhibitionClicked()
    {
        // No state transition happens here; only the Menu value changes.
        BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_EXHIBITION;
    }

    public void OfflineTrainingClicked()
    {
        BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_TRAINING;
    }

    public void OfflineChallengesClicked()
    {
        BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_CHALLENGES;
    }
}
