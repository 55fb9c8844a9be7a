/*
 * Shows one friend as a selectable row and raises OnChooseFriend when the row is clicked and the
 * friend can be picked. Init copies profile data into the UI, applies the current chat status and
 * subscribes to ChatServer's FriendStatusChanged. That event re-runs UpdateStatus with the stored
 * state, and Kill must be called to remove the subscription. UpdateStatus decides which of the
 * choose, offline, busy and invite-sent elements are visible, and OnClick applies matching rules
 * to decide whether to fire.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseFriendPanel : MonoBehaviour {

    public Text UserNameText;
    public Text NickNameText;
    public Image ProfileIconBacking;
    public Image ProfileIcon;
    public Image Backing;
    public Image BeymasterLevelBacking;
    public Text BeymasterLevelText;
    public GameObject ChooseButtonContainer;
    public Image ChooseButtonIcon;
    public GameObject OfflinePanel;
    public GameObject BusyPanel;
    public GameObject InviteSentPanel;
    public Color OnlineColor;


    Friend friend;
    string userName;
    int beymasterLevel;
    string playerName;
    string playerNickname;
    int playerIconId;
    Color playerIconColor;
    FriendStatus friendStatus;
    FriendState friendState;

    /// <summary>
    /// When true, the friend is treated as online both for display and for clicking.
    /// </summary>
    bool _allowOffline = false;

    public event ChooseFriendDelegate OnChooseFriend;

    public delegate void ChooseFriendDelegate(Friend friend);

    public void Init(Friend friend, bool allowOffline = false, Sprite chooseIconOverride = null)
    {
        this.friend = friend;
        this.userName = friend.UserName;
        this.playerName = friend.GetReadableName();
        this.playerNickname = friend.Nickname;
        this.playerIconId = friend.Profile.Icon;
        this.playerIconColor = friend.Profile.IconColor;
        this.beymasterLevel = BeymasterManager.Instance.GetLevel(friend.Profile.BeymasterPoints);

        ProfileIcon.sprite = PlayerProfileModel.Instance.GetIconById(this.playerIconId);
        ProfileIconBacking.color = this.playerIconColor;
        ProfileIcon.color = this.playerIconColor;
        BeymasterLevelBacking.color = this.playerIconColor;
        BeymasterLevelText.color = this.playerIconColor;
        BeymasterLevelText.text = friend.Profile.BeymasterLevel.ToString();
        UserNameText.text = this.playerName;
        NickNameText.text = this.playerNickname;

        _allowOffline = allowOffline;

        // The default button icon is kept unless both the icon image and an override are present.
        if(ChooseButtonIcon != null && chooseIconOverride != null)
        {
            ChooseButtonIcon.sprite = chooseIconOverride;
        }


        UpdateStatus(ChatServer.Instance.GetFriendStatus(friend.UserName), friend.State);

        ChatServer.Instance.FriendStatusChanged += OnStatusChanged;
    }

    void OnStatusChanged(object sender, System.EventArgs e)
    {
        // Only the status is fetched again; the state stored by the last UpdateStatus is reused.
        UpdateStatus(ChatServer.Instance.GetFriendStatus(this.userName), this.friendState);
    }

    public void Kill()
    {
        ChatServer.Instance.FriendStatusChanged -= OnStatusChanged;
    }

    public void UpdateStatus(FriendStatus status, FriendState state)
    {
        // The raw status is stored before the override below, so Status reports the real value
        // even when the display shows online.
        friendStatus = status;
        friendState = state;

        if(_allowOffline)
        {
            status = FriendStatus.Online;
        }

        // States other than Friends and WaitingOnResponse, and statuses not listed, leave every
        // element as it was.
        switch(state)
        {
            case FriendState.Friends :
                switch(status)
                {
                    case FriendStatus.Offline :
                    case FriendStatus.Invisible :
                        ChooseButtonContainer.SetActive(false);
                        OfflinePanel.SetActive(true);
                        InviteSentPanel.SetActive(false);
                        BusyPanel.SetActive(false);
                        Backing.color = Color.white;
                        break;
                    case FriendStatus.Online :
                        ChooseButtonContainer.SetActive(true);
                        OfflinePanel.SetActive(false);
                        InviteSentPanel.SetActive(false);
                        BusyPanel.SetActive(false);
                        Backing.color = OnlineColor;
                        break;
                    case FriendStatus.InBattle :
                    case FriendStatus.InTournament :
                    case FriendStatus.InMultiplayer :
                        ChooseButtonContainer.SetActive(false);
                        OfflinePanel.SetActive(false);
                        InviteSentPanel.SetActive(false);
                        BusyPanel.SetActive(true);
                        Backing.color = Color.white;
                        break;
                }
                break;
            // The busy panel and the backing colour are not changed in this case.
            case FriendState.WaitingOnResponse :
                ChooseButtonContainer.SetActive(false);
                OfflinePanel.SetActive(false);
                InviteSentPanel.SetActive(true);
                break;
        }
    }

    public FriendStatus Status
    {
        get
        {
            return this.friendStatus;
        }
    }

    public FriendState State
    {
        get
        {
            return this.friendState;
        }
    }


    /// <summary>
    /// Example: with allowOffline set, an offline friend in the Friends state still fires. A friend
    /// in WaitingOnResponse never does.
    /// </summary>
    public void OnClick()
    {

        if(this.friendState != FriendState.Friends)
        {
            return;
        }

        // This reads the stored raw status, so the display override does not decide on its own
        // whether a click fires.
        if(this.friendStatus != FriendStatus.Online && _allowOffline == false)
        {
            return;
        }

        if(OnChooseFriend != null)
        {
            OnChooseFriend(this.friend);
        }
    }

}
