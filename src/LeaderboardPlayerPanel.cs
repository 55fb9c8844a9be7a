/*
 * Fills one leaderboard row from either a friend entry or a bare profile, then slides it in from
 * the right with Open. Both Init overloads park the container at x 600, which Open animates back
 * to 0. The local player's row is highlighted and hides its status area. Only the friend overload
 * subscribes to chat-server status changes for other players, so Kill must be called to remove
 * that handler. UpdateStatus and OnStatusChanged share the stored user name and friend state so
 * later events can refresh the status text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerPanel : MonoBehaviour
{
    public RectTransform ContainerRect;
    public Image IconBacking;
    public Image Icon;
    public Image BeymasterLevelBacking;
    public Text BeymasterLevelText;
    public Image PanelBacking;
    public Text UserNameText;
    public Text NicknameText;
    public GameObject StatusContainer;
    public Text StatusText;
    public GameObject OnlineIcon;
    public Text BeymasterPointsText;
    public Text RankText;
    public GameObject LeaderRankIcon;
    public Color OfflineStatusColor;
    public Color MyPanelColor;
    private FriendStatus friendStatus;
    private FriendState friendState;
    private string userName;

    public LeaderboardPlayerPanel ()
    {
    }

    public void Init (Friend friend, int rank)
    {
        // Starts offscreen at x 600, the same point Open animates from, so the row does not flash
        // at its final spot before Open runs.
        this.ContainerRect.anchoredPosition = new Vector2(600f, 0f);
        var isLocalPlayer = false;
        var readableName = friend.Profile.GetReadableName(true);
        var nickname = friend.Nickname.ToUpper();
        var profile = friend.Profile;
        this.userName = profile.BuildUserName();
        // The row counts as the local player's when the built user name equals the saved network
        // user name.
        if (this.userName == PlayerSaveDataManager.Instance.NetworkUserName) {
            isLocalPlayer = true;
        }
        this.IconBacking.color = profile.IconColor;
        this.Icon.sprite = PlayerProfileModel.Instance.GetIconById(profile.Icon);
        this.Icon.color = profile.IconColor;
        this.BeymasterLevelBacking.color = profile.IconColor;
        this.BeymasterLevelText.text = BeymasterManager.Instance.GetLevel(profile.BeymasterPoints).ToString();
        this.BeymasterLevelText.color = profile.IconColor;
        var color = this.PanelBacking.color;
        if (isLocalPlayer) {
            // The local player's row gets a fully opaque backing; every other row keeps its colour
            // at 10% alpha.
            color.a = 1f;
        }
        else {
            color.a = 0.1f;
        }
        this.PanelBacking.color = color;
        this.UserNameText.text = readableName;
        this.NicknameText.text = nickname;
        if (friend.Profile.BeymasterPoints == 0) {
            this.BeymasterPointsText.text = "-";
        }
        else {
            // Zero points show "-". Otherwise points are grouped by thousands, e.g. 12345 becomes
            // "12,345" where the culture uses commas.
            this.BeymasterPointsText.text = friend.Profile.BeymasterPoints.ToString("#,##0");
        }
        // Rank 1 swaps the number for a leader icon; any other rank, including 0 or negative, is
        // printed as text.
        if (rank == 1) {
            this.RankText.gameObject.SetActive(false);
            this.LeaderRankIcon.SetActive(true);
        }
        else {
            this.LeaderRankIcon.SetActive(false);
            this.RankText.gameObject.SetActive(true);
            this.RankText.text = rank.ToString();
        }
        if (isLocalPlayer) {
            this.NicknameText.color = this.MyPanelColor;
            this.StatusContainer.SetActive(false);
        }
        else {
            this.UpdateStatus(ChatServer.Instance.GetFriendStatus(this.userName), friend.State);
            // This subscription happens only for non-local rows in this overload, so Kill must run
            // before the panel is discarded.
            ChatServer.Instance.FriendStatusChanged += this.OnStatusChanged;
        }
    }

    /// <summary>
    /// Profile-only rows never subscribe to status events and leave the status area untouched for
    /// other players. The nickname field instead shows a translated "you" label for the local
    /// player and is hidden for everyone else.
    /// </summary>
    public void Init (ProfileInfo profile, int rank)
    {
        this.ContainerRect.anchoredPosition = new Vector2(600f, 0f);
        var isLocalPlayer = false;
        var readableName = profile.GetReadableName(true);
        this.userName = profile.BuildUserName();
        if (this.userName == PlayerSaveDataManager.Instance.NetworkUserName) {
            isLocalPlayer = true;
        }
        this.IconBacking.color = profile.IconColor;
        this.Icon.sprite = PlayerProfileModel.Instance.GetIconById(profile.Icon);
        this.Icon.color = profile.IconColor;
        this.BeymasterLevelBacking.color = profile.IconColor;
        this.BeymasterLevelText.text = BeymasterManager.Instance.GetLevel(profile.BeymasterPoints).ToString();
        this.BeymasterLevelText.color = profile.IconColor;
        var color = this.PanelBacking.color;
        if (isLocalPlayer) {
            color.a = 1f;
            this.NicknameText.text = Translator.Instance.Token("common_you");
        }
        else {
            color.a = 0.1f;
            this.NicknameText.gameObject.SetActive(false);
        }
        this.PanelBacking.color = color;
        this.UserNameText.text = readableName;
        if (profile.BeymasterPoints == 0) {
            this.BeymasterPointsText.text = "-";
        }
        else {
            this.BeymasterPointsText.text = profile.BeymasterPoints.ToString("#,##0");
        }
        if (rank == 1) {
            this.RankText.gameObject.SetActive(false);
            this.LeaderRankIcon.SetActive(true);
        }
        else {
            this.LeaderRankIcon.SetActive(false);
            this.RankText.gameObject.SetActive(true);
            this.RankText.text = rank.ToString();
        }
        if (isLocalPlayer) {
            this.NicknameText.color = this.MyPanelColor;
            this.StatusContainer.SetActive(false);
        }
    }

    public void Open (float delay)
    {
        // Eases from x 600 to 0 over 0.75 seconds after the given delay, so callers can stagger
        // rows by passing increasing delays.
        this.ContainerRect.gameObject.AnimateUIPositionTo(new Vector2(0f, 0f), 0.75f, EaseMode.Out, EaseType.Exponential, new Vector2(600f, 0f), delay, null);
    }

    public void Kill ()
    {
        ChatServer.Instance.FriendStatusChanged -= this.OnStatusChanged;
    }

    private void UpdateStatus (FriendStatus status, FriendState state)
    {
        this.friendStatus = status;
        this.friendState = state;
        // Both values are stored first, but the status UI changes only when the friend state is
        // the enum's zero value. Statuses not listed below also leave the UI unchanged.
        if (state != 0) {
            return;
        }
        switch (status) {
        case FriendStatus.Online:
        case FriendStatus.InBattle:
        case FriendStatus.InTournament:
        case FriendStatus.InMultiplayer:
            this.OnlineIcon.SetActive(true);
            this.StatusText.text = Translator.Instance.Token("common_online");
            this.StatusText.color = Color.white;
            break;

        case FriendStatus.Offline:
        case FriendStatus.Invisible:
            this.OnlineIcon.SetActive(false);
            this.StatusText.text = Translator.Instance.Token("common_offline");
            this.StatusText.color = this.OfflineStatusColor;
            break;
        }
    }

    private void OnStatusChanged (object sender, EventArgs e)
    {
        // The event carries no friend, so every change re-queries this row's own user name and
        // reuses the stored friend state.
        this.UpdateStatus(ChatServer.Instance.GetFriendStatus(this.userName), this.friendState);
    }
}
