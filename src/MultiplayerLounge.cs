/*
 * Runs the pre-battle lounge where the local player waits for and meets one network opponent. Open
 * lists the unlocked arenas, shows the local blade, and registers a handler for player-info
 * messages (id 1300). OpponentJoinedNetwork fills in the opponent, and the server then replies or
 * starts the battle. Update polls the connection to notice an opponent leaving, a switch from host
 * to client, or a remote blade that needs a local blade sent. Battle and CreateBlade send the
 * blade-creation message (id 100). SetIsHosting must be called before Open for the arena selector
 * to appear, because Close clears the hosting flag.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MultiplayerLounge : MonoBehaviour
{
    [SerializeField] private HexGrid hexGrid = null;
    [SerializeField] private MultiplayerLoungePanel playerPanel = null;
    [SerializeField] private MultiplayerLoungePanel opponentPanel = null;
    
    [SerializeField] private ChooseBladeDialog chooseBladeDialog = null;
    
    [SerializeField] private GameObject awaitingOpponentPanel = null;
    [SerializeField] private GameObject awaitingHostPanel = null;
    
    [SerializeField] private MultiplayerLoungeArenaSelect arenaSelect = null;
   
    [SerializeField] private PageDotsController pageDots = null;
    
    [SerializeField] private GameObject wifiErrorPanel = null;
    [SerializeField] private GameObject vsPanel = null;
    [SerializeField] private GameObject battleButton = null;
    
    [SerializeField] private GameObject battleCodePanel = null;
    [SerializeField] private Text battleCodePrompt = null;
    [SerializeField] private Text battleCodeText = null;
    
    [SerializeField] private Text localNetworkText = null;
    [SerializeField] private Text internetNetworkText = null;
    
    /// <summary>
    /// Created on first read of Dispatch; Close raises "close" and, after a host cancel, "cancel"
    /// through it.
    /// </summary>
    private EventDispatcher _dispatch;
    private bool _isOpen;
    
    /// <summary>
    /// Set by SetIsHosting and cleared by Close and by Update when the connection turns into a
    /// client.
    /// </summary>
    private bool mIsHosting;
    /// <summary>
    /// Guards blade creation so CreateBlade's message goes out at most once per session.
    /// SetIsHosting, Close and an opponent disconnect reset it.
    /// </summary>
    private bool mBladeSent;
    /// <summary>
    /// Guards SendPlayerInfo so player info goes out once. It is reset on Close and when a hosted
    /// opponent disconnects, which lets the next opponent receive it.
    /// </summary>
    private bool mPlayerInfoSent;
    /// <summary>
    /// Set by Update when a non-hosting lounge has no connections. Only Open resets it; Close reads
    /// it.
    /// </summary>
    private bool hostCancelled;
    
    /// <summary>
    /// Holds only unlocked arenas, in the order ArenaManager returns them; SetupArenas rebuilds it
    /// on every Open.
    /// </summary>
    private ArenaDesc[] mArenaDescs;
    /// <summary>
    /// Stores an arena Id, not an index; ArenaIndex converts it to a position in mArenaDescs.
    /// </summary>
    private int mCurrentArena;
    
    public void Open()
    {
        // Hidden here and shown again only by Init's toggle below, so the arena selector is
        // visible only when hosting.
        arenaSelect.gameObject.SetActive(false);
        mCurrentArena = PlayerSaveDataManager.Instance.CurrentArena;
        
        SetupArenas();

        pageDots.ActivateDot(ArenaIndex);
        
        // Close removes these same two listeners, so repeated Open/Close cycles do not stack
        // handlers.
        pageDots.Dispatch.AddEventListener("next", NextArena);
        pageDots.Dispatch.AddEventListener("prev", PrevArena);
        
        if (mIsHosting)
        {
            // Needs at least one unlocked arena; an empty list makes this index throw.
            arenaSelect.Init(mArenaDescs[ArenaIndex]);
        }
        
        hostCancelled = false;
        
        awaitingOpponentPanel.SetActive(true);
        awaitingHostPanel.SetActive(false);
        vsPanel.SetActive(false);
        battleButton.SetActive(false);
        
        wifiErrorPanel.SetActive(false);
        
        ChooseBlade chooseBlade = ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade();
        
        playerPanel.SetPlayerDetails(PlayerSaveDataManager.Instance.PlayerProfile,
            chooseBlade.GetCurrentTop().PartName,
            chooseBlade.GetCurrentTop().SpiritThumb,
            PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(chooseBlade.GetCurrentSlot()));
        
        BladePartId top = chooseBlade.GetCurrentTop().GetBladePartId();
        BladePartId middle = chooseBlade.GetCurrentMiddle().GetBladePartId();
        BladePartId bottom = chooseBlade.GetCurrentBottom().GetBladePartId();
        
        playerPanel.BuildBlade(top, middle, bottom);
        
        playerPanel.Open();
        opponentPanel.Active = false;
        opponentPanel.Open();
        
        gameObject.SetActive(true);
        
        hexGrid.Reset();
        
        _isOpen = true;
        
        battleCodeText.text = NetworkUtility.GetShortGameId(NetworkConnectionManager.Instance.GetIPAddress()).ToUpper();
        
        battleCodePanel.SetActive(false);
        // Turning the panel off and back on makes its components' OnEnable run again, whether or
        // not it was already active.
        battleCodePanel.SetActive(true);

        // The handler is registered with a PlayerInfoMessage instance of the matching type. Close
        // unregisters id 1300, so an Open/Close pair keeps exactly one handler.
        NetworkMessageManager.Instance.RegisterMessageHandler(1300, 
            new PlayerInfoMessage(),
            OpponentJoinedNetwork);
        
        // A random match shows the internet label and hides the code prompt. Update also blanks
        // the code text every frame in that mode.
        if (NetworkConnectionManager.Instance.IsRandom())
        {
            localNetworkText.gameObject.SetActive(false);
            internetNetworkText.gameObject.SetActive(true);
            
            battleCodePrompt.gameObject.SetActive(false);
        }
        else
        {
            localNetworkText.gameObject.SetActive(true);
            internetNetworkText.gameObject.SetActive(false);
            
            battleCodePrompt.gameObject.SetActive(true);
        }
    }
    
    public void Close(bool disconnect)
    {
        if (disconnect)
        {
            NetworkConnectionManager.Instance.Disconnect();
        }
        
        // Runs even when the connection is kept, so a closed lounge no longer reacts to
        // player-info messages.
        NetworkMessageManager.Instance.UnregisterMessageHandler(1300);

        mPlayerInfoSent = false;
        mBladeSent = false;
        mIsHosting = false;
        
        playerPanel.Close();
        opponentPanel.Close();

        pageDots.Dispatch.RemoveEventListener("next", NextArena);
        pageDots.Dispatch.RemoveEventListener("prev", PrevArena);
        
        _isOpen = false;
        
        gameObject.SetActive(false);
        
        // "close" is always dispatched, and "cancel" follows only when Update saw the connection
        // drop while not hosting.
        Dispatch.DispatchEvent("close");
        if (hostCancelled)
        {
            Dispatch.DispatchEvent("cancel");
        }
    }
    
    public EventDispatcher Dispatch
    {
        get
        {
            if (_dispatch == null)
            {
                _dispatch = new EventDispatcher();
            }
            return _dispatch;
        }
    }
    
    public bool IsOpen
    {
        get
        {
            return _isOpen;
        }
    }
    
    public void OpponentJoinedNetwork(NetworkMessageBase message)
    {
        PlayerInfoMessage lPlayerInfoMessage = (PlayerInfoMessage) message;
        
        // SendPlayerInfo tags messages 0 from a server and 1 from a client. Accepting only the
        // other side's tag ignores a message carrying this side's own id.
        if ((NetworkConnectionManager.Instance.IsClient() && lPlayerInfoMessage.mBladeId == 0) || 
            (NetworkConnectionManager.Instance.IsServer() && lPlayerInfoMessage.mBladeId == 1))
        {
            vsPanel.SetActive(true);
            awaitingOpponentPanel.SetActive(false);
            
            battleCodePanel.SetActive(false);
            
            opponentPanel.Close();
            opponentPanel.Active = true;
            
            BladeLayer top = BladeManager.Instance.GetBladeTop(lPlayerInfoMessage.mTopId);
            
            opponentPanel.SetPlayerDetails(
                lPlayerInfoMessage.mProfileInfo,
                top.PartName,
                top.SpiritThumb,
                lPlayerInfoMessage.mTopLevel);
            
            opponentPanel.BuildBlade(lPlayerInfoMessage.mTopId, 
                lPlayerInfoMessage.mMiddleId,
                lPlayerInfoMessage.mBottomId);
            
            opponentPanel.Open();
            
            if (NetworkConnectionManager.Instance.IsServer())
            {
                // The server answers with its own info only once, so a client that joined first
                // still learns about the host.
                if (!mPlayerInfoSent)
                {
                    SendPlayerInfo();   
                }
                
                // Random matches start straight away; local matches wait for the host to press the
                // battle button, which calls Battle.
                if (NetworkConnectionManager.Instance.IsRandom())
                {
                    Battle();
                }
                else
                {
                    battleButton.SetActive(true);
                }
            }            
            else
            {
                awaitingHostPanel.SetActive(true);
            }            
        }        
    }

    private void Update()
    {
        if (NetworkConnectionManager.Instance.IsRandom())
        {
            battleCodeText.text = string.Empty;
        }
        
        if (mIsHosting)
        {
            // A drop to zero connections after info was exchanged means the opponent left. The
            // lounge returns to the waiting state, clears blades and re-arms both send guards.
            if (NetworkConnectionManager.Instance.GetNumberActiveConnections() < 1 && mPlayerInfoSent)
            {
                mPlayerInfoSent = false;
                mBladeSent = false;

                BladeManager.Instance.ClearBlades();
                
                opponentPanel.Close();
                opponentPanel.Active = false;
                opponentPanel.Open();
                
                vsPanel.SetActive(false);
                awaitingOpponentPanel.SetActive(true);
                
                battleCodePanel.SetActive(true);
                battleButton.SetActive(false);
            }
            else if (NetworkConnectionManager.Instance.IsClient())
            {
                // The connection became a client while flagged as hosting, so hosting is cleared
                // and this side's info is sent to the new host.
                mIsHosting = false;
                SendPlayerInfo();
                
                Debug.Log("Switching from Host to Client");
            }
        }
        else
        {
            if (NetworkConnectionManager.Instance.GetNumberActiveConnections() < 1)
            {
                hostCancelled = true;
            }
            
            // Once the remote side's blade exists, this side answers with its own blade exactly
            // once.
            if (BladeManager.Instance.GetRemoteBlade() != null && !mBladeSent)
            {
                mBladeSent = true;
                CreateBlade();
            }
        }
    }
    
    /// <summary>
    /// Linear search for mCurrentArena among unlocked arenas. The last matching index wins, and the
    /// result is 0 when the Id is absent, for example after the saved arena became locked.
    /// </summary>
    private int ArenaIndex
    {
        get
        {
            int lCurrentArenaIndex = 0;
            for (int i = 0; i < mArenaDescs.Length; ++i)
            {
                if (mCurrentArena == mArenaDescs[i].Id)
                {
                    lCurrentArenaIndex = i;
                }
            }
            return lCurrentArenaIndex;
        }
    }
    
    public void NextArena()
    {
        // SetupArenas disables the selector when fewer than two arenas are unlocked, so the
        // wrap-around below only runs with two or more entries.
        if (!arenaSelect.Enabled)
        {
            return;
        }
        
        // Wraps forward: with three arenas, index 2 goes to index 0.
        if (ArenaIndex + 1 >= mArenaDescs.Length)
        {
            mCurrentArena = mArenaDescs[0].Id;
        }
        else
        {
            mCurrentArena = mArenaDescs[ArenaIndex + 1].Id;
        }
        
        arenaSelect.UpdateArena(mArenaDescs[ArenaIndex]);
        pageDots.ActivateDot(ArenaIndex);
    }
    
    public void PrevArena()
    {
        if (!arenaSelect.Enabled)
        {
            return;
        }
        
        // Wraps backward: index 0 goes to the last index, 2 for three arenas.
        if (ArenaIndex - 1 < 0)
        {
            mCurrentArena = mArenaDescs[mArenaDescs.Length - 1].Id;
        }
        else
        {
            mCurrentArena = mArenaDescs[ArenaIndex - 1].Id;
        }
        
        arenaSelect.UpdateArena(mArenaDescs[ArenaIndex]);
        pageDots.ActivateDot(ArenaIndex);
    }
    
    /// <summary>
    /// The first pass counts unlocked arenas to size the array, and the second copies them in
    /// order. Both passes must see the same unlock state, or the copy would overrun or leave gaps.
    /// </summary>
    private void SetupArenas()
    {
        var lAllArenas = ArenaManager.Instance.GetArenaDescs();
        
        int lAvailableCount = 0;
        for (int i = 0; i < lAllArenas.Length; ++i)
        {
            if (PlayerSaveDataManager.Instance.IsArenaUnlocked(lAllArenas[i].Id))
            {
                lAvailableCount++;
            }
        }
        
        mArenaDescs = new ArenaDesc[lAvailableCount];
        
        lAvailableCount = 0;
        for (int i = 0; i < lAllArenas.Length; ++i)
        {
            if (PlayerSaveDataManager.Instance.IsArenaUnlocked(lAllArenas[i].Id))
            {
                mArenaDescs[lAvailableCount] = lAllArenas[i];
                lAvailableCount += 1;
            }
        }
        
        pageDots.Init(mArenaDescs);
        
        // Arrows and page dots are shown only when there is a real choice, meaning more than one
        // unlocked arena.
        if (lAvailableCount > 1)
        {
            arenaSelect.Enabled = true;
            pageDots.gameObject.SetActive(true);
        }
        else
        {
            arenaSelect.Enabled = false;
            pageDots.gameObject.SetActive(false);
        }
    }

    public void OnBackClick()
    {
        Close(true);
    }
    
    /// <summary>
    /// Runs once per session thanks to mBladeSent. It syncs players, fixes the chosen arena as the
    /// current arena, and then sends this side's blade.
    /// </summary>
    public void Battle()
    {
        if (!mBladeSent)
        {
            NetworkConnectionManager.Instance.SyncPlayers();
        
            ArenaManager.Instance.SetCurrentArena(mArenaDescs[ArenaIndex].Id);
        
            CreateBlade();
            mBladeSent = true;
        }
    }
    
    public void SetIsHosting(bool hosting)
    {
        if (hosting)
        {
            ChooseBlade chooseBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();
            
            // Builds "name,topPartName,level" in the shared static builder. This is the comma
            // layout that JoinMultiplayerGame splits into three fields.
            Utility.s_StringBuilder.Length = 0;
            Utility.s_StringBuilder.Append(PlayerSaveDataManager.Instance.UserName);
            Utility.s_StringBuilder.Append(",");
            Utility.s_StringBuilder.Append(chooseBlade.GetCurrentTop().PartName);
            Utility.s_StringBuilder.Append(",");
            Utility.s_StringBuilder.Append(PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(chooseBlade.GetCurrentSlot()));
            
            mIsHosting = true;
        }
        else
        {
            mIsHosting = false;
            
            if (!mPlayerInfoSent)
            {
                SendPlayerInfo();
            }
        }
        
        // Either role starts with the blade unsent, so Battle or Update can create it again.
        mBladeSent = false;
    }
    
    private void CreateBlade()
    {
        ChooseBlade chooseBlade = ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade();
        
        BladePartId topId = null;
        BladePartId middleId = null;
        BladePartId bottomId = null;
        MatchManager.Instance.SetLocalPlayerBladeSlot(chooseBlade.GetCurrentSlot());
        // The three ids start as null and are filled by GetNames; the part levels are then read by
        // each id's ObjectName.
        chooseBlade.GetNames(ref topId, ref middleId, ref bottomId);
        int topLevel = PlayerSaveDataManager.Instance.GetBladeTopLevel(topId.ObjectName);
        int middleLevel = PlayerSaveDataManager.Instance.GetBladeMiddleLevel(middleId.ObjectName);
        int bottomLevel = PlayerSaveDataManager.Instance.GetBladeBottomLevel(bottomId.ObjectName);
        
        // Outside multiplayer nothing is sent, though the local blade slot is still recorded
        // above. The first constructor argument is 0 from a server and 1 from a client, matching
        // the player-info tags.
        if (NetworkConnectionManager.Instance.IsMultiplayer())                       
        {
            if (NetworkConnectionManager.Instance.IsServer())
            { 
                NetworkMessageManager.Instance.SendMessage(100,
                    new CreateBladeMessage(0, topId,
                        middleId, bottomId,
                        topLevel, middleLevel, bottomLevel));
            }
            else
            {
                NetworkMessageManager.Instance.SendMessage(100,
                    new CreateBladeMessage(1, topId,
                        middleId, bottomId,
                        topLevel, middleLevel, bottomLevel));                
            }
        }
    }
    
    private void SendPlayerInfo()
    {
        // The flag is set before sending, so a call that comes back through Update or
        // OpponentJoinedNetwork does not send again.
        mPlayerInfoSent = true;
        
        ChooseBlade chooseBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();
        
        BladePartId topId = chooseBlade.GetCurrentTop().GetBladePartId();
        BladePartId middleId = chooseBlade.GetCurrentMiddle().GetBladePartId();
        BladePartId bottomId = chooseBlade.GetCurrentBottom().GetBladePartId();
        
        int id = 0;
        if (NetworkConnectionManager.Instance.IsClient())
        {
            id = 1;
        }
        
        PlayerInfoMessage lPlayerInfoMessage = new PlayerInfoMessage(PlayerSaveDataManager.Instance.PlayerProfile,
            id,
            topId,
            middleId,
            bottomId,
            PlayerSaveDataManager.Instance.GetBladeTopLevel(topId.ObjectName),
            PlayerSaveDataManager.Instance.GetBladeMiddleLevel(middleId.ObjectName),
            PlayerSaveDataManager.Instance.GetBladeBottomLevel(bottomId.ObjectName));
        
        NetworkMessageManager.Instance.SendMessage(1300,
            lPlayerInfoMessage);
    }
}
