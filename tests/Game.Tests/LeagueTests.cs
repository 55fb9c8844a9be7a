/*
 * Drives the battle league screen end to end while a game server runs in the same test. Helpers
 * make the local player and a second registered player friends through server calls, open the
 * league dialog past its splash, and play one exhibition from the choice of opponent through blade
 * selection and battle back to the league. The tests then compare the game's save data for league
 * slot 0 with the server's own league records in GameRun.Server.State. They cover creating,
 * scoring in and leaving a league, answering an invite either way, and the end of a league with
 * its friend points.
 */
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LeagueTests
    {
        /// <summary>Makes the two players friends at the server (each asks the other).</summary>
        internal static void MakeFriends(ServerPlayer other)
        {
            string me = PlayerSaveDataManager.Instance.NetworkUserName;
            other.Call("/friends/request", new JsonObject { ["username"] = me });
            // A ServerPlayer is built here from the saved token and network name so that the
            // second request goes out as the local player; only this request carries accept set to
            // true.
            new ServerPlayer { Token = PlayerSaveDataManager.Instance.UserToken, UserName = me }
                .Call("/friends/request", new JsonObject { ["username"] = other.UserName, ["accept"] = true });
        }

        /// <summary>
        /// Jumps straight to the league state instead of going through menus, waits until the
        /// LeagueDialog object is active, then skips its splash, so callers start on league
        /// selection.
        /// </summary>
        static BattleLeagueDialog Open(GameRun game)
        {
            GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_LEAGUE, -1);
            BattleLeagueDialog dialog = game.Dialog<BattleLeagueDialog>("LeagueDialog");
            Assert.True(game.Wait(() => dialog.gameObject.activeSelf));
            dialog.ContinueFromSplash();
            return dialog;
        }

        /// <summary>A league exhibition against the offered (medium) opponent: chosen in the league
        /// screen, fought with the player's blade, and handed back to the league by the battle results.
        /// Returns the score it earns: 50 for a win (a fifth more for a burst), a fifth for a loss.</summary>
        internal static int FightExhibition(GameRun game, BattleLeagueDialog dialog)
        {
            dialog.SelectDigitalExhibition();
            dialog.ConfirmOpponents();
            Assert.True(game.Wait(() => game.StateType == BaseState.StateType.SELECT_BLADE));
            game.Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLEINTRO, 300), "no battle from " + game.StateType);
            // Only a FightMatch result of 1 counts as a win; any other value is treated as a loss.
            bool won = BattleDriver.FightMatch(game) == 1;
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_LEAGUE, 600));
            // Worked values: a win with a burst gives 60, a plain win 50, anything else 10. The
            // burst flag is read from MatchManager only after the battle has returned to the
            // league.
            return won ? (MatchManager.Instance.GetBurst() ? 60 : 50) : 10;
        }

        [Fact]
        public void APlayerCreatesALeagueAFriendJoinsTheyScoreAndThePlayerLeaves()
        {
            // OnlinePlayer.Start gives a run whose player talks to GameRun.Server, which the
            // server-side checks below depend on. The using block disposes the run however the
            // test ends.
            using (GameRun game = OnlinePlayer.Start())
            {
                ServerPlayer other = ServerPlayer.Register(5, 6);
                MakeFriends(other);
                string me = PlayerSaveDataManager.Instance.NetworkUserName;
                BattleLeagueDialog dialog = Open(game);
                game.Frames(30);

                // Create the day league, inviting the friend picked from the list.
                dialog.SelectLeague(0);
                BattleLeagueFriendPanel pick = null;
                // pick is assigned inside the wait condition, so it holds the first friend panel
                // under Creator once one exists. The next line checks that this panel is the
                // friend made above.
                Assert.True(game.Wait(() => (pick = dialog.transform.Find("Creator").GetComponentInChildren<BattleLeagueFriendPanel>()) != null));
                Assert.Equal(other.UserName, pick.UserName);
                pick.OnClick();
                dialog.CreateLeague();
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.LoadLeagueSlot(0).IsJoined));
                // Single fails the test unless the server holds exactly one league owned by this
                // player.
                GameServer.GameServerState.League league = GameRun.Server.State.Leagues.Values.Single(l => l.Owner == me);
                // The invited friend is already listed as a member but is not yet active.
                Assert.False(league.Members[other.UserName].Active);

                // The friend accepts and tells the player, who waits on the league's waiting screen
                // (the answer is heard there); the league starts.
                GameObject waiting = (GameObject)typeof(BattleLeagueDialog).GetField("_waitingForParticpants", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                Assert.True(game.Wait(() => waiting.activeSelf));
                // The acceptance is stored on the server first, and the chat message of type
                // league_response is sent after it.
                other.Call("/leagues/accept", new JsonObject { ["league"] = league.Id });
                other.Call("/chat/send", new JsonObject { ["to"] = me, ["type"] = "league_response" });
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.LoadLeagueSlot(0).IsStarted));

                // A league battle, fought.
                dialog.ConfirmArena();
                dialog.SelectDigital();
                int score = FightExhibition(game, dialog);
                // The server's score for the player must equal the value FightExhibition computed,
                // for example 50 after a plain win, so that formula and the server's scoring must
                // agree.
                Assert.True(game.Wait(() => league.Members[me].Score == score));

                // The friend scores more; back at the league the player sees the standing.
                other.Call("/leagues/score", new JsonObject { ["league"] = league.Id, ["username"] = other.UserName, ["arena"] = 0, ["score"] = 80 });
                // The dialog is fetched again after the battle; the reference returned by Open is
                // not reused.
                dialog = game.Dialog<BattleLeagueDialog>("LeagueDialog");
                dialog.ContinueFromDigitalResults();
                // Waiting on LastScore makes sure the slot has taken in this player's score before
                // the standings are read.
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.LoadLeagueSlot(0).LastScore == score));
                LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(0);
                // Players are listed highest score first: the friend with 80, then the player,
                // which puts the player's last rank at 2.
                Assert.Equal(new[] { other.UserName, me }, slot.Players.Select(p => p.Player.BuildUserName()));
                Assert.Equal(new[] { 80, score }, slot.Players.Select(p => p.Score));
                Assert.Equal(2, slot.LastRank);

                // Leave the league.
                dialog.ShowLeagueMenu();
                // Quitting goes through the league menu and then the confirm step. Afterwards the
                // slot is no longer joined and the server has removed the player from its members.
                dialog.ShowQuitConfirm();
                dialog.QuitLeague();
                Assert.True(game.Wait(() => !PlayerSaveDataManager.Instance.LoadLeagueSlot(0).IsJoined));
                Assert.False(league.Members.ContainsKey(me));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnInviteToAFriendsLeagueIsAcceptedOrDeclined(bool accept)
        {
            using (GameRun game = OnlinePlayer.Start())
            {
                ServerPlayer other = ServerPlayer.Register(9, 10);
                MakeFriends(other);
                string me = PlayerSaveDataManager.Instance.NetworkUserName;
                // The friend creates the league with the player invited, asking for slot 1; on
                // this player's side the invite is looked for in slot 0. The returned id is used
                // both for the server lookup and for the comparison with the slot.
                string leagueId = (string)other.Call("/leagues/create", new JsonObject { ["slot"] = 1, ["users"] = new JsonArray(me) })["id"];

                BattleLeagueDialog dialog = Open(game);
                // Exactly one invite must reach slot 0 before the dialog is used.
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.LoadLeagueSlot(0).Invites.Count == 1));
                game.Frames(30);
                dialog.SelectLeague(0);
                if (accept)
                    dialog.AcceptInvitation();
                else
                    dialog.DeclineInvitation();
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.LoadLeagueSlot(0).Invites.Count == 0));
                game.Frames(30);

                GameServer.GameServerState.League league = GameRun.Server.State.Leagues[leagueId];
                // When accepted, the player is a member, the league has started, and the slot is
                // joined, started and holds this league's id. When declined, none of these is
                // true.
                Assert.Equal(accept, league.Members.ContainsKey(me));
                Assert.Equal(accept, league.Started);
                LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(0);
                Assert.Equal(accept, slot.IsJoined && slot.IsStarted && slot.LeagueId == leagueId);
            }
        }

        [Theory]
        [InlineData(true, 25)]
        [InlineData(false, 15)]
        public void AtALeaguesEndThePlayerSeesTheFinalPlaceGetsFriendPointsAndLeaves(bool host, int points)
        {
            using (GameRun game = OnlinePlayer.Start())
            {
                ServerPlayer other = ServerPlayer.Register(11, 12);
                string me = PlayerSaveDataManager.Instance.NetworkUserName;
                // self sends requests as the local player, so the host parameter swaps the owner
                // and guest roles without changing any later call.
                ServerPlayer self = new ServerPlayer { Token = PlayerSaveDataManager.Instance.UserToken, UserName = me };
                ServerPlayer owner = host ? self : other, guest = host ? other : self;
                string leagueId = (string)owner.Call("/leagues/create", new JsonObject { ["slot"] = 1, ["users"] = new JsonArray(guest.UserName) })["id"];
                guest.Call("/leagues/accept", new JsonObject { ["league"] = leagueId });
                // 60 against 30 puts the player first whichever role they have.
                other.Call("/leagues/score", new JsonObject { ["league"] = leagueId, ["username"] = other.UserName, ["score"] = 30 });
                self.Call("/leagues/score", new JsonObject { ["league"] = leagueId, ["username"] = me, ["score"] = 60 });
                // The day is over.
                lock (GameRun.Server.State)
                    GameRun.Server.State.Leagues[leagueId].EndTime = System.DateTime.UtcNow.AddSeconds(-1);

                BattleLeagueDialog dialog = Open(game);
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.LoadLeagueSlot(0).IsComplete));
                game.Frames(30);
                dialog.SelectLeague(0);
                // With 60 against 30 the final place text must equal the translated common_place_1
                // token.
                Assert.Equal(Translator.Instance.Token("common_place_1"), dialog.transform.Find("FinalResults/_finalPlace").GetComponent<UnityEngine.UI.Text>().text);

                dialog.ContinueFromFinalResults();
                FriendPointsDialog award = null;
                // award is set inside the wait, so it can be used as soon as the dialog exists and
                // is active.
                Assert.True(game.Wait(() => (award = game.Dialog<FriendPointsDialog>("FriendPointsDialog")) != null && award.gameObject.activeSelf));
                award.OnAcceptClicked();
                // The total must equal points exactly: 25 when the player owned the league, 15
                // when they joined it. This holds only if the new player had no friend points
                // before the award.
                Assert.Equal(points, FriendPointsManager.Instance.GetFriendPoints());

                // Going back from the final results leaves the league, both in the save slot and
                // on the server.
                dialog.GoBack();
                Assert.True(game.Wait(() => !PlayerSaveDataManager.Instance.LoadLeagueSlot(0).IsJoined));
                Assert.False(GameRun.Server.State.Leagues[leagueId].Members.ContainsKey(me));
            }
        }
    }
}
