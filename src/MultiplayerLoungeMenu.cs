/*
 * Runs the lounge screen where two players meet before a head-to-head battle. Init fills the local
 * panel from the saved current blade, then starts matchmaking and registers the handler for
 * message 1300. Once a connection is active, Update sends the local player's info. The other
 * side's info fills the opponent panel and starts the countdown. Battle start differs by role: the
 * server creates its blade when the countdown ends, while a client waits in Update for the remote
 * blade to exist. Timeouts, rejections and lost connections close both panels and show an error
 * prompt whose close event returns to the intro state.
 */
using UnityEngine;

// For lounge-based matchups where both players select the blades to use
public class MultiplayerLoungeMenu : BattleMenu
{
#region Public Members

	public HeadToHeadPlayerPanel PlayerPanel;

	public HeadToHeadPlayerPanel OpponentPanel;

	public MultiplayerCountdown Countdown;
    
    public MultiplayerTimeoutDisplay TimeoutDisplay;

    public PromptController MultiplayerErrorPrompt;

    // Convenient place to keep this around for scores
    public static ProfileInfo Opponent;

#endregion

#region Private Members

    /// <summary>
    /// Guards SendPlayerInfo so Update sends the player info message once per session.
    /// </summary>
    private bool playerDataSent;

    /// <summary>
    /// Guards CreateBlade so a client's Update creates the blade once; the server sets it through
    /// the same call.
    /// </summary>
    private bool bladeCreated;

#endregion

#region Public Methods

	public override void Init()
	{
        // Reset here so a reopened lounge sends player info again for the new connection.
        playerDataSent = false;
        TimeoutDisplay.Close();

		Countdown.Close();
		PlayerPanel.Active = false;
		OpponentPanel.Active = false;

		string userName = PlayerSaveDataManager.Instance.UserName;

		// Need to hydrate the blade, which means we'll have to go get each saved blade piece.
		PlayerSaveDataManager.BladeSlot bladeSlot = PlayerSaveDataManager.Instance.GetBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);

		BladeLayer bladeLayer = BladeManager.Instance.GetBladeTop(bladeSlot.mTop);

		PlayerPanel.SetPlayerDetails(PlayerSaveDataManager.Instance.PlayerProfile,
			bladeLayer.PartName,
			bladeLayer.SpiritThumb,
			PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(PlayerSaveDataManager.Instance.CurrentBlade));

		// The blade is built from the three parts of the current slot, matching what
		// SendPlayerInfo later sends.
		PlayerPanel.BuildBlade(bladeSlot.mTop, bladeSlot.mMiddle, bladeSlot.mBottom);

        // No battle target means random matchmaking. With a target, an invited player joins that
        // room and the inviter hosts it.
        if (ChatServer.Instance.BattleTarget == null)
        {
            NetworkConnectionManager.Instance.JoinRandomGame();
        }
        else
        {
            if (ChatServer.Instance.WasInvited)
            {
                NetworkConnectionManager.Instance.JoinFriendGame(ChatServer.Instance.TargetRoom);
            }
            else
            {
                NetworkConnectionManager.Instance.HostFriendGame(ChatServer.Instance.TargetRoom);
            }
        }

        // Cleared so a client can create its blade again in a new session.
        bladeCreated = false;
		// Registered after the connection is started; Close unregisters by the same id 1300 that
		// SendPlayerInfo uses.
		NetworkMessageManager.Instance.RegisterMessageHandler(1300, new PlayerInfoMessage(), OnOpponentJoined);

        ChatServer.Instance.BattleRejected += OnBattleRejected;
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(ConnectionLost);
	}

	public override void Open()
	{
        MultiplayerErrorPrompt.AddEventListener("close", GoToHeadToHead);
		ArenaManager.Instance.ShowVELDAREXLogo(false);
		gameObject.SetActive(true);
		PlayerPanel.Active = true;
		PlayerPanel.Open();
		OpponentPanel.Open();
        TimeoutDisplay.Open();
        // Subscribed on each Open. OnTimeout, OnOpponentJoined and Close each remove it, so only
        // the first of these events acts.
        TimeoutDisplay.OnTimeout += OnTimeout;
	}

	public override void Close()
	{
        MultiplayerErrorPrompt.RemoveEventListener("close", GoToHeadToHead);
        TimeoutDisplay.OnTimeout -= OnTimeout;
		NetworkMessageManager.Instance.UnregisterMessageHandler(1300);

        ChatServer.Instance.BattleRejected -= OnBattleRejected;
		Countdown.OnCountdownComplete -= OnCountdownComplete;
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
        gameObject.SetActive(false);
		PlayerPanel.Close();
		OpponentPanel.Close();
	}

    void OnTimeout()
    {
        // Push "No packet received, push user out"
        TimeoutDisplay.OnTimeout -= OnTimeout;
        // The lost-connection callback is cleared before this deliberate disconnect, so
        // ConnectionLost is not left registered to open the prompt a second time.
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
        NetworkConnectionManager.Instance.Disconnect();

        PlayerPanel.Close();
        OpponentPanel.Close();

        string headline = Translator.Instance.Token("multiplayer_timeout_headline");
        string paragraph = Translator.Instance.Token("multiplayer_timeout_paragraph");

        MultiplayerErrorPrompt.Init(headline, paragraph);
        MultiplayerErrorPrompt.Open();
    }

	void Update()
	{
		// Server needs to send player data after client is connected
		if (!playerDataSent && NetworkConnectionManager.Instance.GetNumberActiveConnections() >= 1)
		{
			SendPlayerInfo();
		}
		else if (NetworkConnectionManager.Instance.IsClient() && !bladeCreated && BladeManager.Instance.GetRemoteBlade() != null)
        {
            Debug.Log("Starting multiplayer battle!");

            CreateBlade();
		}
	}

    void OnBattleRejected(object sender, System.EventArgs e)
    {
        // Uses the same shutdown order as OnTimeout: clear the callback, disconnect, close panels,
        // then show the prompt.
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
        NetworkConnectionManager.Instance.Disconnect();

        PlayerPanel.Close();
        OpponentPanel.Close();

        string headline = Translator.Instance.Token("multiplayer_host_cancelled_headline");
        string paragraph = Translator.Instance.Token("multiplayer_host_left_paragraph");
        MultiplayerErrorPrompt.Init(headline, paragraph);
        MultiplayerErrorPrompt.Open();
    }

    // Opponent disconnected.
    void ConnectionLost()
    {
        PlayerPanel.Close();
        OpponentPanel.Close();

        string headline = Translator.Instance.Token("multiplayer_host_cancelled_headline");
        string paragraph = Translator.Instance.Token("multiplayer_host_left_paragraph");
        MultiplayerErrorPrompt.Init(headline, paragraph);
        MultiplayerErrorPrompt.Open();
    }

    public void GoToHeadToHead()
    {
        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, -1);
    }

