/*
 * Shows the player's friends so one can be picked as a battle opponent, and keeps the list in step
 * with the chat server's connection state. Enter subscribes to connection changes and applies the
 * current state. Going online shows the loading wheel and starts a coroutine that refreshes the
 * friend list and then builds one panel per friend. Going offline clears the panels and shows the
 * no-internet notice. Picking a friend stores that friend for the battle menu, moves on to blade
 * selection and hides the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleFriendDialog : DialogController
{
    public OverlayPanelController2 OverlayPanel;
    public GameObject FriendPanelPrefab;
    public RectTransform FriendsContainer;

    public GameObject LoadingWheel;
    public GameObject NoFriends;
    public GameObject NoInternet;

    /// <summary>
    /// Holds the panels from the last list build. It stays null until the first build, so Exit and
    /// ClearFriendsList skip it when nothing was built.
    /// </summary>
    private List<BattleFriendPanel> friends;

    private ChatServer.State connectionState;

    public override void Enter()
    {
        base.Enter();
        OverlayPanel.Open();
        LoadingWheel.SetActive(false);
        NoFriends.SetActive(false);
        NoInternet.SetActive(false);

        // The handler stays attached until Exit removes it, so every state change while the dialog
        // is open rebuilds or clears the list.
        ChatServer.Instance.ConnectionStateChanged += OnConnectionStateChange;
        connectionState = ChatServer.Instance.CurrentState;

        SetConnectionState();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        if (friends != null)
        {
            // Panels are not destroyed here. Each one stops listening for friend status changes,
            // and its battle event is detached from this dialog.
            foreach (BattleFriendPanel friend in friends)
            {
                friend.Kill();
                friend.OnBattleFriend -= OnBattleFriend;   
            }
        }
        ChatServer.Instance.ConnectionStateChanged -= OnConnectionStateChange;
        Exited();
    }

    public void OnBackButtonClick()
    {
        DialogManager.Instance.Hide("BattleFriendDialog");
    }

    IEnumerator SyncFriendsWithServer()
    {
        // Waits for the DataManager friend list update to finish before it hides the wheel and
        // reads the saved friends.
        yield return DataManager.Instance.UpdateFriendList();
        LoadingWheel.SetActive(false);
        BuildFriendsList();
    }

    void BuildFriendsList()
    {
        ClearFriendsList();
        friends = new List<BattleFriendPanel>();
        // Panels stack downward 88 units apart, starting 5 units below the top. The container
        // height then covers the last panel plus 175 units. Example: with three panels the last
        // one sits at y = -5 - 2*88 = -181, so the height becomes 181 + 175 + 5 = 361.
        float yOffset = 88f;
        float startOffset = 5f;
        int counter = 0;
        List<Friend> fr = PlayerSaveDataManager.Instance.Friends;
        for (int i = 0; i < fr.Count; i++)
        {
            // Incoming requests get no panel and do not advance counter, so the remaining panels
            // stay evenly spaced.
            if (fr[i].State == FriendState.IncomingRequest)
            {
                continue;
            }

            GameObject obj = Instantiate(FriendPanelPrefab);
            BattleFriendPanel panel = obj.GetComponent<BattleFriendPanel>();
            obj.transform.SetParent(FriendsContainer);
            obj.transform.localScale = new Vector3(0.5f, 0.5f, 0f);
            obj.transform.localPosition = new Vector3(0f, -startOffset + counter * -yOffset, 0f);
            panel.Init(fr[i]);
            panel.OnBattleFriend += OnBattleFriend;
            FriendsContainer.sizeDelta = new Vector2(0, -obj.transform.localPosition.y + 175 + startOffset);
            friends.Add(panel);
            counter++;
        }

        if (friends.Count == 0)
        {
            NoFriends.SetActive(true);
        }
        else
        {
            NoFriends.SetActive(false);
        }
    }

    void ClearFriendsList()
    {
        if (friends == null)
        {
            return;
        }
        
        foreach (BattleFriendPanel friend in friends)
        {
            friend.Kill();
            Destroy(friend.gameObject);
        }
        friends.Clear();
    }

    void OnBattleFriend(Friend friend)
    {
        BattleMenuModel.Instance.FriendUsername = friend.UserName;
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_HOST;
        // The battle menu model already holds the friend's user name and host mode when the state
        // moves on to blade selection.
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);
        DialogManager.Instance.Hide("BattleFriendDialog");
    }

    void OnConnectionStateChange(object sender, EventArgs args)
    {
        connectionState = ChatServer.Instance.CurrentState;
        SetConnectionState();
    }

    void SetConnectionState()
    {
        // Each Online notification starts a new sync. The previous panels are removed because
        // BuildFriendsList calls ClearFriendsList first.
        if (connectionState == ChatServer.State.Online)
        {
            NoInternet.SetActive(false);
            LoadingWheel.SetActive(true);
            StartCoroutine(SyncFriendsWithServer());
        }
        else
        {
            ClearFriendsList();
            NoInternet.SetActive(true);
        }
    }
}
