/*
 * Runs the pre-battle screen: it shows the local blade, starts or joins a networked game,
 * exchanges PLAYER_INFO messages with the opponent and starts the battle by sending CREATE_BLADE.
 * Enter picks random, join-friend or host-friend from ChatServer state, then registers the
 * message, rejection and connection-lost handlers that Exit removes. Update sends local info once
 * a connection exists and, on a client, creates the blade once the remote blade appears. On the
 * server, OnOpponentJoined waits three seconds, syncs players and creates the blade. A rejection
 * or lost connection disconnects and goes back.
 */
using UnityEngine;
using System.Collections;

public class HeadToHeadDialog : DialogController
{
    public HeadToHeadPlayerPanel PlayerPanel;
    public HeadToHeadPlayerPanel OpponentPanel;

    public GameObject AwaitingOpponenetPanel;
    public GameObject VSPanel;

    /// <summary>
    /// playerDataSent keeps the info message to one send; bladeCreated keeps the client from
    /// creating its blade twice.
    /// </summary>
    private bool playerDataSent = false;
    private bool bladeCreated = false;

    public override void Enter()
    {
        base.Enter();

        playerDataSent = false;
        AwaitingOpponenetPanel.SetActive(true);
        VSPanel.SetActive(false);

        PlayerPanel.Active = false;
        OpponentPanel.Active = false;

        string user = PlayerSaveDataManager.Instance.UserName;
        // Only the top part supplies the name and thumbnail, while all three parts build the
        // preview.
        var currentBlade = PlayerSaveDataManager.Instance.GetBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
        var playerBlade = BladeManager.Instance.GetBladeTop(currentBlade.mTop);

        PlayerPanel.SetPlayerDetails(PlayerSaveDataManager.Instance.PlayerProfile, playerBlade.PartName, playerBlade.SpiritThumb,
            PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(PlayerSaveDataManager.Instance.CurrentBlade));

        PlayerPanel.BuildBlade(currentBlade.mTop, currentBlade.mMiddle, currentBlade.mBottom);
        PlayerPanel.Active = true;
        PlayerPanel.Open();

        // If given a target, we add friend battle, else do a random battle
        if (ChatServer.Instance.BattleTarget == null) {
            // No target means random matchmaking; with a target, an invite joins the existing game
            // and otherwise this side hosts.
            NetworkConnectionManager.Instance.JoinRandomGame();
        }
        else {
            // If friend battle is invite, then we join as client to a existing game
            // else we create our own battle game as host
            if ( ChatServer.Instance.WasInvited ) {
                NetworkConnectionManager.Instance.JoinFriendGame( ChatServer.Instance.BattleTarget );
            } else {
                NetworkConnectionManager.Instance.HostFriendGame( ChatServer.Instance.BattleTarget );
            }
        }

        bladeCreated = false;

        // Opponent info arrives through OnOpponentJoined until Exit unregisters it.
        NetworkMessageManager.Instance.RegisterMessageHandler((short)(MSG_TYPES.PLAYER_INFO), new PlayerInfoMessage(), OnOpponentJoined);

        ChatServer.Instance.BattleRejected += OnBattleRejected;

        // Cleared in Exit so a later disconnect does not call back into this dialog.
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(ConnectionLost);

        Entered();
    }

    private void OnBattleRejected(object sender, System.EventArgs e)
    {
        OnBackClick();
    }

    private void ConnectionLost()
    {
        OnBackClick();
    }

    public override void Exit(bool terminate)
    {
        NetworkMessageManager.Instance.UnregisterMessageHandler((short)(MSG_TYPES.PLAYER_INFO));

        ChatServer.Instance.BattleRejected -= OnBattleRejected;

        NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);

