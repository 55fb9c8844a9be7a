/*
 * Drives the game's friends feature end to end against the local game server that GameRun starts.
 * ServerPlayer registers extra players and posts JSON to the server's HTTP API for them.
 * OnlinePlayer.Start boots a fresh GameRun, saves a name and waits until the game's own
 * registration has set a name suffix. The tests open the friends dialog, work its panels as a
 * player would, and check both the local save data (PlayerSaveDataManager) and the state the
 * server recorded (GameRun.Server.State). The server is static and shared, so players registered
 * by earlier tests stay registered, while each GameRun starts with fresh game singletons.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The other side of an online job: a plain registered player that talks to the server stand-in
    /// over its HTTP API, as another phone would.
    /// </summary>
    public sealed class ServerPlayer
    {
        /// <summary>
        /// A single client is shared by every ServerPlayer; each request blocks on Result, so a
        /// server call has finished before the test's next step.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient();

        /// <summary>
        /// Set from the register reply; Call adds it to every later request body.
        /// </summary>
        public string Token;
        /// <summary>
        /// The tests take the part after the first '#' as the number typed into the add-friend
        /// panel, so this value is expected to contain a '#'.
        /// </summary>
        public string UserName;

        /// <summary>
        /// Sends the two name indices, a suffix of -1 and the invite setting; the reply's token and
        /// username fill in the returned player.
        /// </summary>
        public static ServerPlayer Register(int tumbler1, int tumbler2, bool acceptsInvites = true)
        {
            JsonObject reply = Post("/users/register", new JsonObject { ["tumbler1"] = tumbler1, ["tumbler2"] = tumbler2, ["suffix"] = -1, ["accepts_invites"] = acceptsInvites });
            return new ServerPlayer { Token = (string)reply["token"], UserName = (string)reply["username"] };
        }

        /// <summary>
        /// Writes the token into the caller's body object, replacing any token already there,
        /// before posting it.
        /// </summary>
        public JsonObject Call(string path, JsonObject body)
        {
            body["token"] = Token;
            return Post(path, body);
        }

        /// <summary>
        /// The URL is the server's base URL plus the path. The reply body is parsed whatever the
        /// status code, and the 'as' cast yields null when the body is valid JSON but not an
        /// object.
        /// </summary>
        static JsonObject Post(string path, JsonObject body)
        {
            HttpResponseMessage response = s_Http.PostAsync(GameRun.Server.Url + path, new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")).Result;
            return JsonNode.Parse(response.Content.ReadAsStringAsync().Result) as JsonObject;
        }
    }

    /// <summary>The player under test: a name picked and saved as NameGeneratorDialog.SaveName
    /// does, and registered with the server by the game.</summary>
    public static class OnlinePlayer
    {
        /// <summary>
        /// Sets and saves the name from the two indices, then runs the game's registration
        /// coroutine on Main. NameSuffix reaching zero or more shows the server's reply was
        /// applied; if that takes over ten seconds the test fails here.
        /// </summary>
        public static GameRun Start(int tumbler1 = 1, int tumbler2 = 2)
        {
            GameRun game = new GameRun();
            PlayerSaveDataManager.Instance.SetUserName(tumbler1, tumbler2);
            PlayerSaveDataManager.Instance.SavePlayerData(true);
            Main.Instance.StartCoroutine(DataManager.Instance.TryRegisterUser(true));
            Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.NameSuffix >= 0));
            return game;
        }

        /// <summary>Runs frames until the condition holds, for at most ten seconds: the server
        /// stand-in answers in real time, not in frames.</summary>
        public static bool Wait(this GameRun game, Func<bool> condition)
        {
            // Elapsed time is wall-clock time, unlike GameRun.RunUntil, which counts frames.
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before any frame, so true comes back at once when it
            // already holds.
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > 10)
                    return false;
                game.Frames(1);
            }
            return true;
        }
    }

    /// <summary>
    /// Each test starts its own GameRun in a using block, so the run is disposed even when an
    /// assertion throws.
    /// </summary>
    public class FriendTests
    {
        /// <summary>The names the friend picker starts on (the first of each sorted list), so a
        /// player with them is added by typing the number alone.</summary>
        static int[] PickerNames()
        {
            // Works on copies so the shared lists keep their order; the returned indices point
            // into the unsorted lists. For example, with a first-name list of "b", "a", the sorted
            // first entry is "a", and the method returns index 1.
            List<string> first = new List<string>(NameGeneratorUtility.FirstNameList);
            List<string> second = new List<string>(NameGeneratorUtility.SecondNameList);
            // Default string sorting follows the current culture, the same ordering PickName
            // builds with StringComparer.CurrentCulture.
            first.Sort();
            second.Sort();
            return new[] { NameGeneratorUtility.FirstNameList.IndexOf(first[0]), NameGeneratorUtility.SecondNameList.IndexOf(second[0]) };
        }

        /// <summary>
        /// The player's names match the picker's starting names, so RequestById reaches it by its
        /// number alone.
        /// </summary>
        static ServerPlayer RegisterWithPickerNames(bool acceptsInvites = true)
        {
            int[] names = PickerNames();
            return ServerPlayer.Register(names[0], names[1], acceptsInvites);
        }

        /// <summary>
        /// Switches the add panel to ID entry and confirms without touching the names, so the
        /// request uses whatever names the picker starts on.
        /// </summary>
        static void RequestById(FriendsListDialog dialog, string id)
        {
            dialog.AddFriend();
            dialog.OnModeEnterBladerIdClicked();
            dialog.AddFriendPanel.PlayerIdInput.text = id;
            dialog.AddFriendPanel.Confirm();
        }

        static void PickName(GameRun game, AddFriendPanel panel, FriendNameRolladex.NameEditType which, string word)
        {
            if (which == FriendNameRolladex.NameEditType.FirstName) panel.OnFirstNameClick(); else panel.OnSecondNameClick();
            var sorted = (which == FriendNameRolladex.NameEditType.FirstName ? NameGeneratorUtility.FirstNameList : NameGeneratorUtility.SecondNameList)
                .OrderBy(n => n, StringComparer.CurrentCulture).ToList();
            // Maps the word's sorted position to the scroll range, where 1 is the top. For
            // example, with 11 words, index 0 gives 1, index 5 gives 1 - 5/10 = 0.5, and index 10
            // gives 0.
            panel.NameRolladex.Scroll.verticalNormalizedPosition = 1f - sorted.IndexOf(word) / (float)(sorted.Count - 1);
            // One frame lets the rolladex react to the new scroll position before Select reads it.
            game.Frames(1);
            panel.NameRolladex.Select();
        }

        static FriendsListDialog OpenFriends(GameRun game)
        {
            // Hiding first and running 20 frames makes Show open the dialog anew instead of
            // returning the one already shown.
            DialogManager.Instance.Hide("FriendsListDialog");
            game.Frames(20);
            FriendsListDialog dialog = DialogManager.Instance.Show("FriendsListDialog") as FriendsListDialog;
            // The list is only used once the chat connection is online and the loading wheel has
            // gone.
            Assert.True(game.Wait(() => ChatServer.Instance.CurrentState == ChatServer.State.Online && !dialog.LoadingWheel.activeSelf));
            return dialog;
        }

        [Fact]
        public void APlayerAddsAFriendTheyExchangeGiftsAndFriendPointsAreEarned()
        {
            // Kept so the second GameRun below can reopen the same save folder, like restarting
            // the app.
            string data;
            using (GameRun game = OnlinePlayer.Start())
            {
                data = game.DataPath;
                // Registered with names 3 and 4, the entries PickName selects below.
                ServerPlayer other = ServerPlayer.Register(3, 4);
                ServerPlayer third = ServerPlayer.Register(5, 6);
                string me = PlayerSaveDataManager.Instance.NetworkUserName;

                // The friend's names are picked in the name picker, the number typed.
                FriendsListDialog dialog = OpenFriends(game);
                dialog.AddFriend();
                dialog.OnModeEnterBladerIdClicked();
                PickName(game, dialog.AddFriendPanel, FriendNameRolladex.NameEditType.FirstName, NameGeneratorUtility.FirstNameList[3]);
                PickName(game, dialog.AddFriendPanel, FriendNameRolladex.NameEditType.SecondName, NameGeneratorUtility.SecondNameList[4]);
                dialog.AddFriendPanel.PlayerIdInput.text = other.UserName.Split('#')[1];
                dialog.AddFriendPanel.Confirm();
                Assert.True(game.Wait(() => dialog.AddFriendPanel.InviteSent.gameObject.activeSelf));
                Assert.Equal(FriendState.WaitingOnResponse, PlayerSaveDataManager.Instance.Friends.Single().State);

                // The other player answers the request (asking back makes the friendship); a third
                // player's request is accepted from the list. Each sends a gift.
                other.Call("/friends/request", new JsonObject { ["username"] = me, ["accept"] = true });
                // Sent without accept, so it reaches this player as an incoming request.
                third.Call("/friends/request", new JsonObject { ["username"] = me });
                dialog = OpenFriends(game);
                Assert.True(game.Wait(() => game.Dialog<FriendPointsDialog>("FriendPointsDialog") != null));
                // Single fails unless exactly one entry, the one from the third player, is an
                // incoming request.
                dialog.FriendsContainer.GetComponentsInChildren<FriendPanelController>().Single(p => p.State == FriendState.IncomingRequest).Button.OnPointerClick(null);
                dialog.AcceptFriendInvitePanel.OnAcceptClick();
                // All holds only once both the answered request and the accepted one show as
                // friends.
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.Friends.All(f => f.State == FriendState.Friends)));
                other.Call("/friends/gift/give", new JsonObject { ["username"] = me, ["gift"] = "COINS|50" });
                third.Call("/friends/gift/give", new JsonObject { ["username"] = me, ["gift"] = "COINS|40" });
                // Baseline balance, read before any gift dialog has been accepted.
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();

                // The gifts are shown and given one after the other, over the open list.
                dialog = OpenFriends(game);
                // Amounts are listed in the order the gifts were given.
                foreach (int amount in new[] { 50, 40 })
                {
                    Assert.True(game.Wait(() => game.Dialog<FriendGiftRecievedDialog>("FriendGiftRecievedDialog") != null));
                    FriendGiftRecievedDialog gift = game.Dialog<FriendGiftRecievedDialog>("FriendGiftRecievedDialog");
                    gift.OnAcceptClick();
                    // Two frames let the reward dialog appear before it is clicked.
                    game.Frames(2);
                    game.Dialog<UniversalRewardDialog>("UniversalRewardDialog").OnClick();
                    Assert.True(game.Wait(() => !gift.gameObject.activeSelf));
                    coins += amount;
                    Assert.Equal(coins, PlayerSaveDataManager.Instance.GetNumPoints());
                }
                Assert.True(dialog.gameObject.activeSelf);
                // No gift addressed to this player is left on the server, so both were claimed.
                Assert.DoesNotContain(GameRun.Server.State.Gifts, g => g.To == me);

                // A battle track's winnings go to the friend, as its results screen offers.
                DataManager.Instance.LastSimulation = new DataManager.BattleResults { wins = 6, experience = 40, points = 120 };
                BattleTrackGiftDialog share = DialogManager.Instance.Show("BattleTrackGiftDialog") as BattleTrackGiftDialog;
                share.Init(DataManager.Instance.LastSimulation);
                share.OnGiftClicked();
                ChooseFriendDialog choose = game.Dialog<ChooseFriendDialog>("ChooseFriendDialog");
                // Two entries, one for each friend made above.
                Assert.True(game.Wait(() => choose.FriendsContainer.childCount == 2));
                // The first entry is picked, and the check below uses share.Recipient instead of
                // assuming which friend that is.
                choose.FriendsContainer.GetChild(0).GetComponent<ChooseFriendPanel>().OnClick();
                Assert.True(game.Wait(() => share.Recipient != null));
                // Single fails if this player sent more or fewer than one gift.
                GameServer.GameServerState.Gift sent = GameRun.Server.State.Gifts.Single(g => g.From == me);
                Assert.Equal(share.Recipient.UserName, sent.To);
                Assert.Equal("COINS|120", sent.Value);

                // The points for each new friend, shown when the friendship is made, and for the shared
                // gift, shown as the track's results screen does, come one after the other.
                FriendPointsManager.Instance.CheckPendingFriendPoints();
                // Running totals after each accept: 10 and 20 for the two friendships, then 25, so
                // the shared gift adds 5.
                foreach (int total in new[] { 10, 20, 25 })
                {
                    Assert.True(game.Wait(() => game.Dialog<FriendPointsDialog>("FriendPointsDialog") != null && game.Dialog<FriendPointsDialog>("FriendPointsDialog").gameObject.activeSelf));
                    game.Dialog<FriendPointsDialog>("FriendPointsDialog").OnAcceptClicked();
                    Assert.Equal(total, FriendPointsManager.Instance.GetFriendPoints());
                }
                game.Frames(2);
            }
            // The new run resets the game's singletons, so 25 can only come from the saved data in
            // the reused folder.
            using (GameRun game = new GameRun(data))
                Assert.Equal(25, FriendPointsManager.Instance.GetFriendPoints());
        }

        [Theory]
        [InlineData("nobody", "friend_not_found_headline")]
        [InlineData("refuses", "friend_request_declined_headline")]
        [InlineData("me", "add_friend_yourself_error_headline")]
        public void ARequestToNobodyToAPlayerRefusingRequestsOrToOneselfIsRefused(string who, string headline)
        {
            int[] names = PickerNames();
            // This player also starts on the picker's names, so the "me" case reaches them by
            // their own suffix alone.
            using (GameRun game = OnlinePlayer.Start(names[0], names[1]))
            {
                string id = "0"; // the server never gives 0
                if (who == "refuses")
                    id = RegisterWithPickerNames(acceptsInvites: false).UserName.Split('#')[1];
                else if (who == "me")
                    id = PlayerSaveDataManager.Instance.NameSuffix.ToString();

                FriendsListDialog dialog = OpenFriends(game);
                RequestById(dialog, id);
                // All three cases end on the IdNotFound panel; only its headline tells them apart.
                Assert.True(game.Wait(() => dialog.AddFriendPanel.IdNotFound.gameObject.activeSelf));
                Assert.Equal(Translator.Instance.Token(headline), dialog.AddFriendPanel.IdNotFound.Headline.text);
                Assert.Empty(PlayerSaveDataManager.Instance.Friends);
                // This player's server record holds no relation, so no request was stored.
                Assert.Empty(GameRun.Server.State.Users[PlayerSaveDataManager.Instance.NetworkUserName].Relations);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ARequestFromAnotherPlayerIsAcceptedOrDeclinedFromTheList(bool accept)
        {
            using (GameRun game = OnlinePlayer.Start())
            {
                ServerPlayer other = ServerPlayer.Register(7, 8);
                string me = PlayerSaveDataManager.Instance.NetworkUserName;
                // Without accept, the request appears on this player's list as incoming.
                other.Call("/friends/request", new JsonObject { ["username"] = me });

                FriendsListDialog dialog = OpenFriends(game);
                // The only panel, since this player has no other friend entries.
                FriendPanelController panel = dialog.FriendsContainer.GetComponentInChildren<FriendPanelController>();
                Assert.Equal(FriendState.IncomingRequest, panel.State);
                panel.Button.OnPointerClick(null);
                Assert.True(dialog.AcceptFriendInvitePanel.gameObject.activeSelf);
                if (accept)
                    dialog.AcceptFriendInvitePanel.OnAcceptClick();
                else
                    dialog.AcceptFriendInvitePanel.OnDeclineClick();
                Assert.True(game.Wait(() => !dialog.AcceptFriendInvitePanel.gameObject.activeSelf));

                // GetValueOrDefault yields null when the other player's relations have no entry
                // for this player, which is expected after a decline.
                Assert.Equal(accept ? "friends" : null, GameRun.Server.State.Users[other.UserName].Relations.GetValueOrDefault(me));
                Assert.Equal(accept ? 1 : 0, PlayerSaveDataManager.Instance.Friends.Count(f => f.State == FriendState.Friends));
            }
        }

        [Fact]
        public void WithTheServerAwayTheFriendsListShowsNoConnectionAndSendsNothing()
        {
            using (GameRun game = OnlinePlayer.Start())
            {
                FriendsListDialog dialog = OpenFriends(game);
                Assert.False(dialog.NoInternet.activeSelf);
                // Points the game's server setting at a loopback address other than the server's,
                // so its next requests cannot reach the server.
                Environment.SetEnvironmentVariable(DataManager.SERVER_URL_SETTING, "http://127.0.0.1:9");
                try
                {
                    Assert.True(game.Wait(() => dialog.NoInternet.activeSelf));
                    Assert.Equal(ChatServer.State.Disconnected, ChatServer.Instance.CurrentState);
                    RequestById(dialog, "1");
                    // With the server unreachable, the request also ends on the IdNotFound panel.
                    Assert.True(game.Wait(() => dialog.AddFriendPanel.IdNotFound.gameObject.activeSelf));
                    Assert.Empty(PlayerSaveDataManager.Instance.Friends);
                }
                finally
                {
                    // Runs in finally so later tests reach the server again even when an assertion
                    // above fails.
                    Environment.SetEnvironmentVariable(DataManager.SERVER_URL_SETTING, GameRun.Server.Url);
                }
            }
        }
    }
}
