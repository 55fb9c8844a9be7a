/*
 * Lists the player's friends as panels so one can be picked, either plainly or to host a
 * multiplayer battle. Init sets the header and the two flags that the panels read when built.
 * Enter listens for chat server connection changes: online starts a server sync that rebuilds the
 * list, anything else clears it and shows the no-internet notice. Picking a friend raises
 * OnChooseFriend, runs battle setup in battle mode and hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ChooseFriendDialog : DialogController
{
    public OverlayPanelController2 OverlayPanel;
    public GameObject Header;
    public GameObject BattleHeader;

    public GameObject FriendPanelPrefab;

    public Sprite BattleIcon;

    public RectTransform FriendsContainer;
    public GameObject LoadingWheel;
    public GameObject NoFriends;
    public GameObject NoInternet;

    /// <summary>
    /// Null until the first build; Exit and ClearFriendsList both handle that case.
    /// </summary>
    private List<ChooseFriendPanel> friends;

    private ChatServer.State connectionState;

    public delegate void ChooseFriendDelegate(Friend friend);
    public event ChooseFriendDelegate OnChooseFriend;

    /// <summary>
    /// Read when panels are built, so Init must run before the list is built for these values to
    /// apply.
    /// </summary>
    private bool _forBattle;
    private bool _allowOffline;

    public override void Enter()
    {
        base.Enter();

        OverlayPanel.Open();
        LoadingWheel.SetActive(false);
        NoFriends.SetActive(false);
        NoInternet.SetActive(false);

        // Subscribing before reading the current state means the state right now is shown at once
        // and later changes also update the view.
        ChatServer.Instance.ConnectionStateChanged += OnConnectionStateChange;
        connectionState = ChatServer.Instance.CurrentState;
        SetConnectionState();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Panels are killed and unhooked here but not destroyed.
        if (friends != null)
        {
            foreach (ChooseFriendPanel panel in friends)
            {
                panel.Kill();
                panel.OnChooseFriend -= HandleChooseFriend;
            }
        }
        ChatServer.Instance.ConnectionStateChanged -= OnConnectionStateChange;

        Exited();
    }

    public void Init(bool forBattle, bool allowOffline)
    {
        _forBattle = forBattle;
        _allowOffline = allowOffline;

        if (_forBattle)
        {
            Header.SetActive(false);
            BattleHeader.SetActive(true);
        }
        else
        {
            Header.SetActive(true);
            BattleHeader.SetActive(false);
        }
    }

    public void OnBackButtonClick()
    {
        DialogManager.Instance.Hide("ChooseFriendDialog");
    }

    /// <summary>
    /// Waits for the friend list update, then rebuilds from the saved friends; each switch to
    /// Online starts another run of this.
    /// </summary>
    private IEnumerator SyncFriendsWithServer()
    {
        yield return DataManager.Instance.UpdateFriendList();

        LoadingWheel.SetActive(false);

        BuildFriendsList();
    }

    private void BuildFriendsList()
    {
        ClearFriendsList();

        friends = new List<ChooseFriendPanel>();

        float panelHeight = 88f;
        float topOffset = 5f;
        int count = 0;

        var allFriends = PlayerSaveDataManager.Instance.Friends;

        // Incoming requests are skipped, so count only counts shown panels; the third shown panel
        // (count 2) sits at y = -5 - 176 = -181.
        for (int i = 0; i < allFriends.Count; ++i)
        {
            if (allFriends[i].State == FriendState.IncomingRequest)
                continue;

            var obj = Instantiate(FriendPanelPrefab);
            var panel = obj.GetComponent<ChooseFriendPanel>();
            obj.transform.SetParent(FriendsContainer);

            obj.transform.localScale = new Vector3(0.5f, 0.5f, 0f);
            obj.transform.localPosition = new Vector3(0f, -topOffset + (count * -panelHeight), 0f);

            panel.Init(allFriends[i], _allowOffline, _forBattle ? BattleIcon : null);
            panel.OnChooseFriend += HandleChooseFriend;

            // Grows the container after each panel to cover it plus 180 units, e.g. 181 + 180 =
            // 361 after the third.
            FriendsContainer.sizeDelta = new Vector2(0f, -obj.transform.localPosition.y + 175 + topOffset);

            friends.Add(panel);

            ++count;
        }

        // The empty notice also shows when every entry was an incoming request.
        if (friends.Count == 0)
        {
            NoFriends.SetActive(true);
        }
        else
        {
            NoFriends.SetActive(false);
        }
    }

    private void ClearFriendsList()
    {        
        if (friends == null) return;

        foreach(var panel in friends)
        {
            panel.Kill();
            Destroy(panel.gameObject);
        }

        friends.Clear();
    }

    /// <summary>
    /// Listeners run before battle setup and before the dialog hides.
    /// </summary>
    private void HandleChooseFriend(Friend friend)
    {
        if (OnChooseFriend != null)
        {
            OnChooseFriend(friend);
        }

        if (_forBattle)
        {
            HandleBattleFriend(friend);
        }

        DialogManager.Instance.Hide("ChooseFriendDialog");
    }

    private void HandleBattleFriend(Friend friend)
    {
        BattleMenuModel.Instance.FriendUsername = friend.UserName;
        // The friend name and host mode are set before the state change is requested.
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_HOST;

        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);
    }

    private void OnConnectionStateChange(object sender, System.EventArgs args)
    {
        connectionState = ChatServer.Instance.CurrentState;
        SetConnectionState();
    }

    private void SetConnectionState()
    {
        // Any state other than Online counts as offline.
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
