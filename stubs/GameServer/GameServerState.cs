// Stand-in for the game server's data and rules: everything held in memory, each answer computed
// from what is held. One method per request of the game's DataManager / ChatServer / VideoManager.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class GameServerState
    {
        public sealed class Reply
        {
            public int Status = 200;
            public string ContentType = "application/json";
            public byte[] Body = new byte[0];
        }

        public sealed class User
        {
            public string Name;
            public string Token;
            public int Tumbler1;
            public int Tumbler2;
            public int Suffix;
            public string Profile = string.Empty;
            public bool AcceptsInvites = true;
            public string TransferCode;
            public string SaveData = string.Empty;
            public string Status = "Offline";
            public DateTime LastSeen = DateTime.MinValue;
            public readonly List<JsonObject> Messages = new List<JsonObject>();
            /// <summary>Other user name to "friends", "waiting" (asked by this user) or "incoming".</summary>
            public readonly Dictionary<string, string> Relations = new Dictionary<string, string>();
        }

        public sealed class Gift { public string Id; public string From; public string To; public string Value; }

        public sealed class Member { public bool Active; public int Score; public string InvitedBy; }

        public sealed class League
        {
            public string Id;
            /// <summary>1 day, 2 week, 3 month; 0 a special event's league.</summary>
            public int Slot;
            public string Owner;
            public bool Started;
            public DateTime EndTime;
            public readonly Dictionary<string, Member> Members = new Dictionary<string, Member>();
            public readonly Dictionary<int, Dictionary<string, int>> ArenaScores = new Dictionary<int, Dictionary<string, int>>();
        }

        public sealed class SpecialEvent
        {
            public string Id;
            public string JoinCode;
            public string LeagueId;
            public DateTime Start;
            public DateTime End;
            public byte[] Logo;
            /// <summary>The event as the game reads it (SpecialEventRawData fields).</summary>
            public JsonObject Raw;
        }

        public sealed class TournamentEntry { public string User; public int Points, Wins, Loses, Draws; public DateTime Created; }

        public sealed class Tournament
        {
            public int Id;
            public string Name;
            public int Type;
            public DateTime Created;
            public readonly List<TournamentEntry> Entries = new List<TournamentEntry>();
        }

        public sealed class Video
        {
            public string Id;
            public string Title;
            public string Description;
            public int DurationSeconds;
            public byte[] Thumbnail;
        }

        public sealed class Room { public string Name; public string Address; public int Port; public bool Random; }

        public const int TournamentSize = 4;
        public static readonly TimeSpan TournamentOpenTime = TimeSpan.FromHours(4);
        public static readonly TimeSpan PresenceTimeout = TimeSpan.FromSeconds(10);

        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly List<Gift> Gifts = new List<Gift>();
        public readonly Dictionary<string, League> Leagues = new Dictionary<string, League>();
        public readonly Dictionary<string, SpecialEvent> Events = new Dictionary<string, SpecialEvent>();
        public readonly Dictionary<int, Tournament> Tournaments = new Dictionary<int, Tournament>();
        /// <summary>Playlist id to its videos; the "" playlist answers for a playlist that has none of its own.</summary>
        public readonly Dictionary<string, List<Video>> Playlists = new Dictionary<string, List<Video>>();
        public readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();

        /// <summary>The clock the server answers with; tests may move it.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        private readonly Func<string> _baseUrl;
        private readonly Random _random = new Random();
        private int _nextId = 1;

        public GameServerState(Func<string> baseUrl)
        {
            _baseUrl = baseUrl;
        }

        private DateTime Now { get { return Clock(); } }

        private string NewId(string prefix) { return prefix + (_nextId++); }

        // ------------------------------------------------------------------ content put in by a run

        /// <summary>Adds a special event (and its league); returns its id. Times are UTC.</summary>
        public string AddSpecialEvent(string name, string joinCode, int arenaId, DateTime startUtc, DateTime endUtc,
            string description = "", string host = "", string color1 = "#FFFFFF", string color2 = "#000000",
            string firstRewardId = "", string secondRewardId = "", string thirdRewardId = "", string consolationRewardId = "",
            string logoUrl = "", byte[] logoPng = null)
        {
            lock (this)
            {
                SpecialEvent ev = new SpecialEvent { Id = NewId("E"), JoinCode = joinCode, Start = startUtc, End = endUtc, Logo = logoPng };
                if (logoPng != null)
                    logoUrl = _baseUrl() + "/logos/" + ev.Id + ".png";
                League league = new League { Id = NewId("L"), Slot = 0, Owner = host, Started = true, EndTime = endUtc };
                Leagues[league.Id] = league;
                ev.LeagueId = league.Id;
                ev.Raw = new JsonObject
                {
                    ["id"] = ev.Id,
                    ["qr_code_id"] = joinCode,
                    ["league"] = league.Id,
                    ["event_name"] = name,
                    ["event_description"] = description,
                    ["host"] = host,
                    ["arena_id"] = arenaId.ToString(),
                    ["start_time"] = startUtc.ToString("o"),
                    ["end_time"] = endUtc.ToString("o"),
                    ["event_color_1"] = color1,
                    ["event_color_2"] = color2,
                    ["logo"] = logoUrl,
                    ["logo_cache_path"] = "",
                    ["first_place_reward"] = RewardName(firstRewardId),
                    ["first_place_reward_id"] = firstRewardId,
                    ["second_place_reward"] = RewardName(secondRewardId),
                    ["second_place_reward_id"] = secondRewardId,
                    ["third_place_reward"] = RewardName(thirdRewardId),
                    ["third_place_reward_id"] = thirdRewardId,
                    ["consolation_reward"] = RewardName(consolationRewardId),
                    ["consolation_reward_id"] = consolationRewardId,
                };
                Events[ev.Id] = ev;
                return ev.Id;
            }
        }

        private static string RewardName(string rewardId)
        {
            // "COINS|250" reads "250 COINS"; no reward reads "." (the game blanks it).
            if (string.IsNullOrEmpty(rewardId)) return ".";
            string[] parts = rewardId.Split('|');
            return parts.Length == 2 ? parts[1] + " " + parts[0] : rewardId;
        }

        /// <summary>Adds a video to a playlist ("" for every playlist without videos of its own).</summary>
        public void AddVideo(string playlistId, string videoId, string title, int durationSeconds, byte[] thumbnailPng = null, string description = "")
        {
            lock (this)
            {
                List<Video> list;
                if (!Playlists.TryGetValue(playlistId ?? string.Empty, out list))
                    Playlists[playlistId ?? string.Empty] = list = new List<Video>();
                list.Add(new Video { Id = videoId, Title = title, Description = description, DurationSeconds = durationSeconds, Thumbnail = thumbnailPng });
            }
        }

        // ------------------------------------------------------------------ dispatch

        public Reply Handle(string method, string path, NameValueCollection query, string body)
        {
            JsonObject req = ParseBody(body);
            switch (path)
            {
                case "/time": return Ok(new JsonObject { ["time"] = Now.ToString("o") });

                case "/users/register": return Register(req);
                case "/users/profiles": return Profiles(req);
                case "/users/upload": return Upload(req);
                case "/users/restore": return Restore(req);

                case "/friends/list": return FriendList(req);
                case "/friends/request": return FriendRequest(req);
                case "/friends/remove": return FriendRemove(req);
                case "/friends/gift/give": return GiftGive(req);
                case "/friends/gift/accept": return GiftAccept(req);

                case "/leagues/sync": return LeagueSync(req);
                case "/leagues/create": return LeagueCreate(req);
                case "/leagues/invite": return LeagueInvite(req);
                case "/leagues/accept": return LeagueAccept(req);
                case "/leagues/leave": return LeagueLeave(req);
                case "/leagues/score": return LeagueScore(req);
                case "/leagues/check_friends": return LeagueCheckFriends(req);

                case "/events/join": return EventJoin(req);
                case "/events/user": return EventsForUser(req);
                case "/events/results": return EventResults(req);
                case "/admin/events": return AdminAddEvent(req);

                case "/tournaments/signup": return TournamentSignup(req);
                case "/tournaments/update": return TournamentUpdate(req);

                case "/chat/poll": return ChatPoll(req);
                case "/chat/send": return ChatSend(req);

                case "/rooms/host": return RoomHost(req);
                case "/rooms/find": return RoomFind(req);
                case "/rooms/random": return RoomRandom(req);
                case "/rooms/close": return RoomClose(req);

                case "/playlistItems": return PlaylistItems(query);
                case "/videos": return VideoDetails(query);
                case "/admin/videos": return AdminAddVideo(req);
            }

            if (path.StartsWith("/logos/", StringComparison.Ordinal))
            {
                string id = path.Substring("/logos/".Length).Replace(".png", string.Empty);
                SpecialEvent ev;
                if (Events.TryGetValue(id, out ev) && ev.Logo != null)
                    return new Reply { ContentType = "image/png", Body = ev.Logo };
                return Fail(404, "NOT_FOUND");
            }

            if (path.StartsWith("/thumbnails/", StringComparison.Ordinal))
                return Thumbnail(path.Substring("/thumbnails/".Length));

            return Fail(404, "NO_SUCH_REQUEST");
        }

        private static JsonObject ParseBody(string body)
        {
            if (string.IsNullOrWhiteSpace(body)) return new JsonObject();
            try { return JsonNode.Parse(body) as JsonObject ?? new JsonObject(); }
            catch (Exception) { return new JsonObject(); }
        }

        private static Reply Ok(JsonNode json)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(json.ToJsonString()) };
        }

        private static Reply Ok() { return Ok(new JsonObject { ["ok"] = true }); }

        private static Reply Fail(int status, string reason)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(new JsonObject { ["error"] = reason }.ToJsonString()) };
        }

        private static string Str(JsonObject o, string key)
        {
            JsonNode n = o[key];
            if (n == null) return string.Empty;
            try { return n.GetValue<string>() ?? string.Empty; }
            catch (Exception) { return n.ToString(); }
        }

        private static int Int(JsonObject o, string key, int fallback = 0)
        {
            JsonNode n = o[key];
            if (n == null) return fallback;
            try { return n.GetValue<int>(); }
            catch (Exception)
            {
                int v;
                return int.TryParse(n.ToString(), out v) ? v : fallback;
            }
        }

        private static bool Bool(JsonObject o, string key)
        {
            JsonNode n = o[key];
            if (n == null) return false;
            try { return n.GetValue<bool>(); } catch (Exception) { return false; }
        }

        private static List<string> Strings(JsonObject o, string key)
        {
            List<string> list = new List<string>();
            JsonArray array = o[key] as JsonArray;
            if (array == null) return list;
            foreach (JsonNode n in array)
                if (n != null) list.Add(n.GetValue<string>());
            return list;
        }

        private User Caller(JsonObject req)
        {
            string token = Str(req, "token");
            if (string.IsNullOrEmpty(token)) return null;
            return Users.Values.FirstOrDefault(u => u.Token == token);
        }

        private User Find(string name)
        {
            User user;
            return name != null && Users.TryGetValue(name, out user) ? user : null;
        }

        // ------------------------------------------------------------------ users

        private static string UserName(int tumbler1, int tumbler2, int suffix)
        {
            return ((tumbler1 & 0xFFFF) | (tumbler2 << 16)) + "#" + suffix;
        }

        private int FreeSuffix(int tumbler1, int tumbler2, int wanted, User self)
        {
            if (wanted > 0)
            {
                User holder = Find(UserName(tumbler1, tumbler2, wanted));
                if (holder == null || holder == self) return wanted;
            }
            while (true)
            {
                int suffix = _random.Next(1, 10000);
                if (Find(UserName(tumbler1, tumbler2, suffix)) == null) return suffix;
            }
        }

        private string NewTransferCode()
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            while (true)
            {
                char[] code = new char[8];
                for (int i = 0; i < code.Length; i++) code[i] = letters[_random.Next(letters.Length)];
                string text = new string(code);
                if (!Users.Values.Any(u => u.TransferCode == text)) return text;
            }
        }

        /// <summary>
        /// The profile bytes hold the name suffix at offset 4 and the invite flag last; they are made to
        /// match the name the server gave.
        /// </summary>
        private static string FixProfile(string base64, int suffix, bool acceptsInvites)
        {
            if (string.IsNullOrEmpty(base64)) return string.Empty;
            byte[] bytes;
            try { bytes = Convert.FromBase64String(base64); } catch (Exception) { return string.Empty; }
            if (bytes.Length >= 8)
                BitConverter.GetBytes(suffix).CopyTo(bytes, 4);
            if (bytes.Length >= 22)
                bytes[21] = (byte)(acceptsInvites ? 1 : 0);
            return Convert.ToBase64String(bytes);
        }

        private void Rename(User user, string newName)
        {
            if (user.Name == newName) return;
            string old = user.Name;
            if (old != null) Users.Remove(old);
            user.Name = newName;
            Users[newName] = user;
            if (old == null) return;

            foreach (User other in Users.Values)
            {
                string state;
                if (other.Relations.TryGetValue(old, out state))
                {
                    other.Relations.Remove(old);
                    other.Relations[newName] = state;
                }
            }
            foreach (League league in Leagues.Values)
            {
                Member member;
                if (league.Members.TryGetValue(old, out member))
                {
                    league.Members.Remove(old);
                    league.Members[newName] = member;
                }
                if (league.Owner == old) league.Owner = newName;
                foreach (Member m in league.Members.Values)
                    if (m.InvitedBy == old) m.InvitedBy = newName;
                foreach (Dictionary<string, int> scores in league.ArenaScores.Values)
                {
                    int score;
                    if (scores.TryGetValue(old, out score)) { scores.Remove(old); scores[newName] = score; }
                }
            }
            foreach (Gift gift in Gifts)
            {
                if (gift.From == old) gift.From = newName;
                if (gift.To == old) gift.To = newName;
            }
            foreach (Tournament t in Tournaments.Values)
                foreach (TournamentEntry e in t.Entries)
                    if (e.User == old) e.User = newName;
        }

        private Reply Register(JsonObject req)
        {
            int tumbler1 = Int(req, "tumbler1");
            int tumbler2 = Int(req, "tumbler2");
            User user = Caller(req);
            if (user == null)
            {
                user = new User { Token = Guid.NewGuid().ToString("N"), TransferCode = NewTransferCode() };
            }

            int suffix = (user.Name != null && user.Tumbler1 == tumbler1 && user.Tumbler2 == tumbler2)
                ? user.Suffix
                : FreeSuffix(tumbler1, tumbler2, Int(req, "suffix", -1), user);

            user.Tumbler1 = tumbler1;
            user.Tumbler2 = tumbler2;
            user.Suffix = suffix;
            user.AcceptsInvites = Bool(req, "accepts_invites");
            user.Profile = FixProfile(Str(req, "profile"), suffix, user.AcceptsInvites);
            Rename(user, UserName(tumbler1, tumbler2, suffix));

            return Ok(new JsonObject
            {
                ["token"] = user.Token,
                ["suffix"] = user.Suffix,
                ["username"] = user.Name,
                ["transfer_code"] = user.TransferCode,
            });
        }

        private Reply Profiles(JsonObject req)
        {
            JsonArray profiles = new JsonArray();
            foreach (string name in Strings(req, "names"))
            {
                User user = Find(name);
                profiles.Add(user != null ? user.Profile : string.Empty);
            }
            return Ok(new JsonObject { ["profiles"] = profiles });
        }

        private Reply Upload(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            user.SaveData = Str(req, "data");
            return Ok();
        }

        private Reply Restore(JsonObject req)
        {
            User user = Find(Str(req, "username"));
            string code = Str(req, "code");
            if (user == null || string.IsNullOrEmpty(code) || !string.Equals(user.TransferCode, code, StringComparison.OrdinalIgnoreCase))
                return Fail(404, "INVALID_CODE");

            return Ok(new JsonObject
            {
                ["token"] = user.Token,
                ["tumbler1"] = user.Tumbler1,
                ["tumbler2"] = user.Tumbler2,
                ["suffix"] = user.Suffix,
                ["transfer_code"] = user.TransferCode,
                ["data"] = user.SaveData,
            });
        }

        // ------------------------------------------------------------------ friends and gifts

        private Reply FriendList(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");

            JsonArray friends = new JsonArray();
            foreach (KeyValuePair<string, string> relation in user.Relations)
            {
                User other = Find(relation.Key);
                friends.Add(new JsonObject
                {
                    ["username"] = relation.Key,
                    ["state"] = relation.Value,
                    ["profile"] = other != null ? other.Profile : string.Empty,
                });
            }

            JsonArray gifts = new JsonArray();
            foreach (Gift gift in Gifts.Where(g => g.To == user.Name))
                gifts.Add(new JsonObject { ["id"] = gift.Id, ["sender"] = gift.From, ["gift"] = gift.Value });

            return Ok(new JsonObject { ["friends"] = friends, ["gifts"] = gifts });
        }

        private Reply FriendRequest(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");

            User other = Find(Str(req, "username"));
            if (other == null || other == user)
                return Ok(new JsonObject { ["found"] = false, ["invite_not_allowed"] = false, ["state"] = "", ["profile"] = "" });

            string mine;
            user.Relations.TryGetValue(other.Name, out mine);

            string state;
            bool notAllowed = false;
            if (mine == "incoming" || mine == "friends")
            {
                // They asked first (or we are friends already): this makes the friendship.
                user.Relations[other.Name] = "friends";
                other.Relations[user.Name] = "friends";
                state = "friends";
            }
            else if (mine == "waiting")
            {
                state = "waiting";
            }
            else if (!other.AcceptsInvites)
            {
                notAllowed = true;
                state = string.Empty;
            }
            else
            {
                user.Relations[other.Name] = "waiting";
                other.Relations[user.Name] = "incoming";
                state = "waiting";
            }

            return Ok(new JsonObject
            {
                ["found"] = true,
                ["invite_not_allowed"] = notAllowed,
                ["state"] = state,
                ["profile"] = other.Profile,
            });
        }

        private Reply FriendRemove(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            string name = Str(req, "username");
            user.Relations.Remove(name);
            User other = Find(name);
            if (other != null) other.Relations.Remove(user.Name);
            return Ok();
        }

        private Reply GiftGive(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            string name = Str(req, "username");
            string state;
            if (!user.Relations.TryGetValue(name, out state) || state != "friends")
                return Fail(400, "NOT_FRIENDS");
            string value = Str(req, "gift");
            if (string.IsNullOrEmpty(value)) return Fail(400, "NO_GIFT");
            Gifts.Add(new Gift { Id = NewId("G"), From = user.Name, To = name, Value = value });
            return Ok();
        }

        private Reply GiftAccept(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            string id = Str(req, "id");
            int removed = Gifts.RemoveAll(g => g.Id == id && g.To == user.Name);
            return removed > 0 ? Ok() : Fail(404, "NOT_FOUND");
        }

        // ------------------------------------------------------------------ leagues

        private static TimeSpan Duration(int slot)
        {
            switch (slot)
            {
                case 1: return TimeSpan.FromDays(1);
                case 2: return TimeSpan.FromDays(7);
                case 3: return TimeSpan.FromDays(30);
            }
            return TimeSpan.Zero;
        }

        /// <summary>A league starts once nobody is still invited and at least two play.</summary>
        private void CheckStart(League league)
        {
            if (league.Started || league.Slot == 0) return;
            if (league.Members.Values.Any(m => !m.Active)) return;
            if (league.Members.Values.Count(m => m.Active) < 2) return;
            league.Started = true;
            league.EndTime = Now + Duration(league.Slot);
        }

        private bool InLeagueOfSlot(string name, int slot, League except = null)
        {
            return Leagues.Values.Any(l => l != except && l.Slot == slot && l.Slot != 0
                && l.Members.TryGetValue(name, out Member m) && m.Active);
        }

        private JsonArray MembersJson(IEnumerable<KeyValuePair<string, int>> scores, Func<string, bool> active)
        {
            JsonArray array = new JsonArray();
            foreach (KeyValuePair<string, int> pair in scores.OrderByDescending(p => p.Value))
            {
                User u = Find(pair.Key);
                array.Add(new JsonObject
                {
                    ["username"] = pair.Key,
                    ["profile"] = u != null ? u.Profile : string.Empty,
                    ["active"] = active(pair.Key),
                    ["score"] = pair.Value,
                });
            }
            return array;
        }

        private JsonObject LeagueJson(League league, User user)
        {
            Member me = league.Members[user.Name];
            User inviter = Find(me.InvitedBy);
            JsonArray arenas = new JsonArray();
            foreach (KeyValuePair<int, Dictionary<string, int>> arena in league.ArenaScores.OrderBy(a => a.Key))
                arenas.Add(new JsonObject { ["arena"] = arena.Key, ["members"] = MembersJson(arena.Value, n => true) });

            return new JsonObject
            {
                ["id"] = league.Id,
                ["slot"] = league.Slot,
                ["owner"] = league.Owner ?? string.Empty,
                ["joined"] = me.Active,
                ["started"] = league.Started,
                ["end_time"] = league.Started ? league.EndTime.ToString("o") : string.Empty,
                ["invited_by"] = me.InvitedBy ?? string.Empty,
                ["invited_by_profile"] = inviter != null ? inviter.Profile : string.Empty,
                ["members"] = MembersJson(league.Members.Select(m => new KeyValuePair<string, int>(m.Key, m.Value.Score)),
                    n => league.Members[n].Active),
                ["arenas"] = arenas,
            };
        }

        private Reply LeagueSync(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            JsonArray leagues = new JsonArray();
            foreach (League league in Leagues.Values.Where(l => l.Members.ContainsKey(user.Name)))
                leagues.Add(LeagueJson(league, user));
            return Ok(new JsonObject { ["leagues"] = leagues });
        }

        private void Invite(League league, string inviter, IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                if (Find(name) == null || league.Members.ContainsKey(name)) continue;
                league.Members[name] = new Member { Active = false, InvitedBy = inviter };
            }
        }

        private Reply LeagueCreate(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            int slot = Int(req, "slot");
            if (slot < 1 || slot > 3) return Fail(400, "BAD_SLOT");
            if (InLeagueOfSlot(user.Name, slot)) return Fail(400, "ALREADY_IN_LEAGUE");

            League league = new League { Id = NewId("L"), Slot = slot, Owner = user.Name };
            league.Members[user.Name] = new Member { Active = true };
            Invite(league, user.Name, Strings(req, "users"));
            Leagues[league.Id] = league;
            CheckStart(league);
            return Ok(new JsonObject { ["id"] = league.Id });
        }

        private League MemberLeague(JsonObject req, User user, out Reply error)
        {
            error = null;
            League league;
            if (!Leagues.TryGetValue(Str(req, "league"), out league))
            {
                error = Fail(404, "NO_LEAGUE");
                return null;
            }
            if (!league.Members.ContainsKey(user.Name))
            {
                error = Fail(403, "NOT_IN_LEAGUE");
                return null;
            }
            return league;
        }

        private Reply LeagueInvite(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            Reply error;
            League league = MemberLeague(req, user, out error);
            if (league == null) return error;
            if (!league.Members[user.Name].Active || league.Slot == 0) return Fail(403, "NOT_ALLOWED");
            Invite(league, user.Name, Strings(req, "users"));
            return Ok();
        }

        private Reply LeagueAccept(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            Reply error;
            League league = MemberLeague(req, user, out error);
            if (league == null) return error;
            if (InLeagueOfSlot(user.Name, league.Slot, league)) return Fail(400, "ALREADY_IN_LEAGUE");
            league.Members[user.Name].Active = true;
            CheckStart(league);
            return Ok();
        }

        private Reply LeagueLeave(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            Reply error;
            League league = MemberLeague(req, user, out error);
            if (league == null) return error;
            league.Members.Remove(user.Name);
            foreach (Dictionary<string, int> scores in league.ArenaScores.Values)
                scores.Remove(user.Name);
            // A special event's league stays with its event; any other goes once nobody is left.
            if (league.Slot != 0 && league.Members.Count == 0)
                Leagues.Remove(league.Id);
            else
                CheckStart(league);
            return Ok();
        }

        private Reply LeagueScore(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            Reply error;
            League league = MemberLeague(req, user, out error);
            if (league == null) return error;
            string name = Str(req, "username");
            Member member;
            if (!league.Members.TryGetValue(name, out member) || !member.Active) return Fail(400, "NOT_IN_LEAGUE");
            if (!league.Started || (league.Slot != 0 && Now > league.EndTime)) return Fail(400, "LEAGUE_NOT_RUNNING");

            int score = Int(req, "score");
            int arena = Int(req, "arena");
            member.Score += score;
            Dictionary<string, int> scores;
            if (!league.ArenaScores.TryGetValue(arena, out scores))
                league.ArenaScores[arena] = scores = new Dictionary<string, int>();
            int old;
            scores.TryGetValue(name, out old);
            scores[name] = old + score;
            return Ok();
        }

        private Reply LeagueCheckFriends(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            int slot = Int(req, "slot");
            JsonArray names = new JsonArray();
            foreach (KeyValuePair<string, string> relation in user.Relations.Where(r => r.Value == "friends"))
                if (InLeagueOfSlot(relation.Key, slot))
                    names.Add(relation.Key);
            return Ok(new JsonObject { ["names"] = names });
        }

        // ------------------------------------------------------------------ special events

        private Reply EventJoin(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            string code = Str(req, "code");
            SpecialEvent ev = Events.Values.FirstOrDefault(e => e.JoinCode == code);
            if (ev == null) return Fail(404, "NOT_FOUND");
            if (Now > ev.End) return Fail(400, "SPECIAL_EVENT_ENDED");
            League league = Leagues[ev.LeagueId];
            if (league.Members.ContainsKey(user.Name)) return Fail(400, "ALREADY_JOINED");
            league.Members[user.Name] = new Member { Active = true, InvitedBy = league.Owner };
            return Ok(new JsonObject { ["event"] = ev.Raw.DeepClone() });
        }

        private Reply EventsForUser(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            JsonArray events = new JsonArray();
            foreach (SpecialEvent ev in Events.Values)
            {
                League league;
                if (Leagues.TryGetValue(ev.LeagueId, out league) && league.Members.ContainsKey(user.Name))
                    events.Add(ev.Raw.DeepClone());
            }
            return Ok(new JsonObject { ["events"] = events });
        }

        private Reply EventResults(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            SpecialEvent ev;
            if (!Events.TryGetValue(Str(req, "id"), out ev)) return Fail(404, "NOT_FOUND");
            League league = Leagues[ev.LeagueId];
            if (!league.Members.ContainsKey(user.Name)) return Fail(403, "NOT_IN_LEAGUE");
            if (Now < ev.End) return Fail(400, "SPECIAL_EVENT_NOT_ENDED");

            List<string> standing = league.Members.Where(m => m.Value.Active)
                .OrderByDescending(m => m.Value.Score).Select(m => m.Key).ToList();
            int place = standing.IndexOf(user.Name) + 1;
            string prize = string.Empty;
            // A player with no score wins no place prize.
            if (league.Members[user.Name].Score > 0)
            {
                if (place == 1) prize = Str(ev.Raw, "first_place_reward_id");
                else if (place == 2) prize = Str(ev.Raw, "second_place_reward_id");
                else if (place == 3) prize = Str(ev.Raw, "third_place_reward_id");
            }
            return Ok(new JsonObject { ["prize_id"] = prize, ["place"] = place });
        }

        private Reply AdminAddEvent(JsonObject req)
        {
            DateTime start, end;
            if (!DateTime.TryParse(Str(req, "start_time"), null, System.Globalization.DateTimeStyles.RoundtripKind, out start)) start = Now;
            if (!DateTime.TryParse(Str(req, "end_time"), null, System.Globalization.DateTimeStyles.RoundtripKind, out end)) end = Now.AddDays(7);
            string id = AddSpecialEvent(Str(req, "event_name"), Str(req, "qr_code_id"), Int(req, "arena_id"),
                start.ToUniversalTime(), end.ToUniversalTime(), Str(req, "event_description"), Str(req, "host"),
                Str(req, "event_color_1"), Str(req, "event_color_2"), Str(req, "first_place_reward_id"),
                Str(req, "second_place_reward_id"), Str(req, "third_place_reward_id"), Str(req, "consolation_reward_id"),
                Str(req, "logo"));
            return Ok(new JsonObject { ["id"] = id });
        }

        // ------------------------------------------------------------------ tournaments

        private JsonObject TournamentJson(Tournament t)
        {
            JsonArray board = new JsonArray();
            foreach (TournamentEntry e in t.Entries.OrderByDescending(e => e.Points))
            {
                board.Add(new JsonObject
                {
                    ["username"] = e.User,
                    ["points"] = e.Points,
                    ["wins"] = e.Wins,
                    ["loses"] = e.Loses,
                    ["draws"] = e.Draws,
                    ["created"] = e.Created.ToString("o"),
                });
            }
            return new JsonObject
            {
                ["id"] = t.Id,
                ["name"] = t.Name,
                ["type"] = t.Type,
                ["created"] = t.Created.ToString("o"),
                ["leaderboard"] = board,
            };
        }

        /// <summary>Joins the asked tournament, or an open one of the same name and type with a free
        /// seat, or starts a new one.</summary>
        private Reply TournamentSignup(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            string name = Str(req, "name");
            int type = Int(req, "type");

            Tournament tournament;
            Tournaments.TryGetValue(Int(req, "id"), out tournament);
            if (tournament == null)
            {
                tournament = Tournaments.Values.FirstOrDefault(t => t.Name == name && t.Type == type
                    && t.Entries.Count < TournamentSize && Now - t.Created < TournamentOpenTime
                    && !t.Entries.Any(e => e.User == user.Name));
            }
            if (tournament == null)
            {
                tournament = new Tournament { Id = Tournaments.Count == 0 ? 1 : Tournaments.Keys.Max() + 1, Name = name, Type = type, Created = Now };
                Tournaments[tournament.Id] = tournament;
            }
            if (!tournament.Entries.Any(e => e.User == user.Name))
                tournament.Entries.Add(new TournamentEntry { User = user.Name, Created = Now });

            return Ok(TournamentJson(tournament));
        }

        private Reply TournamentUpdate(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            Tournament tournament;
            if (!Tournaments.TryGetValue(Int(req, "id"), out tournament)) return Fail(404, "NOT_FOUND");
            TournamentEntry entry = tournament.Entries.FirstOrDefault(e => e.User == user.Name);
            if (entry == null) return Fail(403, "NOT_IN_TOURNAMENT");
            entry.Wins = Int(req, "wins");
            entry.Loses = Int(req, "loses");
            entry.Draws = Int(req, "draws");
            entry.Points = Int(req, "points");
            return Ok(TournamentJson(tournament));
        }

        // ------------------------------------------------------------------ chat

        private Reply ChatPoll(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            string status = Str(req, "status");
            user.Status = string.IsNullOrEmpty(status) ? "Online" : status;
            user.LastSeen = Now;

            // Friends and the players of the user's leagues.
            HashSet<string> watched = new HashSet<string>(user.Relations.Where(r => r.Value == "friends").Select(r => r.Key));
            foreach (League league in Leagues.Values.Where(l => l.Members.ContainsKey(user.Name)))
                watched.UnionWith(league.Members.Keys);
            watched.Remove(user.Name);

            JsonArray statuses = new JsonArray();
            foreach (string name in watched)
            {
                User other = Find(name);
                bool present = other != null && Now - other.LastSeen < PresenceTimeout;
                statuses.Add(new JsonObject { ["username"] = name, ["status"] = present ? other.Status : "Offline" });
            }

            JsonArray messages = new JsonArray();
            foreach (JsonObject message in user.Messages)
                messages.Add(message);
            user.Messages.Clear();

            return Ok(new JsonObject { ["statuses"] = statuses, ["messages"] = messages });
        }

        private Reply ChatSend(JsonObject req)
        {
            User user = Caller(req);
            if (user == null) return Fail(401, "BAD_TOKEN");
            User to = Find(Str(req, "to"));
            if (to == null) return Fail(404, "NOT_FOUND");
            to.Messages.Add(new JsonObject
            {
                ["type"] = Str(req, "type"),
                ["from"] = user.Name,
                ["to"] = to.Name,
                ["profile"] = user.Profile,
                ["arena"] = Int(req, "arena", -1),
                ["room"] = Str(req, "room"),
                ["league"] = Str(req, "league"),
            });
            return Ok();
        }

        // ------------------------------------------------------------------ battle rooms (matchmaking)

        private static JsonObject RoomJson(Room room)
        {
            return new JsonObject { ["room"] = room.Name, ["address"] = room.Address, ["port"] = room.Port };
        }

        /// <summary>Registers a hosted game under a name: {room, address, port}.</summary>
        private Reply RoomHost(JsonObject req)
        {
            string name = Str(req, "room");
            if (string.IsNullOrEmpty(name)) return Fail(400, "NO_ROOM");
            Room room = new Room { Name = name, Address = Str(req, "address"), Port = Int(req, "port"), Random = Bool(req, "random") };
            Rooms[name] = room;
            return Ok(RoomJson(room));
        }

        private Reply RoomFind(JsonObject req)
        {
            Room room;
            return Rooms.TryGetValue(Str(req, "room"), out room) ? Ok(RoomJson(room)) : Fail(404, "NOT_FOUND");
        }

        /// <summary>Takes the oldest waiting random game of another player ({found:true, room...});
        /// with none, registers the caller's game as waiting ({found:false}).</summary>
        private Reply RoomRandom(JsonObject req)
        {
            string name = Str(req, "room");
            Room waiting = Rooms.Values.FirstOrDefault(r => r.Random && r.Name != name);
            if (waiting != null)
            {
                Rooms.Remove(waiting.Name);
                JsonObject found = RoomJson(waiting);
                found["found"] = true;
                return Ok(found);
            }
            if (!string.IsNullOrEmpty(name))
                Rooms[name] = new Room { Name = name, Address = Str(req, "address"), Port = Int(req, "port"), Random = true };
            return Ok(new JsonObject { ["found"] = false });
        }

        private Reply RoomClose(JsonObject req)
        {
            Rooms.Remove(Str(req, "room"));
            return Ok();
        }

        // ------------------------------------------------------------------ videos

        private List<Video> PlaylistVideos(string playlistId)
        {
            List<Video> list;
            if (playlistId != null && Playlists.TryGetValue(playlistId, out list) && list.Count > 0) return list;
            return Playlists.TryGetValue(string.Empty, out list) ? list : new List<Video>();
        }

        private JsonObject Thumbnails(Video video)
        {
            JsonObject thumbs = new JsonObject();
            foreach (string size in new[] { "medium", "high", "standard", "maxres" })
            {
                thumbs[size] = new JsonObject
                {
                    ["url"] = _baseUrl() + "/thumbnails/" + Uri.EscapeDataString(video.Id) + ".png",
                    ["width"] = 320,
                    ["height"] = 180,
                };
            }
            return thumbs;
        }

        private Reply PlaylistItems(NameValueCollection query)
        {
            string playlistId = query["playlistId"] ?? string.Empty;
            int max;
            if (!int.TryParse(query["maxResults"], out max) || max <= 0) max = int.MaxValue;
            List<Video> videos = PlaylistVideos(playlistId);

            JsonArray items = new JsonArray();
            foreach (Video video in videos.Take(max))
            {
                items.Add(new JsonObject
                {
                    ["id"] = playlistId + ":" + video.Id,
                    ["snippet"] = new JsonObject
                    {
                        ["channelId"] = "channel",
                        ["title"] = video.Title,
                        ["description"] = video.Description ?? string.Empty,
                        ["thumbnails"] = Thumbnails(video),
                        ["channelTitle"] = "channel",
                        ["playlistId"] = playlistId,
                        ["resourceId"] = new JsonObject { ["videoId"] = video.Id },
                    },
                });
            }
            return Ok(new JsonObject { ["pageInfo"] = new JsonObject { ["totalResults"] = videos.Count }, ["items"] = items });
        }

        private Reply VideoDetails(NameValueCollection query)
        {
            HashSet<string> ids = new HashSet<string>((query["id"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            JsonArray items = new JsonArray();
            foreach (Video video in Playlists.Values.SelectMany(v => v).Where(v => ids.Contains(v.Id)).GroupBy(v => v.Id).Select(g => g.First()))
            {
                items.Add(new JsonObject
                {
                    ["id"] = video.Id,
                    ["contentDetails"] = new JsonObject { ["duration"] = "PT" + (video.DurationSeconds / 60) + "M" + (video.DurationSeconds % 60) + "S" },
                });
            }
            return Ok(new JsonObject { ["items"] = items });
        }

        private Reply AdminAddVideo(JsonObject req)
        {
            byte[] thumbnail = null;
            string data = Str(req, "thumbnail");
            if (!string.IsNullOrEmpty(data))
            {
                try { thumbnail = Convert.FromBase64String(data); } catch (Exception) { return Fail(400, "BAD_THUMBNAIL"); }
            }
            string id = Str(req, "id");
            if (string.IsNullOrEmpty(id)) return Fail(400, "NO_ID");
            AddVideo(Str(req, "playlist"), id, Str(req, "title"), Int(req, "duration"), thumbnail, Str(req, "description"));
            return Ok();
        }

        private Reply Thumbnail(string file)
        {
            string id = Uri.UnescapeDataString(file.EndsWith(".png", StringComparison.Ordinal) ? file.Substring(0, file.Length - 4) : file);
            Video video = Playlists.Values.SelectMany(v => v).FirstOrDefault(v => v.Id == id && v.Thumbnail != null);
            if (video == null) return Fail(404, "NOT_FOUND");
            return new Reply { ContentType = "image/png", Body = video.Thumbnail };
        }
    }
}