        base.Exit(terminate);
        Exited();
    }

    private void Update()
    {
        // Because of the else-if, the client blade check only runs on frames where the info send
        // is not due.
        if(!playerDataSent && NetworkConnectionManager.Instance.GetNumberActiveConnections() >= 1)
        {
            SendPlayerInfo();
        } else if (NetworkConnectionManager.Instance.IsClient() && !bladeCreated && BladeManager.Instance.GetRemoteBlade() != null)
        {
            Debug.Log("Starting multiplayer battle!");

            CreateBlade();
        }
    }

    private void SendPlayerInfo()
    {
        playerDataSent = true;

        var currentBlade = PlayerSaveDataManager.Instance.GetBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);

        // Sent as 1 or 0 so the receiver can tell which side the info came from.
        int isClient = NetworkConnectionManager.Instance.IsClient() ? 1 : 0;

        var infoMessage = new PlayerInfoMessage(PlayerSaveDataManager.Instance.PlayerProfile, isClient, currentBlade.mTop,
            currentBlade.mMiddle, currentBlade.mBottom, PlayerSaveDataManager.Instance.GetBladeTopLevel(currentBlade.mTop.ObjectName),
            PlayerSaveDataManager.Instance.GetBladeMiddleLevel(currentBlade.mMiddle.ObjectName),
            PlayerSaveDataManager.Instance.GetBladeBottomLevel(currentBlade.mBottom.ObjectName));
        NetworkMessageManager.Instance.SendMessage((short)MSG_TYPES.PLAYER_INFO, infoMessage);
    }

    public void OnBackClick()
    {
        NetworkConnectionManager.Instance.Disconnect();
        GameStateManager.Instance.GoBack();
    }

    private void OnOpponentJoined(NetworkMessageBase message)
    {
        PlayerInfoMessage info = (PlayerInfoMessage)message;

        // A client reacts only to mBladeId 0 and a server only to 1; any other message is ignored.
        if((NetworkConnectionManager.Instance.IsClient() && info.mBladeId == 0) ||
            (NetworkConnectionManager.Instance.IsServer() && info.mBladeId == 1))
        {
            BladeLayer opponentBlade = BladeManager.Instance.GetBladeTop(info.mTopId);

            OpponentPanel.SetPlayerDetails(info.mProfileInfo,
                opponentBlade.PartName, opponentBlade.SpiritThumb, info.mTopLevel);

            OpponentPanel.BuildBlade(info.mTopId, info.mMiddleId, info.mBottomId);

            OpponentPanel.Active = true;
            OpponentPanel.Open();

            AwaitingOpponenetPanel.SetActive(false);
            VSPanel.SetActive(true);
            
            if (NetworkConnectionManager.Instance.IsServer()) {
                // Only the server schedules the start; clients start from Update once the remote
                // blade exists.
                StartCoroutine(DelayedStartBattle());
            }
        }
    }

    private IEnumerator DelayedStartBattle()
    {
        // Leaves the VS panel visible for three seconds before the battle starts.
        yield return new WaitForSeconds(3);
        
        Debug.Log("Starting multiplayer battle!");
        NetworkConnectionManager.Instance.SyncPlayers();
        
        CreateBlade();
    }

    private void CreateBlade()
    {
        // Set first so Update cannot start a second creation on a later frame.
        bladeCreated = true;

        var currentBlade = PlayerSaveDataManager.Instance.GetBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);

        // Records the local slot in the match before announcing the blade to the other side.
        MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);

        var topLevel = PlayerSaveDataManager.Instance.GetBladeTopLevel(currentBlade.mTop.ObjectName);
        var middleLevel = PlayerSaveDataManager.Instance.GetBladeMiddleLevel(currentBlade.mMiddle.ObjectName);
        var bottomLevel = PlayerSaveDataManager.Instance.GetBladeBottomLevel(currentBlade.mBottom.ObjectName);

        int isClient = NetworkConnectionManager.Instance.IsClient() ? 1 : 0;

        var bladeMessage = new CreateBladeMessage(isClient, currentBlade.mTop,
            currentBlade.mMiddle, currentBlade.mBottom, topLevel, middleLevel, bottomLevel);

        NetworkMessageManager.Instance.SendMessage((short)MSG_TYPES.CREATE_BLADE, bladeMessage);
    }
}
