/*
 * Drives the battle menu state. On entry it tears down the previous match, picks an arena, starts
 * a flyby camera over it, shows the menu dialog and listens for mode-change network messages. A
 * mode-change message fades out, hides the menu and moves to the battle intro without a networked
 * switch, and multiplayer clients first take the arena from the message. NextState and the
 * VELDAREX path both fade out before they switch. LastBattleArena keeps the arena chosen here in a
 * static field that other code can read.
 */
using UnityEngine;

public class BattleMenuState : BaseState
{
    /// <summary>
    /// Set on every entry to this state to the arena actually used, including the override in the
    /// parameter-8 branch.
    /// </summary>
    public static int LastBattleArena = 0;

    public BattleMenuState() { }

    public override void StartState(int parameter)
    {
        // Cleanup current match
        CameraManager.Instance.KillCamera();

        MatchManager.Instance.NewMatch();

        AIBrain.Instance.StopMatch();

        BladeManager.Instance.ClearBlades();

        ArenaManager.Instance.ShowArena(false);

        // Any parameter other than 8 clears the current special event. A parameter of 8 keeps the
        // event and takes the arena from ArenaManager rather than from the save data.
        if (parameter != 8)
        SpecialEventManager.Instance.SetCurrentSpecialEvent(null);

        // Select enivronment
        int arenaId = PlayerSaveDataManager.Instance.CurrentArena;

        // If we are battling in a tournament, we cannot use an arena that hasn't been unlocked
        if (parameter == 8)
        {
            arenaId = ArenaManager.Instance.GetCurrentArenaId();

            // If multiplayer, use current opponents challenge arena
            if (ChatServer.Instance.TargetArena.HasValue)
            {
                // A target arena on the chat server overrides the current arena id, but only when
                // the parameter is 8.
                arenaId = (int)ChatServer.Instance.TargetArena.Value;
            }
        }

        LastBattleArena = arenaId;

        ArenaManager.Instance.SetCurrentArena(arenaId);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0, new Vector3(-0.02f, 30, 20), new Vector3(-0.02f, 30, 20));

        // Fade Screen
        UIManager.Instance.FadeIn();

        // Show screen
        DialogManager.Instance.Show("BattleMenuDialog", null, parameter);

        // Registered here and unregistered in EndState, so mode-change messages reach this handler
        // only while the state is active.
        NetworkMessageManager.Instance.RegisterMessageHandler((int)NetworkMessageType.MODE_CHANGE, new StateChangeMessage(), this.HandleStartMultiplayerGameMessage);

        ArenaManager.Instance.ShowArena(true);
        ArenaManager.Instance.PlayIntroAnim(0.5f);

        Resources.UnloadUnusedAssets();

    }

    public void HandleStartMultiplayerGameMessage(NetworkMessageBase msg)
    {
        Debug.Log("STARTMULTIPLAYERGAME Recieved");

        // Only a multiplayer client takes the arena from the message parameter. Every other case
        // keeps the arena picked in StartState.
        if (NetworkConnectionManager.Instance.IsMultiplayer() && NetworkConnectionManager.Instance.IsClient())
        {
            StateChangeMessage stateMsg = (StateChangeMessage)msg;
            ArenaManager.Instance.SetCurrentArena(stateMsg.mParameter);
        }

        // The fade has zero length. The match is marked multiplayer before the non-networked
        // switch, so the intro begins as a multiplayer match.
        UIManager.Instance.FadeOut(true, true, 0, delegate
        {
            Debug.Log("Multiplayer match starting!");
            // Hide Dialog
            DialogManager.Instance.Hide("BattleMenuDialog");


            MatchManager.Instance.SetIsMultiplayer(true);

            GameStateManager.Instance.SwitchToStateNonNetworked(StateType.BATTLEINTRO);

        });
    }


    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            // The battle history dialog is hidden only on this fade-out path, not in EndState.
            DialogManager.Instance.Hide("BattleHistory");

            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        });


    }

    public override void EndState()
    {
        ArenaManager.Instance.ShowArena(false);

        // hide screen
        DialogManager.Instance.Hide("BattleMenuDialog");

        NetworkMessageManager.Instance.UnregisterMessageHandler((int)NetworkMessageType.MODE_CHANGE);
    }

    public void BattleVELDAREX()
    {
        // The real work is deferred to OnFadeOutVELDAREX, which runs when the 0.25-second fade-out
        // completes.
        UIManager.Instance.FadeOut(true, true, 0.25f, new UIManager.FadeCompleteDelegate(OnFadeOutVELDAREX));
    }

    /// <summary>
    /// The arena and the logo tint come from the active VELDAREX tournament's arena. Both blades
    /// are then sent as CREATE_BLADE messages in slots 0 and 1 before the switch to the battle
    /// intro.
    /// </summary>
    private void OnFadeOutVELDAREX()
    {
        // Hide Dialog
        DialogManager.Instance.Hide("VELDAREXSelectOpponentDialog");
        BladeDescription localBlade = BattleMenuModel.Instance.PlayerBladeDescription;
        BladeDescription remoteBlade = BattleMenuModel.Instance.OpponentBladeDescription;

        ArenaManager.Instance.SetCurrentArena(VELDAREXTournamentManager.Instance.ActiveTournament.ArenaID);

        ArenaManager.Instance.ShowVELDAREXLogo(true);
        ArenaManager.Instance.SetVELDAREXLogoTint(ArenaManager.Instance.GetArenaDescs(VELDAREXTournamentManager.Instance.ActiveTournament.ArenaID).UIColor);

        ChatServer.Instance.SetCurrentStatus(FriendStatus.InBattle);

        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.CREATE_BLADE, new CreateBladeMessage(0, localBlade), true);
        NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.CREATE_BLADE, new CreateBladeMessage(1, remoteBlade), true);

        GameStateManager.Instance.SwitchToState(StateType.BATTLEINTRO, 0);
    }
}
