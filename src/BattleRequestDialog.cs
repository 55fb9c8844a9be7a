/*
 * Shows an incoming battle request and lets the player accept or decline it. Enter fills the
 * opponent's name through Init from Parameter: -1 means a league request, with the opponent,
 * profile and slot taken from ChatServer, and any other value indexes the saved friends list.
 * Accept clears match restrictions, sets the battle mode and sends the current state to blade
 * selection. Decline hides the dialog and tells ChatServer the request was refused.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BattleRequestDialog.cs
/// </summary>
public class BattleRequestDialog : DialogController
{
    public Text UsernameText;

    private Friend friend;
    private int slot;
    private bool isLeague;

    public override void Enter()
    {
        base.Enter();

        Init();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Exited is passed as the animation's completion callback, so the dialog finishes exiting
        // only after the 0.35 second slide to (0, 100) ends.
        gameObject.AnimateUIPositionTo(new Vector2(0, 100), 0.35f, EaseMode.In, EaseType.Quartic, null, 0, Exited);
    }

    /// <summary>
    /// Event from "ACCEPT" button
    /// </summary>
    public void Accept()
    {
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
        BattleMenuModel.Instance.LevelRequirement = 0;
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;

        DialogManager.Instance.Hide("BattleRequestDialog");
        PowerUpManager.Instance.Clear();

        NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);

        CameraManager.Instance.KillCamera();

        // A league request records the ChatServer slot as the current league slot and uses league
        // challenged mode; a friend request uses multiplayer guest mode.
        if (isLeague)
        {
            BattleLeagueDialog.CurrentLeagueSlotId = slot;
            BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.LEAGUE_CHALLENGED;
        }
        else
        {
            BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_GUEST;
        }
        // This is checked before NextState because the current state may change once NextState
        // runs. If the player was already in blade selection, its dialog is hidden and the state
        // is started again under the new mode.
        bool isBladeSelectCurrentState = GameStateManager.Instance.GetCurrentState() is BladeSelectState;
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);
        if (isBladeSelectCurrentState)
        {
            DialogManager.Instance.Hide("BladeSelectDialog");
            GameStateManager.Instance.GetCurrentState().StartState();
        }
    }

    /// <summary>
    /// Event from "DECLINE" button
    /// </summary>
    public void Decline()
    {
        DialogManager.Instance.Hide("BattleRequestDialog");
        ChatServer.Instance.RefuseRequest();
    }

    /// <summary>
    /// Init 
    /// </summary>
    private void Init()
    {
        if (Parameter == -1)
        {
            isLeague = true;
            friend = new Friend();
            friend.UserName = ChatServer.Instance.BattleTarget;
            friend.Profile = ChatServer.Instance.BattleTargetProfile;
            slot = ChatServer.Instance.BattleTargetSlot;
        }
        else if((PlayerSaveDataManager.Instance.Friends.Count == 0) || (Parameter < 0) || (Parameter > PlayerSaveDataManager.Instance.Friends.Count - 1))
        {
            // INVALID BUTTON INDEX WAS PASSED
            return;
        }
        else
        {        
            isLeague = false;
            friend   = PlayerSaveDataManager.Instance.Friends[Parameter];
        }
        // With a nickname, the label reads the readable name followed by the nickname in single
        // quotes, e.g. Ace 'Blaze'; an empty nickname shows the name alone.
        if (friend.Nickname != string.Empty)
        {
            UsernameText.text = friend.GetReadableName() + " '" + friend.Nickname + "'";
        }
        else
        {
            UsernameText.text = friend.GetReadableName();
        }

        AudioManager.Instance.PlayCue("Audio/Cues/MessagePrompt_BattleRequest");
    }
}
