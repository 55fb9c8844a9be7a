using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's live link to friends through the game server: it reports the player's own status,
/// follows the status of friends and league players, and carries battle requests and league
/// invites and answers between players. It polls the server every few seconds while the player
/// holds a server token, and is Online while the server answers.
/// </summary>
public class ChatServer : MonoBehaviour
{
    public enum State
    {
        Disconnected,
        Connecting,
        Online,
    }

    /// <summary>
    /// The connection states under their other name.
    /// </summary>
    public static class ChatConnectionState
    {
        public const State Disconnected = State.Disconnected;
        public const State Connecting = State.Connecting;
        public const State Online = State.Online;
    }

    const float POLL_INTERVAL = 2.0f;

    const string MSG_BATTLE_REQUEST = "battle_request";
    const string MSG_BATTLE_REFUSED = "battle_refused";
    const string MSG_LEAGUE_INVITE = "league_invite";
    const string MSG_LEAGUE_RESPONSE = "league_response";

    static ChatServer s_Instance;
    public static ChatServer Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("ChatServer");
                s_Instance = go.AddComponent<ChatServer>();
            }
            return s_Instance;
        }
    }

    public event EventHandler ConnectionStateChanged;
    public event EventHandler FriendStatusChanged;
    public event EventHandler BattleRejected;
    public event Action OnLeagueInvite;
    public event Action OnLeagueResponse;

    State mState = State.Disconnected;
    FriendStatus mStatus = FriendStatus.Online;
    Dictionary<string, FriendStatus> mStatuses = new Dictionary<string, FriendStatus>();
    float mPollTimer = POLL_INTERVAL;
    bool mPolling;

    public State CurrentState
    {
        get { return mState; }
    }

    /// <summary>
    /// The other player of the battle being asked for or offered; null when there is none.
    /// </summary>
    public string BattleTarget { get; private set; }

    public ProfileInfo BattleTargetProfile { get; private set; }

    /// <summary>
    /// The local league slot of a league battle request, -1 for a friendly battle.
    /// </summary>
    public int BattleTargetSlot { get; private set; }

    /// <summary>
    /// The arena the challenger chose, when there is a battle request.
    /// </summary>
    public int? TargetArena { get; private set; }

    /// <summary>
    /// The name both players meet under for the battle: the challenger's user name.
    /// </summary>
    public string TargetRoom { get; private set; }

    /// <summary>
    /// True when the other player asked for the battle, so this player joins it; false when this
    /// player asked and hosts it.
    /// </summary>
    public bool WasInvited { get; private set; }

    void Awake()
    {
        BattleTargetSlot = -1;
    }

    void Update()
    {
        mPollTimer += Time.deltaTime;
        if (mPolling || mPollTimer < POLL_INTERVAL)
            return;

        if (string.IsNullOrEmpty(PlayerSaveDataManager.Instance.UserToken))
            return;

        mPollTimer = 0f;
        StartCoroutine(Poll());
    }

    public void SetCurrentStatus(FriendStatus status)
    {
        mStatus = status;
        // The next frame's poll tells the server.
        mPollTimer = POLL_INTERVAL;
    }

    public FriendStatus GetFriendStatus(string userName)
    {
        FriendStatus status;
        if (userName != null && mStatuses.TryGetValue(userName, out status))
            return status;
        return FriendStatus.Offline;
    }

    /// <summary>
    /// Online here means free to battle now.
    /// </summary>
    public bool IsFriendOnline(string userName)
    {
        return GetFriendStatus(userName) == FriendStatus.Online;
    }

    /// <summary>
    /// Drops the link and everything learnt over it; it comes back on the next poll, under the
    /// identity then saved.
    /// </summary>
    public void Disconnect()
    {
        ClearRequests();
        mStatuses.Clear();
        mPollTimer = 0f;
        SetState(State.Disconnected);
    }

    /// <summary>
    /// Asks a player for a battle on an arena; this player will host it.
    /// </summary>
    public void RequestBattle(string userName, int arenaId)
    {
        BattleTarget = userName;
        TargetArena = arenaId;
        TargetRoom = PlayerSaveDataManager.Instance.NetworkUserName;
        WasInvited = false;
        BattleTargetSlot = -1;
        BattleTargetProfile = null;

        Friend friend = PlayerSaveDataManager.Instance.Friends.FirstOrDefault(f => f.UserName == userName);
        if (friend != null)
            BattleTargetProfile = friend.Profile;

        string leagueId = string.Empty;
        if (BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_CHALLENGER)
        {
            BattleTargetSlot = BattleLeagueDialog.CurrentLeagueSlotId;
            LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(BattleTargetSlot);
            if (slot != null)
                leagueId = slot.LeagueId;
        }

        Send(userName, MSG_BATTLE_REQUEST, arenaId, TargetRoom, leagueId);
    }

    /// <summary>
    /// Turns down the battle offered, telling the challenger.
    /// </summary>
    public void RefuseRequest()
    {
        if (!string.IsNullOrEmpty(BattleTarget))
            Send(BattleTarget, MSG_BATTLE_REFUSED, -1, TargetRoom, string.Empty);
        ClearRequests();
    }

    public void ClearRequests()
    {
        BattleTarget = null;
        BattleTargetProfile = null;
        BattleTargetSlot = -1;
        TargetArena = null;
        TargetRoom = null;
        WasInvited = false;
    }

    public void NotifyOfLeagueInvite(string userName)
    {
        Send(userName, MSG_LEAGUE_INVITE, -1, null, string.Empty);
    }

    public void NotifyOfLeagueResponse(string userName)
    {
        Send(userName, MSG_LEAGUE_RESPONSE, -1, null, string.Empty);
    }

    void SetState(State state)
    {
        if (mState == state)
            return;

        mState = state;
        if (ConnectionStateChanged != null)
            ConnectionStateChanged(this, EventArgs.Empty);
    }

    void Send(string userName, string type, int arena, string room, string leagueId)
    {
        if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(PlayerSaveDataManager.Instance.UserToken))
            return;

        ChatMessage message = new ChatMessage();
        message.token = PlayerSaveDataManager.Instance.UserToken;
        message.to = userName;
        message.type = type;
        message.arena = arena;
        message.room = room ?? string.Empty;
        message.league = leagueId ?? string.Empty;
        StartCoroutine(SendRoutine(message));
    }

    IEnumerator SendRoutine(ChatMessage message)
    {
        DataManager.ServerCall call = new DataManager.ServerCall("/chat/send", JsonUtility.ToJson(message));
        yield return call.Send();

        if (!call.Succeeded)
            Debug.LogWarning("ChatServer: " + message.type + " to " + message.to + " failed: " + call.ErrorReason);
    }

    IEnumerator Poll()
    {
        mPolling = true;
        if (mState == State.Disconnected)
            SetState(State.Connecting);

        PollBody body = new PollBody();
        body.token = PlayerSaveDataManager.Instance.UserToken;
        body.status = mStatus.ToString();

        DataManager.ServerCall call = new DataManager.ServerCall("/chat/poll", JsonUtility.ToJson(body), false);
        yield return call.Send();
        mPolling = false;

        if (!call.Succeeded)
        {
            mStatuses.Clear();
            SetState(State.Disconnected);
            yield break;
        }

        PollReply reply = JsonUtility.FromJson<PollReply>(call.ResponseText);
        SetState(State.Online);

        if (reply == null)
            yield break;

        UpdateStatuses(reply.statuses);

        if (reply.messages != null)
        {
            foreach (ChatMessage message in reply.messages)
                HandleMessage(message);
        }
    }

    void UpdateStatuses(StatusData[] statuses)
    {
        Dictionary<string, FriendStatus> fresh = new Dictionary<string, FriendStatus>();
        if (statuses != null)
        {
            foreach (StatusData data in statuses)
            {
                FriendStatus status = FriendStatus.Offline;
                try { status = (FriendStatus)Enum.Parse(typeof(FriendStatus), data.status); }
                catch (Exception) { }
                // An invisible player shows as offline.
                if (status == FriendStatus.Invisible)
                    status = FriendStatus.Offline;
                fresh[data.username] = status;
            }
        }

        bool changed = fresh.Count != mStatuses.Count
            || fresh.Any(pair => GetFriendStatus(pair.Key) != pair.Value);
        mStatuses = fresh;

        if (changed && FriendStatusChanged != null)
            FriendStatusChanged(this, EventArgs.Empty);
    }

    void HandleMessage(ChatMessage message)
    {
        switch (message.type)
        {
            case MSG_LEAGUE_INVITE:
                if (OnLeagueInvite != null)
                    OnLeagueInvite();
                break;

            case MSG_LEAGUE_RESPONSE:
                if (OnLeagueResponse != null)
                    OnLeagueResponse();
                break;

            case MSG_BATTLE_REFUSED:
                if (message.from == BattleTarget && !WasInvited)
                {
                    ClearRequests();
                    if (BattleRejected != null)
                        BattleRejected(this, EventArgs.Empty);
                }
                break;

            case MSG_BATTLE_REQUEST:
                OnBattleRequest(message);
                break;
        }
    }

    /// <summary>
    /// A battle offer while another one is open is turned down at once; otherwise the request
    /// dialog opens, for a friend by their place in the friends list, for a league player with -1.
    /// </summary>
    void OnBattleRequest(ChatMessage message)
    {
        if (!string.IsNullOrEmpty(BattleTarget) && BattleTarget != message.from)
        {
            Send(message.from, MSG_BATTLE_REFUSED, -1, message.room, string.Empty);
            return;
        }

        BattleTarget = message.from;
        TargetArena = message.arena >= 0 ? (int?)message.arena : null;
        TargetRoom = message.room;
        WasInvited = true;
        BattleTargetSlot = string.IsNullOrEmpty(message.league) ? -1 : PlayerSaveDataManager.Instance.FindLeagueSlotIndex(message.league);

        BattleTargetProfile = new ProfileInfo();
        if (!string.IsNullOrEmpty(message.profile))
        {
            try { BattleTargetProfile.SetBase64Data(message.profile); }
            catch (Exception) { BattleTargetProfile = new ProfileInfo(); }
        }

        int parameter = -1;
        if (BattleTargetSlot < 0)
        {
            List<Friend> friends = PlayerSaveDataManager.Instance.Friends;
            parameter = friends.FindIndex(f => f.UserName == message.from);
        }

        DialogManager.Instance.Show("BattleRequestDialog", null, parameter);
    }

    [Serializable]
    public class PollBody
    {
        public string token;
        public string status;
    }

    [Serializable]
    public class StatusData
    {
        public string username;
        public string status;
    }

    [Serializable]
    public class ChatMessage
    {
        public string token;
        public string type;
        public string from;
        public string to;
        public string profile;
        public int arena;
        public string room;
        public string league;
    }

    [Serializable]
    public class PollReply
    {
        public StatusData[] statuses;
        public ChatMessage[] messages;
    }
}