#endregion

#region Private Methods

	void SendPlayerInfo()
	{
		// Set before sending so the next Update frame cannot send a second copy.
		playerDataSent = true;

		PlayerSaveDataManager.BladeSlot blade = PlayerSaveDataManager.Instance.GetBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);

		// If we're the client, tell the opponent it's not our blade
		int bladeId = (NetworkConnectionManager.Instance.IsClient()) ? 1 : 0;
		// Part levels are looked up by each part's object name and travel with the part ids, so
		// the receiver can show the top level.
		PlayerInfoMessage message = new PlayerInfoMessage(PlayerSaveDataManager.Instance.PlayerProfile, bladeId, blade.mTop, blade.mMiddle, blade.mBottom,
			PlayerSaveDataManager.Instance.GetBladeTopLevel(blade.mTop.ObjectName),
			PlayerSaveDataManager.Instance.GetBladeMiddleLevel(blade.mMiddle.ObjectName),
			PlayerSaveDataManager.Instance.GetBladeBottomLevel(blade.mBottom.ObjectName));
		
		NetworkMessageManager.Instance.SendMessage(1300, message);
	}

	// Used to launch the battle at the right time
	void OnOpponentJoined(NetworkMessageBase message)
	{
		PlayerInfoMessage infoMessage = (PlayerInfoMessage)message;

		// Store this for later
		if ((NetworkConnectionManager.Instance.IsClient() && infoMessage.mBladeId == 0) ||
			(NetworkConnectionManager.Instance.IsServer() && infoMessage.mBladeId == 1))
		{
			Opponent = infoMessage.mProfileInfo;

			BladeLayer topLayer = BladeManager.Instance.GetBladeTop(infoMessage.mTopId);

			OpponentPanel.SetPlayerDetails(infoMessage.mProfileInfo, topLayer.PartName, topLayer.SpiritThumb, infoMessage.mTopLevel);
			// The panel is closed, rebuilt with the opponent's parts and reopened, so it shows the
			// new blade.
			OpponentPanel.Close();
			OpponentPanel.BuildBlade(infoMessage.mTopId, infoMessage.mMiddleId, infoMessage.mBottomId);
			OpponentPanel.Active = true;
			OpponentPanel.Open();

            // An opponent has arrived, so the timeout display is closed and unsubscribed before
            // the countdown takes over.
            TimeoutDisplay.Close();
            TimeoutDisplay.OnTimeout -= OnTimeout;
			// Get the timer ready
			Countdown.Open();
			Countdown.OnCountdownComplete += OnCountdownComplete;
		}
	}

	void OnCountdownComplete()
	{
		// Unsubscribed first, so this handler runs once per countdown.
		Countdown.OnCountdownComplete -= OnCountdownComplete;

		// Only the server syncs and creates here. A client creates its blade from Update once
		// BladeManager reports a remote blade.
		if (NetworkConnectionManager.Instance.IsServer())
		{
            Debug.Log("Starting multiplayer battle!");

            NetworkConnectionManager.Instance.SyncPlayers();
			CreateBlade();
		}
	}

	void CreateBlade()
	{
        // Set first, so Update on a client does not call this again on the next frame.
        bladeCreated = true;

        // Create the blades for both players
		PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
		// MatchManager is given the current slot index before the create message goes out.
		MatchManager.Instance.SetLocalPlayerBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade);
		int topLevel = PlayerSaveDataManager.Instance.GetBladeTopLevel(slot.mTop.ObjectName);
		int middleLevel = PlayerSaveDataManager.Instance.GetBladeMiddleLevel(slot.mMiddle.ObjectName);
		int bottomLevel = PlayerSaveDataManager.Instance.GetBladeBottomLevel(slot.mBottom.ObjectName);

        // If we're the client, tell the opponent it's not our blade
        int bladeId = (NetworkConnectionManager.Instance.IsClient()) ? 1 : 0;
        CreateBladeMessage createMessage = new CreateBladeMessage(bladeId, slot.mTop, slot.mMiddle,
			slot.mBottom, topLevel, middleLevel, bottomLevel);
		// Message 100 carries the same 0/1 role tag as SendPlayerInfo, plus the part ids and
		// levels.
		NetworkMessageManager.Instance.SendMessage(100, createMessage);
	}

#endregion
}
