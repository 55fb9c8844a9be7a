/*
 * Drives the head-to-head submenu: opening clears restrictions in the shared BattleMenuModel and
 * animates two buttons in. One handler opens a friend picker. The other starts a random
 * multiplayer match only when the device reports some network reachability, and shows a
 * no-connection prompt otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadToHeadMenu : BattleMenu
{
    [Header("HeadToHead Buttons")]
    public SnappyButton2 BattleFriend;
    public SnappyButton2 RandomOpponent;

    [Header("Connection")]
    public PromptController NoInternet;


    public override void Open()
    {
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
        BattleMenuModel.Instance.LevelRequirement = 0;
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;

        BattleFriend.Init();
        RandomOpponent.Init();

        BattleFriend.gameObject.AnimateScaleTo(new UnityEngine.Vector3(1, 1, 1), 0.5f,
                EaseMode.Out, EaseType.Exponential, new UnityEngine.Vector3(0, 0, 1), 0);
        RandomOpponent.gameObject.AnimateScaleTo(new UnityEngine.Vector3(1, 1, 1), 0.5f,
                EaseMode.Out, EaseType.Exponential, new UnityEngine.Vector3(0, 0, 1), 0.1f);

        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void BattleFriendClick()
    {
        ChooseFriendDialog friendDialog = DialogManager.Instance.Show("ChooseFriendDialog", null, -1) as ChooseFriendDialog;
        // The as cast yields null if the shown dialog is not a ChooseFriendDialog, so Init runs
        // only on a matching dialog.
        if (friendDialog)
        {
            friendDialog.Init(true, false);
        }
    }

    public void RandomOpponentClick()
    {
        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
        {
            NoInternet.Open();
            // Returning here leaves Mode untouched; when online, pending chat requests are cleared
            // before the mode is set and the state moves to blade selection.
            return;
        }

        ChatServer.Instance.ClearRequests();

        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_RANDOM;
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }
}
