/*
 * Fills one row of the battle-friend list with a friend's name, icon and level, and shows the
 * action panel that fits the friend's state and live status. Init copies values from the Friend,
 * applies the status the chat server reports for that user name, and subscribes to the server's
 * status changes. Every later change reads the status again and reapplies it with the stored
 * state. Kill removes that subscription, so the owner calls it before discarding the panel. A
 * click raises OnBattleFriend only while the last stored status is Online.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleFriendPanel : MonoBehaviour
{
    public Text UserNameText;
    public Text NickNameText;
    public Image ProfileIconBacking;
    public Image ProfileIcon;
    public Image Backing;
    public Image BeymasterLevelBacking;
    public Text BeymasterLevelText;

    public GameObject BattleButtonPanel;
    public GameObject OfflinePanel;
    public GameObject BusyPanel;
    public GameObject InviteSentPanel;
    
    public Color OnlineColor;
    
    public delegate void BattleFriendDelegate(Friend friend);
    /// <summary>
    /// Raised by OnClick with the Friend given to Init. The dialog listens to it to start a hosted
    /// battle.
    /// </summary>
    public event BattleFriendDelegate OnBattleFriend;

    private Friend friend;
    private String userName;
    private int beymasterLevel;
    
    private String playerName;
    private String playerNickname;
    private int playerIconId;
    private Color playerIconColor;
    private FriendStatus friendStatus;
    private FriendState friendState;

    public void Init(Friend friend)
    {
        this.friend = friend;

        userName = friend.UserName;
        playerName = friend.GetReadableName();
        playerNickname = friend.Nickname;
        playerIconId = friend.Profile.Icon;
        playerIconColor = friend.Profile.IconColor;
        beymasterLevel = BeymasterManager.Instance.GetLevel(friend.Profile.BeymasterPoints);

        ProfileIcon.sprite = PlayerProfileModel.Instance.GetIconById(playerIconId);
        // The profile color tints the icon, its backing, the level backing and the level text
        // alike.
        ProfileIconBacking.color = playerIconColor;
        ProfileIcon.color = playerIconColor;
        
        BeymasterLevelBacking.color = playerIconColor;
        BeymasterLevelText.color = playerIconColor;
        BeymasterLevelText.text = friend.Profile.BeymasterLevel.ToString();
        
        UserNameText.text = playerName;
        NickNameText.text = playerNickname;

        // Sets the panels from the server's current status, so the row is correct before any
        // change event arrives.
        UpdateStatus(ChatServer.Instance.GetFriendStatus(friend.UserName), friend.State);

        ChatServer.Instance.FriendStatusChanged += OnStatusChanged;
    }

    private void OnStatusChanged(object sender, EventArgs e)
    {
        // The event names no friend, so each panel reads its own status again by stored user name
        // on every change. It reuses the state set by the last UpdateStatus.
        UpdateStatus(ChatServer.Instance.GetFriendStatus(userName), friendState);
    }

    public void Kill()
    {
        ChatServer.Instance.FriendStatusChanged -= OnStatusChanged;
    }

    public void UpdateStatus(FriendStatus status, FriendState state)
    {
        friendStatus = status;
        friendState = state;
        
        // Only Friends and WaitingOnResponse change the display. Any other state just stores the
        // values and leaves the panels as they were.
        switch (state)
        {
            case FriendState.Friends:
                // Each listed status shows exactly one of the battle, offline or busy panels, and
                // Online alone gets the OnlineColor backing. An unlisted status leaves the panels
                // and the backing unchanged.
                switch (status)
                {
                    case FriendStatus.Offline:
                    case FriendStatus.Invisible:
                        BattleButtonPanel.SetActive(false);
                        OfflinePanel.SetActive(true);
                        InviteSentPanel.SetActive(false);
                        BusyPanel.SetActive(false);
                        Backing.color = Color.white;
                        break;
                    case FriendStatus.Online:
                        BattleButtonPanel.SetActive(true);
                        OfflinePanel.SetActive(false);
                        InviteSentPanel.SetActive(false);
                        BusyPanel.SetActive(false);
                        Backing.color = OnlineColor;
                        break;
                    case FriendStatus.InBattle:
                    case FriendStatus.InTournament:
                    case FriendStatus.InMultiplayer:
                        BattleButtonPanel.SetActive(false);
                        OfflinePanel.SetActive(false);
                        InviteSentPanel.SetActive(false);
                        BusyPanel.SetActive(true);
                        Backing.color = Color.white;
                        break;
                }
                break;
            case FriendState.WaitingOnResponse:
                // BusyPanel and Backing are not touched here, so they keep whatever an earlier
                // update set.
                BattleButtonPanel.SetActive(false);
                OfflinePanel.SetActive(false);
                InviteSentPanel.SetActive(true);
                break;
        }
    }

    public FriendStatus Status
    {
        get { return friendStatus; }
    }

    public FriendState State
    {
        get { return friendState; }
    }

    public void OnClick()
    {
        // Only the stored status is checked, not the friend state, so the event fires whenever the
        // last reported status was Online.
        if (friendStatus != FriendStatus.Online)
        {
            return;
        }

        // The event is null when nothing has subscribed, so raising it unchecked would throw.
        if (OnBattleFriend != null)
        {
            OnBattleFriend(friend);
        }
    }
}
