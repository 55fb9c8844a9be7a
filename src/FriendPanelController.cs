/*
 * Fills one friend row from a Friend record (icon, colors, level and names) and keeps its status
 * panels in step with the chat server. Init copies the data, draws the row once, hooks the button
 * click and subscribes to the server's FriendStatusChanged event. Kill removes both hooks and must
 * be called before the row is discarded, or the server event keeps calling into it. Each status
 * change re-reads this friend's status by user name and applies it together with the stored state.
 * Clicks are passed on through OnSelectFriendPanel with the Friend given to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FriendPanelController : MonoBehaviour {
    public Text UserNameText;
    public Text NickNameText;

    public Image ProfileIconBacking;
    public Image ProfileIcon;

    public Image Backing;

    public Image BeymasterLevelBacking;
    public Text BeymasterLevelText;

    public SnappyButton2 Button;

    public GameObject OnlinePanel;
    public GameObject OfflinePanel;
    public GameObject InviteSentPanel;
    public GameObject InviteRequestPanel;
    public GameObject BusyPanel;

    public Color OnlineColor;

    public delegate void SelectFriendPanelDelegate(Friend friend);
    public event SelectFriendPanelDelegate OnSelectFriendPanel;

    private Friend friend;

    private string userName;
    private int beymasterLevel;

    private string playerName;
    private string playerNickname;
    private int playerIconId;
    private Color playerIconColor;

    private FriendStatus friendStatus;
    private FriendState friendState;

    public void Init(Friend friend){
        this.friend = friend;

        userName = friend.UserName;
        playerName = friend.GetReadableName();
        playerNickname = friend.Nickname;

        playerIconId = friend.Profile.Icon;
        playerIconColor = friend.Profile.IconColor;

        // The level is worked out from the profile's raw points; only the resulting number is
        // kept.
        beymasterLevel = BeymasterManager.Instance.GetLevel(friend.Profile.BeymasterPoints);

        ProfileIcon.sprite = PlayerProfileModel.Instance.GetIconById(playerIconId);
        // The profile's icon color tints the icon backing, the icon, the level backing and the
        // level text, so all four match.
        ProfileIconBacking.color = playerIconColor;
        ProfileIcon.color = playerIconColor;

        BeymasterLevelText.text = beymasterLevel.ToString();
        BeymasterLevelBacking.color = playerIconColor;
        BeymasterLevelText.color = playerIconColor;

        UserNameText.text = playerName;
        NickNameText.text = playerNickname;

        // The status comes live from the chat server by user name, while the friendship state
        // comes from the Friend record, and later refreshes reuse that stored state.
        UpdateStatus(ChatServer.Instance.GetFriendStatus(friend.UserName), friend.State);

        Button.AddEventListener("click",OnClick);

        ChatServer.Instance.FriendStatusChanged += OnStatusChanged;
    }

    private void OnStatusChanged(object sender, EventArgs e){
        // The event arguments are ignored, so every change reported by the server re-queries this
        // friend's status, not only changes to this friend.
        UpdateStatus(ChatServer.Instance.GetFriendStatus(userName),friendState);
    }

    public void Kill(){
        Button.RemoveEventListener("click",OnClick);

        ChatServer.Instance.FriendStatusChanged -= OnStatusChanged;
    }

    /// <summary>
    /// Each handled case turns exactly one of the five panels on and the rest off. In the Friends
    /// state only Online gives the backing OnlineColor, while Offline, Invisible and the busy
    /// statuses set it to white. The two request states leave the backing color untouched, and a
    /// state or status with no case here leaves every panel as it was.
    /// </summary>
    public void UpdateStatus(FriendStatus status, FriendState state){
        friendStatus = status;
        friendState = state;


        switch (state){
            case FriendState.Friends:
                switch (status){
                    case FriendStatus.Offline:
                    case FriendStatus.Invisible:
                        OnlinePanel.SetActive(false);
                        OfflinePanel.SetActive(true);

                        InviteSentPanel.SetActive(false);
                        InviteRequestPanel.SetActive(false);
                        BusyPanel.SetActive(false);

                        Backing.color = Color.white;
                    break;
                    case FriendStatus.Online:
                        OnlinePanel.SetActive(true);
                        OfflinePanel.SetActive(false);

                        InviteSentPanel.SetActive(false);
                        InviteRequestPanel.SetActive(false);
                        BusyPanel.SetActive(false);

                        Backing.color = OnlineColor;
                    break;
                    case FriendStatus.InBattle:
                    case FriendStatus.InTournament:
                    case FriendStatus.InMultiplayer:
                        OnlinePanel.SetActive(false);
                        OfflinePanel.SetActive(false);

                        InviteSentPanel.SetActive(false);
                        InviteRequestPanel.SetActive(false);
                        BusyPanel.SetActive(true);

                        Backing.color = Color.white;
                    break;
                }
                break;
            case FriendState.WaitingOnResponse:
                OnlinePanel.SetActive(false);
                OfflinePanel.SetActive(false);

                InviteSentPanel.SetActive(true);
                InviteRequestPanel.SetActive(false);
                BusyPanel.SetActive(false);
            break;
            case FriendState.IncomingRequest:
                OnlinePanel.SetActive(false);
                OfflinePanel.SetActive(false);

                InviteSentPanel.SetActive(false);
                InviteRequestPanel.SetActive(true);
                BusyPanel.SetActive(false);
            break;
        }
    }

    public FriendStatus Status{
        get{
            return friendStatus;
        }
    }

    public FriendState State{
        get{
            return friendState;
        }
    }

    private void OnClick(string id){
        if (OnSelectFriendPanel != null)
            OnSelectFriendPanel(friend);
    }
}
