/*
 * Lists the player's saved friends as instantiated panels, refreshing them from the server
 * whenever the chat connection is online. Enter resets the sub-panels, subscribes to ChatServer
 * connection changes and calls SetConnectionState. That method either starts
 * SyncFriendsWithServer, which updates the list and then calls BuildFriendsList, or clears the
 * list and shows the offline view. BuildFriendsList reruns whenever the add-friend, details,
 * invite or declined panel closes, and each close handler unsubscribes itself first so it fires
 * once per opening. Exit kills the panels and detaches the handlers this dialog attached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FriendsListDialog : DialogController
{
    public OverlayPanelController2 OverlayPanel;
    public GameObject FriendPanelPrefab;
    public RectTransform FriendsContainer;
    public GameObject LoadingWheel;
    public GameObject NoFriends;
    public GameObject NoInternet;
    public SnappyButton2 AddFriendButton;
    public AllowFriendRequestsToggle FriendRequestToggle;
    public AddFriendModePanel AddFriendModePanel;
    public AddFriendPanel AddFriendPanel;
    public FriendDetailsPanel FriendDetails;
    public FriendInvitePanel AcceptFriendInvitePanel;
    public FriendInviteDeclinedPanel InviteDeclinedPrompt;

    /// <summary>
    /// Null until the first BuildFriendsList, which ClearFriendsList and Exit both check for.
    /// </summary>
    private List<FriendPanelController> friends;
    /// <summary>
    /// Last ChatServer state read, refreshed on every connection change.
    /// </summary>
    private ChatServer.State connectionState;

    public override void Enter()
    {
        base.Enter();
        this.OverlayPanel.Open();
        this.AddFriendModePanel.Close();
        this.AddFriendPanel.Init();
        AddFriendPanel.Close();
        FriendDetails.Close();
        AcceptFriendInvitePanel.Close();
        FriendRequestToggle.Init();

        Entered();
        LoadingWheel.SetActive(false);
        NoFriends.SetActive(false);
        NoInternet.SetActive(false);
        AddFriendButton.Init();
        // Added here and removed in Exit; if Enter and Exit do not pair up, the handler runs more
        // than once per change.
        ChatServer.Instance.ConnectionStateChanged += OnConnectionStateChange;
        connectionState = ChatServer.Instance.CurrentState;
        SetConnectionState();

        // We're going in fresh for the "add friend" quest goal anim
        if (Parameter == 1)
        {
            // Opens the add-friend panel directly, but without the close handler attached in
            // OnModeEnterBladerIdClicked, so closing it does not rebuild the list.
            this.AddFriendPanel.Open();
        }
        
        if( Parameter == (int)FriendDetailsPanel.OpenMode.PREVENT_BATTLE )
        {
            // We're going in to a friend details panel without a battle button
            this.FriendDetails.PreventBattle = true;
        }
    }

    private IEnumerator SyncFriendsWithServer()
    {
        // The loading wheel stays up and the list is not rebuilt until the update has finished.
        yield return DataManager.Instance.UpdateFriendList();

        LoadingWheel.SetActive(false);

        BuildFriendsList();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        if (friends != null)
        {
            foreach (FriendPanelController f in friends)
            {
                f.Kill();
                // ClearFriendsList destroys panels without unsubscribing, so the unsubscribe here
                // applies only to panels still alive at exit.
                f.OnSelectFriendPanel -= OnFriendSelect;
            }
        }

        FriendRequestToggle.Save();
        FriendDetails.Kill();
        ChatServer.Instance.ConnectionStateChanged -= OnConnectionStateChange;
        // Removing a handler that was never added is a no-op for C# events, so this is harmless
        // when no add-friend panel was opened.
        AddFriendPanel.OnAddFriendPanelClose -= OnAddFriendPanelClose;
        Exited();
    }

    public void OnBackButtonClick()
    {
        DialogManager.Instance.Hide("FriendsListDialog");
    }

    public void AddFriend()
    {
        this.AddFriendModePanel.Open();
    }

    public void OnModeScanFriendClicked()
    {
        this.AddFriendModePanel.Close();
        this.AddFriendPanel.Scan();
    }

    public void OnModeEnterBladerIdClicked()
    {
        this.AddFriendModePanel.Close();
        this.AddFriendPanel.Open();
        // Subscribed on each open; OnAddFriendPanelClose removes it again so the handlers do not
        // pile up.
        AddFriendPanel.OnAddFriendPanelClose += OnAddFriendPanelClose;
    }

    public void OnModeBackClicked()
    {
        this.AddFriendModePanel.Close();
    }

    private void OnAddFriendPanelClose()
    {
        AddFriendPanel.OnAddFriendPanelClose -= OnAddFriendPanelClose;

        BuildFriendsList();
    }

    public void BuildFriendsList()
    {
        ClearFriendsList();

        friends = new List<FriendPanelController>();

        // Rows are placed at y = -5 - 88 * i, e.g. the third row (i = 2) sits at -181.
        float height = 88;
        float topPadding = 5;

        // Declined and removed friends are dropped, the rest sorted by FriendState enum order and,
        // within a state, by chat status descending.
        List<Friend> availableFriends = PlayerSaveDataManager.Instance.Friends
            .Where(f => f.State != FriendState.Declined
                && f.State != FriendState.Removed)
            .OrderBy(f => f.State)
            .ThenByDescending(f => ChatServer.Instance.GetFriendStatus(f.UserName))
            .ToList();

        // Those filtered out above feed the declined prompt instead.
        List<Friend> declinedFriends = PlayerSaveDataManager.Instance.Friends
            .Where(f => f.State == FriendState.Declined
                || f.State == FriendState.Removed)
            .ToList();

        for (int i = 0; i < availableFriends.Count; i++)
        {
            GameObject panel = Instantiate(FriendPanelPrefab);

            FriendPanelController controller = panel.GetComponent<FriendPanelController>();

            panel.transform.SetParent(FriendsContainer);
            // Panels are placed at half scale.
            panel.transform.localScale = new Vector3(0.5f, 0.5f, 0);
            panel.transform.localPosition = new Vector3(0, -topPadding + (i * -height), 0);

            controller.Init(availableFriends[i]);
            controller.OnSelectFriendPanel += OnFriendSelect;

            // Container height follows the last row plus 180, e.g. three rows end at -181, giving
            // 181 + 175 + 5 = 361.
            FriendsContainer.sizeDelta = new Vector2(0, -panel.transform.localPosition.y + (175 + topPadding));

            friends.Add(controller);
        }

        if (friends.Count == 0)
        {
            NoFriends.SetActive(true);
        }
        else
        {
            NoFriends.SetActive(false);
        }

        // Only the first declined friend is prompted per build, after a one-second wait; closing
        // the prompt rebuilds the list.
        if (declinedFriends.Count > 0)
        {
            StartCoroutine(OpenFriendInviteDeclinedPrompt(declinedFriends[0]));
        }
    }

    private IEnumerator OpenFriendInviteDeclinedPrompt(Friend friend)
    {
        yield return new WaitForSeconds(1);
        InviteDeclinedPrompt.Init(friend);
        InviteDeclinedPrompt.Open();
        InviteDeclinedPrompt.OnClose += OnInviteDeclinedPromptClose;
    }

    private void OnInviteDeclinedPromptClose()
    {
        InviteDeclinedPrompt.OnClose -= OnInviteDeclinedPromptClose;
        BuildFriendsList();
    }

    private void ClearFriendsList()
    {
        // Before the first build there is nothing to clear.
        if (friends == null)
        {
            return;
        }

        foreach (FriendPanelController f in friends)
        {
            f.Kill();
            Destroy(f.gameObject);
        }

        friends.Clear();
    }

    private void OnFriendSelect(Friend friend)
    {
        // Incoming requests open the accept panel; every other state opens the details panel.
        if (friend.State == FriendState.IncomingRequest)
        {
            AcceptFriendInvitePanel.Init(friend);
            AcceptFriendInvitePanel.Open();
            AcceptFriendInvitePanel.OnAcceptFriendInvitePanelClose += OnAcceptFriendInvitePanelClose;
        }
        else
        {
            FriendDetails.Init(friend);
            FriendDetails.Open();
            FriendDetails.OnEditFriendPanelClose += OnEditFriendPanelClose;
        }
    }

    private void OnEditFriendPanelClose()
    {
        FriendDetails.OnEditFriendPanelClose -= OnEditFriendPanelClose;

        BuildFriendsList();
    }

    private void OnAcceptFriendInvitePanelClose()
    {
        AcceptFriendInvitePanel.OnAcceptFriendInvitePanelClose -= OnAcceptFriendInvitePanelClose;

        BuildFriendsList();
    }

    private void OnConnectionStateChange(object sender, System.EventArgs args)
    {
        // The state is re-read from the server rather than from the event arguments.
        connectionState = ChatServer.Instance.CurrentState;
        SetConnectionState();
    }

    private void SetConnectionState()
    {
        // Each switch to online starts a fresh sync coroutine, so reconnecting refreshes the list.
        if (connectionState == ChatServer.State.Online)
        {
            NoInternet.SetActive(false);
            LoadingWheel.SetActive(true);
            AddFriendButton.Enable();

            StartCoroutine(SyncFriendsWithServer());
        }
        else
        {
            // Offline, the panels are destroyed and adding friends is disabled.
            ClearFriendsList();
            NoInternet.SetActive(true);
            AddFriendButton.Disable(true);
        }
    }
}
