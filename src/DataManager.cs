using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The game's side of its online server: registration and restore of the player, the friends
/// list and gifts, leagues, special events, tournaments and the server clock. Each call is a
/// JSON POST to the server named by the GAME_SERVER_URL setting; the request classes are run as
/// coroutines (yield return request.Run()) and then read for Error and their results.
/// </summary>
public class DataManager
{
    public const string SERVER_URL_SETTING = "GAME_SERVER_URL";
    public const string DEFAULT_SERVER_URL = "http://127.0.0.1:5180";

    /// <summary>
    /// Special event leagues take the local slots after the three standard ones, at most this many.
    /// </summary>
    const int MAX_SPECIAL_LEAGUES = 16;

    static DataManager s_Instance;
    public static DataManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new DataManager();
            return s_Instance;
        }
    }

    static HttpClient s_Http;

    /// <summary>
    /// The Unix epoch until the server has answered; callers read a year of 1970 as "no server
    /// time known".
    /// </summary>
    static DateTime s_ServerTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The server's clock (UTC) at the last CheckServerTime.
    /// </summary>
    public static DateTime ServerTime
    {
        get { return s_ServerTime; }
    }

    public static string ServerUrl
    {
        get
        {
            string url = Environment.GetEnvironmentVariable(SERVER_URL_SETTING);
            if (string.IsNullOrEmpty(url))
                url = DEFAULT_SERVER_URL;
            return url.TrimEnd('/');
        }
    }

    BattleResults mLastSimulation;

    /// <summary>
    /// The results of the last finished battle track run, read by its results and gift dialogs;
    /// set by whoever finishes the run. Before any run is recorded it is a run with no battles.
    /// </summary>
    public BattleResults LastSimulation
    {
        get
        {
            if (mLastSimulation == null)
                mLastSimulation = new BattleResults();
            return mLastSimulation;
        }
        set { mLastSimulation = value; }
    }

    List<FriendGift> mPendingGifts = new List<FriendGift>();
    HashSet<string> mShownGifts = new HashSet<string>();
    bool mShowingGift;

    static HttpClient Http
    {
        get
        {
            if (s_Http == null)
            {
                s_Http = new HttpClient();
                s_Http.Timeout = TimeSpan.FromSeconds(15);
            }
            return s_Http;
        }
    }

    static string Token
    {
        get { return PlayerSaveDataManager.Instance.UserToken ?? string.Empty; }
    }

    #region Calls

    /// <summary>
    /// Asks the server for its clock and keeps it in ServerTime.
    /// </summary>
    public IEnumerator CheckServerTime()
    {
        ServerCall call = new ServerCall("/time", "{}");
        yield return call.Send();

        if (call.Succeeded)
        {
            TimeReply reply = JsonUtility.FromJson<TimeReply>(call.ResponseText);
            DateTime time;
            if (reply != null && TryParseTime(reply.time, out time))
            {
                s_ServerTime = time.ToUniversalTime();
                PlayerSaveDataManager.Instance.LastServerTime = s_ServerTime.ToLocalTime();
            }
        }
    }

    /// <summary>
    /// Registers the player under the name in the save, or with a token already held, sends the
    /// profile again when sendProfile is set. The server answers with the token, the name suffix
    /// that makes the name unique and the restore code.
    /// </summary>
    public IEnumerator TryRegisterUser(bool sendProfile)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        if (!save.HasUserName())
            yield break;

        bool registered = !string.IsNullOrEmpty(save.UserToken) && save.NameSuffix >= 0;
        if (registered && !sendProfile)
            yield break;

        RegisterBody body = new RegisterBody();
        body.token = Token;
        body.tumbler1 = (int)save.NameTumbler1;
        body.tumbler2 = (int)save.NameTumbler2;
        body.suffix = (int)save.NameSuffix;
        body.accepts_invites = save.AcceptsInvites;
        body.profile = save.PlayerProfile.GetBase64Data();

        ServerCall call = new ServerCall("/users/register", JsonUtility.ToJson(body));
        yield return call.Send();

        if (!call.Succeeded)
            yield break;

        RegisterReply reply = JsonUtility.FromJson<RegisterReply>(call.ResponseText);
        if (reply == null || string.IsNullOrEmpty(reply.token))
            yield break;

        save.UserToken = reply.token;
        save.NameSuffix = reply.suffix;
        save.TransferCode = reply.transfer_code ?? string.Empty;
        save.SavePlayerData(false);
    }

    /// <summary>
    /// Uploads a copy of the save file, so the progress can be restored on another device with the
    /// restore code.
    /// </summary>
    public IEnumerator UploadUserDataToServer(SaveLoadManager.SaveLoadFile backup)
    {
        if (backup == null || string.IsNullOrEmpty(Token))
            yield break;

        string data;
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                backup.Save(writer);
            }
            data = Convert.ToBase64String(stream.ToArray());
        }

        UploadBody body = new UploadBody();
        body.token = Token;
        body.data = data;

        ServerCall call = new ServerCall("/users/upload", JsonUtility.ToJson(body));
        yield return call.Send();

        if (!call.Succeeded)
            Debug.LogWarning("DataManager: save upload failed: " + call.ErrorReason);
    }

    public RestoreData TryRestoreData(string userName, string restoreCode)
    {
        return new RestoreData(userName, restoreCode);
    }

    /// <summary>
    /// Fills profiles with one profile per name, in the order asked; a name the server does not
    /// know gets a profile built from the name alone.
    /// </summary>
    public IEnumerator GetProfiles(string[] userNames, List<ProfileInfo> profiles)
    {
        ProfilesBody body = new ProfilesBody();
        body.token = Token;
        body.names = userNames;

        ServerCall call = new ServerCall("/users/profiles", JsonUtility.ToJson(body));
        yield return call.Send();

        ProfilesReply reply = null;
        if (call.Succeeded)
            reply = JsonUtility.FromJson<ProfilesReply>(call.ResponseText);

        for (int i = 0; i < userNames.Length; ++i)
        {
            string data = (reply != null && reply.profiles != null && i < reply.profiles.Length) ? reply.profiles[i] : null;
            profiles.Add(ProfileFromData(data, userNames[i]));
        }
    }

    /// <summary>
    /// Brings the saved friends list in line with the server: new requests and friends are added,
    /// states and profiles updated, and a friendship the server no longer holds is marked declined
    /// or removed so the list can tell the player. Gifts waiting for the player are shown after.
    /// </summary>
    public IEnumerator UpdateFriendList()
    {
        if (string.IsNullOrEmpty(Token))
            yield break;

        TokenBody body = new TokenBody();
        body.token = Token;

        ServerCall call = new ServerCall("/friends/list", JsonUtility.ToJson(body));
        yield return call.Send();

        if (!call.Succeeded)
            yield break;

        FriendListReply reply = JsonUtility.FromJson<FriendListReply>(call.ResponseText);
        if (reply == null)
            yield break;

        List<Friend> friends = PlayerSaveDataManager.Instance.Friends;
        HashSet<string> listed = new HashSet<string>();

        if (reply.friends != null)
        {
            foreach (FriendData data in reply.friends)
            {
                listed.Add(data.username);
                FriendState state = ParseFriendState(data.state);
                Friend friend = friends.FirstOrDefault(f => f.UserName == data.username);
                if (friend == null)
                {
                    friend = new Friend();
                    friend.UserName = data.username;
                    friends.Add(friend);
                }
                else if (friend.State == FriendState.WaitingOnResponse && state == FriendState.Friends)
                {
                    AddFriendPointsForNewFriend();
                }

                friend.State = state;
                friend.Profile = ProfileFromData(data.profile, data.username);
            }
        }

        for (int i = friends.Count - 1; i >= 0; --i)
        {
            Friend friend = friends[i];
            if (listed.Contains(friend.UserName))
                continue;

            switch (friend.State)
            {
                case FriendState.Friends:
                    friend.State = FriendState.Removed;
                    break;
                case FriendState.WaitingOnResponse:
                    friend.State = FriendState.Declined;
                    break;
                case FriendState.IncomingRequest:
                    friends.RemoveAt(i);
                    break;
            }
        }

        PlayerSaveDataManager.Instance.SavePlayerData(false);

        mPendingGifts.Clear();
        if (reply.gifts != null)
            mPendingGifts.AddRange(reply.gifts.Where(g => !mShownGifts.Contains(g.id)));

        ShowNextGift();
    }

    public FriendRequest RequestFriend(string userName, string nickname, bool accept)
    {
        return new FriendRequest(userName, nickname, accept);
    }

    public FriendRemove RemoveFriend(string userName)
    {
        return new FriendRemove(userName);
    }

    public FriendGiftGive GiveFriendGift(Friend friend, string gift)
    {
        return new FriendGiftGive(friend.UserName, gift);
    }

    public FriendGiftAccept AcceptFriendGift(FriendGift gift)
    {
        return new FriendGiftAccept(gift);
    }

    public TournamentSignup SignupForTournament(int tournamentId, string tournamentName, int tournamentType)
    {
        return new TournamentSignup(tournamentId, tournamentName, tournamentType);
    }

    public TournamentUpdate UpdateTournament(int tournamentId, int wins, int losses, int draws, int points)
    {
        return new TournamentUpdate(tournamentId, wins, losses, draws, points);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Shows one received gift at a time; the next one is shown when its dialog closes.
    /// </summary>
    void ShowNextGift()
    {
        if (mShowingGift || mPendingGifts.Count == 0)
            return;

        FriendGift gift = mPendingGifts[0];
        mPendingGifts.RemoveAt(0);

        FriendGiftRecievedDialog dialog = DialogManager.Instance.Show("FriendGiftRecievedDialog") as FriendGiftRecievedDialog;
        if (dialog == null)
            return;

        mShownGifts.Add(gift.id);
        mShowingGift = true;
        dialog.Init(gift, () => Main.Instance.StartCoroutine(ShowNextGiftAfterExit()));
    }

    /// <summary>
    /// The exit callback runs while the closing dialog is still listed as active, so the next gift
    /// waits a frame for it to be gone.
    /// </summary>
    IEnumerator ShowNextGiftAfterExit()
    {
        yield return null;
        mShowingGift = false;
        ShowNextGift();
    }

    static void AddFriendPointsForNewFriend()
    {
        int points = FriendPointsManager.Instance.GetFriendPointsAmountForReason(FriendPointsReason.ADDED_FRIEND);
        FriendPointsManager.Instance.AddFriendPoints(new PendingFriendPoints(points, FriendPointsReason.ADDED_FRIEND));
        FriendPointsManager.Instance.CheckPendingFriendPoints(0.0f);
    }

    static FriendState ParseFriendState(string state)
    {
        switch (state)
        {
            case "friends": return FriendState.Friends;
            case "incoming": return FriendState.IncomingRequest;
            case "waiting": return FriendState.WaitingOnResponse;
            case "declined": return FriendState.Declined;
            case "removed": return FriendState.Removed;
        }
        return FriendState.WaitingOnResponse;
    }

    /// <summary>
    /// A profile from the server's base64 data, or, without data, one holding just the name parts
    /// of the user name.
    /// </summary>
    static ProfileInfo ProfileFromData(string data, string userName)
    {
        ProfileInfo profile = new ProfileInfo();
        if (!string.IsNullOrEmpty(data))
        {
            try
            {
                profile.SetBase64Data(data);
                return profile;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DataManager: bad profile data for " + userName + ": " + e.Message);
                profile = new ProfileInfo();
            }
        }

        short tumbler1;
        short tumbler2;
        int suffix;
        if (Friend.TryParseUserName(userName, out tumbler1, out tumbler2, out suffix))
        {
            profile.Tumbler1 = tumbler1;
            profile.Tumbler2 = tumbler2;
            profile.Suffix = suffix;
        }
        return profile;
    }

    static bool TryParseTime(string text, out DateTime time)
    {
        time = DateTime.MinValue;
        if (string.IsNullOrEmpty(text))
            return false;
        return DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.RoundtripKind, out time);
    }

    static LeaguePlayer[] ToLeaguePlayers(MemberData[] members)
    {
        if (members == null)
            return new LeaguePlayer[0];

        // Players are listed by standing: accepted players by score, then those still invited.
        return members
            .OrderByDescending(m => m.active)
            .ThenByDescending(m => m.score)
            .Select(m =>
            {
                LeaguePlayer player = new LeaguePlayer(ProfileFromData(m.profile, m.username), m.score);
                player.IsActive = m.active;
                return player;
            })
            .ToArray();
    }

    /// <summary>
    /// Writes one league as the server sent it into a local slot, keeping the rank and score
    /// baselines and the viewed flag while it is the same league.
    /// </summary>
    static void StoreLeague(int slotId, LeagueData league)
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        LeagueSlot old = save.LoadLeagueSlot(slotId);
        LeagueSlot slot = new LeagueSlot();
        slot.SlotId = slotId;

        if (league != null && league.joined)
        {
            if (old != null && old.LeagueId == league.id)
            {
                slot.LastRank = old.LastRank;
                slot.LastScore = old.LastScore;
                slot.ViewedResult = old.ViewedResult;
            }

            slot.LeagueId = league.id;
            slot.IsJoined = true;
            slot.IsStarted = league.started;
            slot.Owner = league.owner ?? string.Empty;
            DateTime end;
            if (TryParseTime(league.end_time, out end))
                slot.EndDate = end.ToLocalTime();
            slot.Players = ToLeaguePlayers(league.members).ToList();

            if (league.arenas != null)
            {
                foreach (ArenaData arena in league.arenas)
                {
                    LeagueArenaScoreboard scoreboard = new LeagueArenaScoreboard();
                    scoreboard.ArenaId = arena.arena;
                    scoreboard.Players = ToLeaguePlayers(arena.members);
                    slot.ArenaScoreboards.Add(scoreboard);
                }
            }
        }

        save.SaveLeagueSlot(slotId, slot);
    }

    /// <summary>
    /// The local slot of a special event's league: the one holding it already, else the first
    /// free slot after the three standard ones.
    /// </summary>
    static int SpecialLeagueSlot(string leagueId, HashSet<int> taken)
    {
        int slot = PlayerSaveDataManager.Instance.FindLeagueSlotIndex(leagueId);
        if (slot > 2)
            return slot;

        for (slot = 3; slot < 3 + MAX_SPECIAL_LEAGUES - 1; ++slot)
        {
            if (taken.Contains(slot))
                continue;
            LeagueSlot stored = PlayerSaveDataManager.Instance.LoadLeagueSlot(slot);
            if (stored == null || string.IsNullOrEmpty(stored.LeagueId))
                break;
        }
        return slot;
    }

    #endregion

    #region HTTP

    /// <summary>
    /// One JSON POST to the server, run as a coroutine: it yields each frame until the answer has
    /// come. A non-2xx answer carries {"error":"REASON"}.
    /// </summary>
    public class ServerCall
    {
        string mPath;
        string mBody;
        bool mLogFailure;

        /// <summary>
        /// logFailure off keeps a request repeated every few seconds (the chat poll) from filling the
        /// log while the server is away.
        /// </summary>
        public ServerCall(string path, string body, bool logFailure = true)
        {
            mPath = path;
            mBody = body;
            mLogFailure = logFailure;
        }

        public bool Succeeded { get; private set; }
        public int StatusCode { get; private set; }
        public string ResponseText { get; private set; }
        public string ErrorReason { get; private set; }

        public IEnumerator Send()
        {
            Succeeded = false;
            ResponseText = string.Empty;
            ErrorReason = string.Empty;

            Task<HttpResponseMessage> post = null;
            try
            {
                StringContent content = new StringContent(mBody ?? "{}", Encoding.UTF8, "application/json");
                post = Http.PostAsync(ServerUrl + mPath, content);
            }
            catch (Exception e)
            {
                ErrorReason = "CONNECTION";
                if (mLogFailure)
                    Debug.LogWarning("DataManager: " + mPath + " failed: " + e.Message);
                yield break;
            }

            while (!post.IsCompleted)
                yield return null;

            if (post.IsFaulted || post.IsCanceled)
            {
                ErrorReason = "CONNECTION";
                if (mLogFailure)
                    Debug.LogWarning("DataManager: " + mPath + " failed: " + (post.Exception != null ? post.Exception.GetBaseException().Message : "cancelled"));
                yield break;
            }

            HttpResponseMessage response = post.Result;
            StatusCode = (int)response.StatusCode;

            Task<string> read = response.Content.ReadAsStringAsync();
            while (!read.IsCompleted)
                yield return null;

            ResponseText = (read.IsFaulted || read.IsCanceled) ? string.Empty : read.Result;
            response.Dispose();

            if (StatusCode >= 200 && StatusCode < 300)
            {
                Succeeded = true;
            }
            else
            {
                ErrorReply error = null;
                try { error = JsonUtility.FromJson<ErrorReply>(ResponseText); }
                catch (Exception) { }
                ErrorReason = (error != null && !string.IsNullOrEmpty(error.error)) ? error.error : ("HTTP_" + StatusCode);
            }
        }
    }

    /// <summary>
    /// Base of the request classes: Run posts the body and hands a good answer to OnSuccess; any
    /// failure sets Error.
    /// </summary>
    public abstract class ServerRequest
    {
        public bool Error { get; protected set; }

        public string ErrorText { get; protected set; }

        protected abstract string Path { get; }

        protected abstract object Body { get; }

        protected abstract void OnSuccess(string json);

        protected virtual void OnFailure(string reason)
        {
        }

        /// <summary>
        /// Further work after a good answer that has to wait for more downloads; none by default.
        /// </summary>
        protected virtual IEnumerator AfterSuccess()
        {
            return null;
        }

        public IEnumerator Run()
        {
            Error = false;
            ErrorText = string.Empty;

            ServerCall call = new ServerCall(Path, JsonUtility.ToJson(Body));
            yield return call.Send();

            if (call.Succeeded)
            {
                try
                {
                    OnSuccess(call.ResponseText);
                }
                catch (Exception e)
                {
                    Debug.LogError("DataManager: bad answer to " + Path + ": " + e);
                    Error = true;
                    ErrorText = "BAD_REPLY";
                }

                IEnumerator after = Error ? null : AfterSuccess();
                if (after != null)
                    yield return after;
            }
            else
            {
                Error = true;
                ErrorText = call.ErrorReason;
                OnFailure(call.ErrorReason);
            }
        }
    }

    #endregion

    #region Friends

    public class FriendRequest : ServerRequest
    {
        string mUserName;
        string mNickname;
        bool mAccept;

        /// <summary>
        /// accept answers a request the other player sent; otherwise this sends a new request (which
        /// also makes friends when the other player had already asked).
        /// </summary>
        public FriendRequest(string userName, string nickname, bool accept)
        {
            mUserName = userName;
            mNickname = nickname ?? string.Empty;
            mAccept = accept;
        }

        public bool FriendFound { get; private set; }

        public bool InviteNotAllowed { get; private set; }

        protected override string Path { get { return "/friends/request"; } }

        protected override object Body
        {
            get
            {
                FriendRequestBody body = new FriendRequestBody();
                body.token = Token;
                body.username = mUserName;
                body.accept = mAccept;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            FriendRequestReply reply = JsonUtility.FromJson<FriendRequestReply>(json);
            FriendFound = reply.found;
            InviteNotAllowed = reply.invite_not_allowed;
            if (!FriendFound || InviteNotAllowed)
                return;

            List<Friend> friends = PlayerSaveDataManager.Instance.Friends;
            Friend friend = friends.FirstOrDefault(f => f.UserName == mUserName);
            if (friend == null)
            {
                friend = new Friend();
                friend.UserName = mUserName;
                friends.Add(friend);
            }

            FriendState state = ParseFriendState(reply.state);
            if (state == FriendState.Friends && friend.State != FriendState.Friends)
                AddFriendPointsForNewFriend();

            friend.State = state;
            friend.Profile = ProfileFromData(reply.profile, mUserName);
            if (!string.IsNullOrEmpty(mNickname))
                friend.Nickname = mNickname;

            PlayerSaveDataManager.Instance.SavePlayerData(false);
        }

        protected override void OnFailure(string reason)
        {
            FriendFound = reason != "NOT_FOUND";
        }
    }

    /// <summary>
    /// Ends a friendship, or declines or withdraws a request, and drops the friend from the list.
    /// </summary>
    public class FriendRemove : ServerRequest
    {
        string mUserName;

        public FriendRemove(string userName)
        {
            mUserName = userName;
        }

        protected override string Path { get { return "/friends/remove"; } }

        protected override object Body
        {
            get
            {
                UserBody body = new UserBody();
                body.token = Token;
                body.username = mUserName;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            PlayerSaveDataManager.Instance.Friends.RemoveAll(f => f.UserName == mUserName);
            PlayerSaveDataManager.Instance.SavePlayerData(false);
        }
    }

    /// <summary>
    /// A gift waiting for the player: its id on the server, the sender's user name and the reward
    /// id ("COINS|250").
    /// </summary>
    [Serializable]
    public class FriendGift
    {
        public string id;
        public string sender;
        public string gift;
    }

    public class FriendGiftGive : ServerRequest
    {
        string mUserName;
        string mGift;

        public FriendGiftGive(string userName, string gift)
        {
            mUserName = userName;
            mGift = gift;
        }

        protected override string Path { get { return "/friends/gift/give"; } }

        protected override object Body
        {
            get
            {
                GiftBody body = new GiftBody();
                body.token = Token;
                body.username = mUserName;
                body.gift = mGift;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
        }
    }

    /// <summary>
    /// Claims a received gift, so the server drops it.
    /// </summary>
    public class FriendGiftAccept : ServerRequest
    {
        FriendGift mGift;

        public FriendGiftAccept(FriendGift gift)
        {
            mGift = gift;
        }

        protected override string Path { get { return "/friends/gift/accept"; } }

        protected override object Body
        {
            get
            {
                IdBody body = new IdBody();
                body.token = Token;
                body.id = mGift.id;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            DataManager.Instance.mShownGifts.Remove(mGift.id);
        }
    }

    #endregion

    #region Restore

    /// <summary>
    /// Restores the progress saved under a user name with its restore code: the save file
    /// uploaded from the other device replaces this one and the identity is taken over.
    /// </summary>
    public class RestoreData : ServerRequest
    {
        string mUserName;
        string mRestoreCode;

        public RestoreData(string userName, string restoreCode)
        {
            mUserName = userName;
            mRestoreCode = restoreCode ?? string.Empty;
        }

        protected override string Path { get { return "/users/restore"; } }

        protected override object Body
        {
            get
            {
                RestoreBody body = new RestoreBody();
                body.username = mUserName;
                body.code = mRestoreCode.ToUpperInvariant();
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            RestoreReply reply = JsonUtility.FromJson<RestoreReply>(json);

            if (!string.IsNullOrEmpty(reply.data))
            {
                byte[] bytes = Convert.FromBase64String(reply.data);
                PlayerSaveDataManager.Instance.RestoreSaveData(bytes);
            }

            PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
            save.UserToken = reply.token;
            save.NameTumbler1 = reply.tumbler1;
            save.NameTumbler2 = reply.tumbler2;
            save.NameSuffix = reply.suffix;
            save.TransferCode = reply.transfer_code ?? string.Empty;
            save.SavePlayerData(true);
        }
    }

    #endregion

    #region Leagues

    /// <summary>
    /// Fetches every league the player is in or invited to and stores them in the league slots:
    /// the day, week and month leagues in slots 0 to 2, special event leagues after them.
    /// </summary>
    public class SyncLeagues : ServerRequest
    {
        protected override string Path { get { return "/leagues/sync"; } }

        protected override object Body
        {
            get
            {
                TokenBody body = new TokenBody();
                body.token = Token;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            LeagueSyncReply reply = JsonUtility.FromJson<LeagueSyncReply>(json);
            LeagueData[] leagues = reply.leagues ?? new LeagueData[0];

            for (int serverSlot = 1; serverSlot <= 3; ++serverSlot)
            {
                int slotId = serverSlot - 1;
                LeagueData joined = leagues.FirstOrDefault(l => l.slot == serverSlot && l.joined);
                StoreLeague(slotId, joined);

                LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(slotId);
                slot.Invites.Clear();
                if (joined == null)
                {
                    foreach (LeagueData invited in leagues.Where(l => l.slot == serverSlot && !l.joined))
                    {
                        LeagueInvite invite = new LeagueInvite();
                        invite.LeagueId = invited.id;
                        invite.Player = ProfileFromData(invited.invited_by_profile, invited.invited_by);
                        slot.Invites.Add(invite);
                    }
                }
                PlayerSaveDataManager.Instance.SaveLeagueSlot(slotId, slot);
            }

            // Special event leagues: stored in their own slots; slots of leagues the server no
            // longer lists are cleared.
            HashSet<int> taken = new HashSet<int>();
            foreach (LeagueData league in leagues.Where(l => l.slot == 0 && l.joined))
            {
                int slotId = SpecialLeagueSlot(league.id, taken);
                taken.Add(slotId);
                StoreLeague(slotId, league);
            }

            for (int slotId = 3; slotId < 3 + MAX_SPECIAL_LEAGUES; ++slotId)
            {
                if (taken.Contains(slotId))
                    continue;
                LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(slotId);
                if (slot != null && !string.IsNullOrEmpty(slot.LeagueId))
                    StoreLeague(slotId, null);
            }
        }
    }

    /// <summary>
    /// Creates a league of the given server slot (1 day, 2 week, 3 month) owned by the player and
    /// invites the given users.
    /// </summary>
    public class CreateLeague : ServerRequest
    {
        string[] mUsers;
        int mServerSlot;

        public CreateLeague(string[] users, int serverSlot)
        {
            mUsers = users;
            mServerSlot = serverSlot;
        }

        public string LeagueId { get; private set; }

        protected override string Path { get { return "/leagues/create"; } }

        protected override object Body
        {
            get
            {
                LeagueUsersBody body = new LeagueUsersBody();
                body.token = Token;
                body.slot = mServerSlot;
                body.users = mUsers;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            LeagueId = JsonUtility.FromJson<IdReply>(json).id;
        }
    }

    /// <summary>
    /// Invites more users to the league held in a local slot.
    /// </summary>
    public class InviteFriendsToLeague : ServerRequest
    {
        string[] mUsers;
        int mSlotId;

        public InviteFriendsToLeague(string[] users, int slotId)
        {
            mUsers = users;
            mSlotId = slotId;
        }

        protected override string Path { get { return "/leagues/invite"; } }

        protected override object Body
        {
            get
            {
                LeagueUsersBody body = new LeagueUsersBody();
                body.token = Token;
                body.league = PlayerSaveDataManager.Instance.LoadLeagueSlot(mSlotId).LeagueId;
                body.users = mUsers;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
        }
    }

    public class AcceptLeague : LeagueCall
    {
        public AcceptLeague(string leagueId) : base(leagueId) { }

        protected override string Path { get { return "/leagues/accept"; } }
    }

    /// <summary>
    /// Leaves a league, or declines an invite to it.
    /// </summary>
    public class LeaveLeague : LeagueCall
    {
        public LeaveLeague(string leagueId) : base(leagueId) { }

        protected override string Path { get { return "/leagues/leave"; } }
    }

    public abstract class LeagueCall : ServerRequest
    {
        string mLeagueId;

        protected LeagueCall(string leagueId)
        {
            mLeagueId = leagueId;
        }

        protected override object Body
        {
            get
            {
                LeagueBody body = new LeagueBody();
                body.token = Token;
                body.league = mLeagueId;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
        }
    }

    /// <summary>
    /// Adds points won on an arena to a player of a league.
    /// </summary>
    public class AddScore : ServerRequest
    {
        ScoreBody mBody = new ScoreBody();

        public AddScore(string leagueId, string userName, int arenaId, int score)
        {
            mBody.league = leagueId;
            mBody.username = userName;
            mBody.arena = arenaId;
            mBody.score = score;
        }

        protected override string Path { get { return "/leagues/score"; } }

        protected override object Body
        {
            get
            {
                mBody.token = Token;
                return mBody;
            }
        }

        protected override void OnSuccess(string json)
        {
        }
    }

    /// <summary>
    /// Finds which friends already play in a league of the same length as the given local slot.
    /// </summary>
    public class CheckFriends : ServerRequest
    {
        int mSlotId;

        public CheckFriends(int slotId)
        {
            mSlotId = slotId;
            OccupiedFriends = new HashSet<string>();
        }

        public HashSet<string> OccupiedFriends { get; private set; }

        protected override string Path { get { return "/leagues/check_friends"; } }

        protected override object Body
        {
            get
            {
                LeagueUsersBody body = new LeagueUsersBody();
                body.token = Token;
                body.slot = mSlotId + 1;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            NamesReply reply = JsonUtility.FromJson<NamesReply>(json);
            if (reply.names != null)
                OccupiedFriends.UnionWith(reply.names);
        }
    }

    #endregion

    #region Special events

    /// <summary>
    /// A special event as the server describes it (and as SpecialEventInfo saves it).
    /// </summary>
    [Serializable]
    public class SpecialEventRawData
    {
        public string id;
        public string qr_code_id;
        public string league;
        public string event_name;
        public string event_description;
        public string host;
        public string arena_id;
        public string start_time;
        public string end_time;
        public string event_color_1;
        public string event_color_2;
        public string logo;
        public string logo_cache_path;
        public string first_place_reward;
        public string first_place_reward_id;
        public string second_place_reward;
        public string second_place_reward_id;
        public string third_place_reward;
        public string third_place_reward_id;
        public string consolation_reward;
        public string consolation_reward_id;
    }

    /// <summary>
    /// Fetches the special events the player has joined into SpecialEventManager; events the server
    /// no longer lists for the player are dropped.
    /// </summary>
    public class GetSpecialEventsForUser : ServerRequest
    {
        protected override string Path { get { return "/events/user"; } }

        protected override object Body
        {
            get
            {
                TokenBody body = new TokenBody();
                body.token = Token;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            EventsReply reply = JsonUtility.FromJson<EventsReply>(json);
            SpecialEventRawData[] events = reply.events ?? new SpecialEventRawData[0];
            HashSet<string> ids = new HashSet<string>(events.Select(e => e.id));

            SpecialEventManager manager = SpecialEventManager.Instance;
            for (int i = manager.GetSpecialEventCount() - 1; i >= 0; --i)
            {
                SpecialEventInfo info = manager.GetSpecialEvent(i);
                if (!ids.Contains(info.SpecialEventId))
                    manager.RemoveSpecialEvent(info.SpecialEventId);
            }

            foreach (SpecialEventRawData raw in events)
                AddEvent(raw);

            PlayerSaveDataManager.Instance.SavePlayerData(false);
        }

        protected override IEnumerator AfterSuccess()
        {
            return DownloadLogos();
        }
    }

    /// <summary>
    /// Fetches the logo of each known event that has a logo address but no logo yet; SetLogo
    /// also caches it on disk.
    /// </summary>
    static IEnumerator DownloadLogos()
    {
        SpecialEventManager manager = SpecialEventManager.Instance;
        bool changed = false;
        for (int i = 0; i < manager.GetSpecialEventCount(); ++i)
        {
            SpecialEventInfo info = manager.GetSpecialEvent(i);
            if (info == null || info.Logo != null || string.IsNullOrEmpty(info.LogoURL))
                continue;

            Task<byte[]> download = null;
            try { download = Http.GetByteArrayAsync(info.LogoURL); }
            catch (Exception e) { Debug.LogWarning("DataManager: logo " + info.LogoURL + ": " + e.Message); }
            if (download == null)
                continue;

            while (!download.IsCompleted)
                yield return null;

            if (download.IsFaulted || download.IsCanceled)
                continue;

            Texture2D logo = new Texture2D(2, 2);
            if (logo.LoadImage(download.Result))
            {
                info.SetLogo(logo);
                changed = true;
            }
        }

        if (changed)
            PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    /// <summary>
    /// Adds or updates an event, keeping the logo already cached for it.
    /// </summary>
    static void AddEvent(SpecialEventRawData raw)
    {
        SpecialEventInfo known = SpecialEventManager.Instance.FindSpecialEventById(raw.id);
        if (known != null && string.IsNullOrEmpty(raw.logo_cache_path))
            raw.logo_cache_path = known.LogoCachePath;
        SpecialEventManager.Instance.AddSpecialEvent(new SpecialEventInfo(raw));
    }

    /// <summary>
    /// Joins the special event whose QR code carries joinCode; the event is added to
    /// SpecialEventManager.
    /// </summary>
    public class JoinSpecialEvent : ServerRequest
    {
        public enum ErrorReason
        {
            NONE,
            NOT_FOUND,
            ALREADY_JOINED,
            SPECIAL_EVENT_ENDED,
            UNKNOWN,
        }

        string mJoinCode;

        public JoinSpecialEvent(string joinCode)
        {
            mJoinCode = joinCode;
            ErrReason = ErrorReason.NONE;
        }

        public ErrorReason ErrReason { get; private set; }

        public string SpecialEventId { get; private set; }

        protected override string Path { get { return "/events/join"; } }

        protected override object Body
        {
            get
            {
                CodeBody body = new CodeBody();
                body.token = Token;
                body.code = mJoinCode;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            EventReply reply = JsonUtility.FromJson<EventReply>(json);
            AddEvent(reply.@event);
            SpecialEventId = reply.@event.id;
            PlayerSaveDataManager.Instance.SavePlayerData(false);
        }

        protected override IEnumerator AfterSuccess()
        {
            return DownloadLogos();
        }

        protected override void OnFailure(string reason)
        {
            switch (reason)
            {
                case "NOT_FOUND": ErrReason = ErrorReason.NOT_FOUND; break;
                case "ALREADY_JOINED": ErrReason = ErrorReason.ALREADY_JOINED; break;
                case "SPECIAL_EVENT_ENDED": ErrReason = ErrorReason.SPECIAL_EVENT_ENDED; break;
                default: ErrReason = ErrorReason.UNKNOWN; break;
            }
        }
    }

    /// <summary>
    /// Asks for the player's prize in a finished special event: the reward id of the player's
    /// place, empty when the player placed below the prizes.
    /// </summary>
    public class GetSpecialEventResults : ServerRequest
    {
        string mSpecialEventId;

        public GetSpecialEventResults(string specialEventId)
        {
            mSpecialEventId = specialEventId;
            PrizeId = string.Empty;
        }

        public string PrizeId { get; private set; }

        public int Place { get; private set; }

        protected override string Path { get { return "/events/results"; } }

        protected override object Body
        {
            get
            {
                IdBody body = new IdBody();
                body.token = Token;
                body.id = mSpecialEventId;
                return body;
            }
        }

        protected override void OnSuccess(string json)
        {
            PrizeReply reply = JsonUtility.FromJson<PrizeReply>(json);
            PrizeId = reply.prize_id ?? string.Empty;
            Place = reply.place;
        }
    }

    #endregion

    #region Tournaments

    [Serializable]
    public class TournamentInfo
    {
        public int id;
        public string name;
        public int type;
        public string created;
        public TournamentEntry[] leaderboard;
    }

    [Serializable]
    public class TournamentEntry
    {
        public string username;
        public int points;
        public int wins;
        public int loses;
        public int draws;
        public string created;
    }

    /// <summary>
    /// Enters a tournament of the given name ("arena|level|region") and type, joining an open one
    /// or starting a new one.
    /// </summary>
    public class TournamentSignup : TournamentCall
    {
        public TournamentSignup(int tournamentId, string tournamentName, int tournamentType)
        {
            mBody.id = tournamentId;
            mBody.name = tournamentName;
            mBody.type = tournamentType;
        }

        protected override string Path { get { return "/tournaments/signup"; } }
    }

    /// <summary>
    /// Sends the player's record in a tournament and gets its leaderboard back.
    /// </summary>
    public class TournamentUpdate : TournamentCall
    {
        public TournamentUpdate(int tournamentId, int wins, int losses, int draws, int points)
        {
            mBody.id = tournamentId;
            mBody.wins = wins;
            mBody.loses = losses;
            mBody.draws = draws;
            mBody.points = points;
        }

        protected override string Path { get { return "/tournaments/update"; } }
    }

    public abstract class TournamentCall : ServerRequest
    {
        protected TournamentBody mBody = new TournamentBody();

        public TournamentInfo TournamentInfo { get; private set; }

        protected override object Body
        {
            get
            {
                mBody.token = Token;
                return mBody;
            }
        }

        protected override void OnSuccess(string json)
        {
            TournamentInfo = JsonUtility.FromJson<TournamentInfo>(json);
            if (TournamentInfo.leaderboard == null)
                TournamentInfo.leaderboard = new TournamentEntry[0];
        }
    }

    #endregion

    #region Battle track

    /// <summary>
    /// What a battle track run brought in: battles won of the ten, experience and coins.
    /// </summary>
    [Serializable]
    public class BattleResults
    {
        public int wins;
        public int experience;
        public int points;
    }

    #endregion

    #region Messages

    [Serializable] public class TokenBody { public string token; }
    [Serializable] public class UserBody { public string token; public string username; }
    [Serializable] public class IdBody { public string token; public string id; }
    [Serializable] public class CodeBody { public string token; public string code; }
    [Serializable] public class UploadBody { public string token; public string data; }
    [Serializable] public class ProfilesBody { public string token; public string[] names; }
    [Serializable] public class RestoreBody { public string username; public string code; }
    [Serializable] public class FriendRequestBody { public string token; public string username; public bool accept; }
    [Serializable] public class GiftBody { public string token; public string username; public string gift; }
    [Serializable] public class LeagueBody { public string token; public string league; }
    [Serializable] public class LeagueUsersBody { public string token; public string league; public int slot; public string[] users; }
    [Serializable] public class ScoreBody { public string token; public string league; public string username; public int arena; public int score; }
    [Serializable] public class TournamentBody { public string token; public int id; public string name; public int type; public int wins; public int loses; public int draws; public int points; }

    [Serializable]
    public class RegisterBody
    {
        public string token;
        public int tumbler1;
        public int tumbler2;
        public int suffix;
        public bool accepts_invites;
        public string profile;
    }

    [Serializable] public class ErrorReply { public string error; }
    [Serializable] public class TimeReply { public string time; }
    [Serializable] public class IdReply { public string id; }
    [Serializable] public class NamesReply { public string[] names; }
    [Serializable] public class ProfilesReply { public string[] profiles; }
    [Serializable] public class RegisterReply { public string token; public int suffix; public string username; public string transfer_code; }
    [Serializable] public class RestoreReply { public string token; public int tumbler1; public int tumbler2; public int suffix; public string transfer_code; public string data; }
    [Serializable] public class FriendData { public string username; public string state; public string profile; }
    [Serializable] public class FriendListReply { public FriendData[] friends; public FriendGift[] gifts; }
    [Serializable] public class FriendRequestReply { public bool found; public bool invite_not_allowed; public string state; public string profile; }
    [Serializable] public class MemberData { public string username; public string profile; public bool active; public int score; }
    [Serializable] public class ArenaData { public int arena; public MemberData[] members; }

    [Serializable]
    public class LeagueData
    {
        public string id;
        public int slot;
        public string owner;
        public bool joined;
        public bool started;
        public string end_time;
        public string invited_by;
        public string invited_by_profile;
        public MemberData[] members;
        public ArenaData[] arenas;
    }

    [Serializable] public class LeagueSyncReply { public LeagueData[] leagues; }
    [Serializable] public class EventsReply { public SpecialEventRawData[] events; }
    [Serializable] public class EventReply { public SpecialEventRawData @event; }
    [Serializable] public class PrizeReply { public string prize_id; public int place; }

    #endregion
}
