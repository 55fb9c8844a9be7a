/*
 * Drives a running game through its tournament flows and checks entry fees, match-by-match
 * progress, places, prizes, completion, resuming after a restart, refused entries and the VELDAREX
 * online tournament. The helpers open the tournament menu by switching state and letting frames
 * pass. They pick a challenge panel by tournament id. They play a match with a set winner by
 * writing round results into MatchManager and then switching to RESULTS, so the game's own flow
 * moves on. The singleton managers carry the state from step to step, so each test asserts against
 * them after each step. Steps that wait on server replies use a polling wait that sleeps briefly
 * on each check.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TournamentTests
    {
        /// <summary>
        /// Asks the state machine for the tournament menu and waits until it is current. It then
        /// lets five frames pass before looking the dialog up by name.
        /// </summary>
        static TournamentMenuDialog OpenTournamentMenu(GameRun game)
        {
            game.State.NextState(BaseState.StateType.TOURNAMENTMENU, 0);
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.TOURNAMENTMENU));
            game.Frames(5);
            return game.Dialog<TournamentMenuDialog>("TournamentMenuDialog");
        }

        static TournamentPanel Challenge(TournamentMenuDialog menu, int id)
        {
            // Single throws unless exactly one panel in the challenge list has that id, so a
            // missing or duplicated challenge fails the test here.
            return menu.challengeContent.GetComponentsInChildren<TournamentPanel>().Single(p => p.GetTournament().id == id);
        }

        // A match with a set winner, for the rules that rest on it: MatchManager records the two
        // rounds as the battle would, then the battle's end moves on to RESULTS and the game's own
        // flow hands on to the next opponent or the tournament's results.
        static void PlayTournamentMatch(GameRun game, int winner)
        {
            // Waits up to 300 frames for the battle intro; the failure message names the state the
            // game was stuck in.
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLEINTRO, 300), "no battle from " + game.StateType);
            // Both rounds get the same winner; the second argument is true only for round 0.
            for (int round = 0; round < 2; round++)
            {
                MatchManager.Instance.NewRound();
                MatchManager.Instance.SetRoundResult(winner, round == 0);
            }
            GameStateManager.Instance.SwitchToState(BaseState.StateType.RESULTS, 0);
            // Waits until the game leaves RESULTS for whatever state it picks next; callers check
            // that state themselves.
            Assert.True(game.RunUntil(() => game.StateType != BaseState.StateType.RESULTS, 600));
        }

        // Frames that also give the server stand-in's HTTP replies real time to arrive.
        static bool WaitFor(GameRun game, Func<bool> condition)
        {
            // With 2500 checks and a 2 ms sleep in each, this allows at least five seconds of real
            // time.
            return game.RunUntil(() => { Thread.Sleep(2); return condition(); }, 2500);
        }

        [Fact]
        public void AChallengeIsFoughtOpponentByOpponentAndItsWinIsPaidAndRecorded()
        {
            using (GameRun game = new GameRun())
            {
                TournamentMenuDialog menu = OpenTournamentMenu(game);
                // Coins are read before entry, so every later expected balance is this value plus
                // or minus the fee and prize.
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();
                // Starting an affordable challenge first opens the confirmation; the fee of 100 is
                // taken only at ConfirmEntry.
                Challenge(menu, 1).StartClicked();
                Assert.True(menu.confirmEntry.activeSelf);
                menu.ConfirmEntry();
                Assert.Equal(coins - 100, PlayerSaveDataManager.Instance.GetNumPoints());

                // Each opponent fought in turn, until one wins or all three are beaten.
                int won = 0;
                // Before each match the tournament round must equal the wins so far, since a loss
                // ends the challenge and the loop exits once TOURNAMENTRESULTS is reached.
                do
                {
                    Assert.Equal(won, MatchManager.Instance.GetTournamentRound());
                    Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLEINTRO, 300), "no battle from " + game.StateType);
                    // The remote blade's top part must match the current opponent's top, so the
                    // right opponent reached the battle.
                    Assert.Equal(MatchManager.Instance.GetTournamentOpponent().Top, BladeManager.Instance.GetRemoteBlade().Top.GetBladePartId());
                    // A result of 1 is counted as a player win.
                    if (BattleDriver.FightMatch(game) == 1) won++;
                    Assert.True(game.RunUntil(() => game.StateType != BaseState.StateType.RESULTS, 600));
                }
                while (game.StateType != BaseState.StateType.TOURNAMENTRESULTS);

                // The place follows the wins; coins and blader points are all, half, a quarter or none
                // of the prize, and only the winner of the whole challenge completes it.
                int place = 4 - won;
                // Worked example: two wins and then a loss give place 2, so coins end at start −
                // 100 + 200 and blader points at 100. Three wins give place 1, with 400 coins and
                // 200 points.
                Assert.Equal(place, MatchManager.Instance.GetTournamentPlace());
                Assert.Equal(coins - 100 + new[] { 400, 200, 100, 0 }[place - 1], PlayerSaveDataManager.Instance.GetNumPoints());
                Assert.Equal(new[] { 200, 100, 50, 0 }[place - 1], BeymasterManager.Instance.Points);

                // After Continue the menu is looked up again rather than reusing the earlier
                // reference.
                game.Dialog<TournamentResultsDialog>("TournamentResultsDialog").Continue();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.TOURNAMENTMENU, 300));
                game.Frames(5);
                menu = game.Dialog<TournamentMenuDialog>("TournamentMenuDialog");
                // A completed challenge is not offered again: after a win no confirmation appears,
                // and after any other place it does.
                Assert.Equal(place == 1, Challenge(menu, 1).GetTournament().completed);
                Challenge(menu, 1).StartClicked();
                Assert.Equal(place != 1, menu.confirmEntry.activeSelf);
            }
        }

        [Fact]
        public void ALostMatchEndsTheChallengeWithoutPrizeOrCompletion()
        {
            using (GameRun game = new GameRun())
            {
                TournamentMenuDialog menu = OpenTournamentMenu(game);
                Challenge(menu, 1).StartClicked();
                menu.ConfirmEntry();
                // Coins are read after the fee here, so the expected +100 is the third-place prize
                // alone.
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();
                // One win and then a loss, which gives place 3, a prize of 100 and no completion.
                PlayTournamentMatch(game, 1);
                PlayTournamentMatch(game, 2);

                Assert.Equal(BaseState.StateType.TOURNAMENTRESULTS, game.StateType);
                Assert.Equal(3, MatchManager.Instance.GetTournamentPlace());
                Assert.Equal(coins + 100, PlayerSaveDataManager.Instance.GetNumPoints());
                Assert.False(MatchManager.Instance.GetCurrentTournament().completed);
                Assert.Equal("3rd Place", game.Dialog<TournamentResultsDialog>("TournamentResultsDialog").headlineText.text);

                // The weekly tournament has four opponents, so a first-match loss is 5th place.
                game.Dialog<TournamentResultsDialog>("TournamentResultsDialog").Continue();
                menu = OpenTournamentMenu(game);
                // The weekly tournament's panel is the first TournamentPanel found under
                // weeklyContainer.
                menu.weeklyContainer.GetComponentInChildren<TournamentPanel>().StartClicked();
                menu.ConfirmEntry();
                PlayTournamentMatch(game, 2);
                Assert.Equal(5, MatchManager.Instance.GetTournamentPlace());
                Assert.Equal("5th Place", game.Dialog<TournamentResultsDialog>("TournamentResultsDialog").headlineText.text);
            }
        }

        [Fact]
        public void ATournamentLeftAfterAMatchResumesOnTheNextStartAndOneFinishedDoesNot()
        {
            string data;
            using (GameRun game = new GameRun())
            {
                // The save data path is kept so that the next two runs start from what this run
                // wrote.
                data = game.DataPath;
                TournamentMenuDialog menu = OpenTournamentMenu(game);
                Challenge(menu, 1).StartClicked();
                menu.ConfirmEntry();
                PlayTournamentMatch(game, 1);
                // After one win the game is on the progress screen between matches, and the run
                // ends with the tournament unfinished.
                Assert.Equal(BaseState.StateType.TOURNAMENTPROGRESS, game.StateType);
                game.Frames(2);
            }
            using (GameRun game = new GameRun(data))
            {
                // Tapping the intro brings back the unfinished tournament. It is the same instance
                // TournamentManager holds for id 1, at round 1, so the next match is against the
                // second opponent.
                game.Dialog<IntroDialog>("Intro").OnTapScreen();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.TOURNAMENTPROGRESS, 300));
                Assert.Same(TournamentManager.Instance.GetTournament(1), MatchManager.Instance.GetCurrentTournament());
                Assert.Equal(1, MatchManager.Instance.GetTournamentRound());
                PlayTournamentMatch(game, 2);
                Assert.Equal(BaseState.StateType.TOURNAMENTRESULTS, game.StateType);
                game.Frames(2);
            }
            using (GameRun game = new GameRun(data))
            {
                // A third start from the same data, after the tournament has finished, stays on
                // the intro for 60 frames with no current tournament.
                game.Dialog<IntroDialog>("Intro").OnTapScreen();
                game.Frames(60);
                Assert.Equal(BaseState.StateType.INTRO, game.StateType);
                Assert.Null(MatchManager.Instance.GetCurrentTournament());
            }
        }

        /// <summary>
        /// Each row gives a tournament id, the coins to spend first and the refusal panel expected.
        /// The second row spends nothing, so its refusal comes from the blade alone.
        /// </summary>
        [Theory]
        [InlineData(1, 950, "funds")]
        [InlineData(2, 0, "blade")]
        public void AnEntryTheCoinsOrTheBladeDoNotMeetIsRefused(int tournamentId, int spend, string refusal)
        {
            using (GameRun game = new GameRun())
            {
                TournamentMenuDialog menu = OpenTournamentMenu(game);
                // A negative amount removes coins; with 0 the balance is unchanged.
                PlayerSaveDataManager.Instance.ModifyPoints(-spend);
                Challenge(menu, tournamentId).StartClicked();

                // Either refusal shows its own panel instead of the entry confirmation, and only
                // the matching panel is active.
                Assert.False(menu.confirmEntry.activeSelf);
                Assert.Equal(refusal == "funds", menu.insufficientFunds.gameObject.activeSelf);
                Assert.Equal(refusal == "blade", menu.incompatibleBlade.gameObject.activeSelf);
                if (refusal == "blade")
                    Assert.Equal("This tournament needs a Defense top.", menu.incompatibleBlade.Paragraph.text);
            }
        }

        [Fact]
        public void AVELDAREXEntryIsFoughtAndARivalPassingThePlayerShowsTheRankChange()
        {
            using (GameRun game = new GameRun())
            {
                // A named player (registered with the server) who has won coins for the fee.
                PlayerSaveDataManager.Instance.SetUserName(1, 2);
                // Registration runs as a coroutine started on Main; WaitFor polls until a user
                // token has been stored.
                Main.Instance.StartCoroutine(DataManager.Instance.TryRegisterUser(true));
                Assert.True(WaitFor(game, () => !string.IsNullOrEmpty(PlayerSaveDataManager.Instance.UserToken)));
                // The extra coins are meant to cover the fee of 3000, which is checked once the
                // blade has been chosen.
                PlayerSaveDataManager.Instance.ModifyPoints(5000);
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();

                // The second argument selects the VELDAREX page of the battle menu.
                game.State.NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_VELDAREX);
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU));
                ((VELDAREXMenu)game.Dialog<BattleMenuDialog>("BattleMenuDialog").VELDAREX).SingleEliminationClick();
                game.Dialog<VELDAREXConfirmationDialog>("VELDAREXConfirmationDialog").OnAcceptClick();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.SELECT_BLADE));
                // Passing the current slot and its description as the chosen blade completes the
                // entry.
                int slot = PlayerSaveDataManager.Instance.CurrentBlade;
                ((BladeSelectState)game.State).HandleBladeSelect(slot, PlayerSaveDataManager.Instance.GetBladeDescription(slot));

                // The return to the battle menu waits on server replies, so it uses WaitFor
                // instead of RunUntil.
                Assert.True(WaitFor(game, () => game.StateType == BaseState.StateType.BATTLE_MENU));
                VELDAREXTournamentData tournament = VELDAREXTournamentManager.Instance.ActiveTournament;
                Assert.Equal(coins - 3000, PlayerSaveDataManager.Instance.GetNumPoints());
                VELDAREXOverviewMenu overview = (VELDAREXOverviewMenu)game.Dialog<BattleMenuDialog>("BattleMenuDialog").VELDAREXOverivew;
                // The saved rank must reach 1 before the match, so the later change to 2 comes
                // from the rival's score.
                Assert.True(WaitFor(game, () => PlayerSaveDataManager.Instance.VELDAREXRank == 1));

                overview.OnBattleClick();
                game.Dialog<VELDAREXSelectOpponentDialog>("VELDAREXSelectOpponentDialog").EasyOpponent.OnClick();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLEINTRO, 300), "no battle from " + game.StateType);
                bool won = BattleDriver.FightMatch(game) == 1;
                VELDAREXMatchResultDialog result = null;
                // The assignment inside the lambda keeps the dialog that was found in result for
                // later steps.
                Assert.True(game.RunUntil(() => (result = game.Dialog<VELDAREXMatchResultDialog>("VELDAREXMatchResultDialog")) != null, 600));
                // A win over the easy opponent scores its points (and a bonus for a burst), any other end a flat amount.
                int points = !won ? VELDAREXTournamentManager.POINTS_NON_WIN
                    : VELDAREXTournamentManager.POINTS_EASY_OPPONENT + (MatchManager.Instance.GetBurst() ? VELDAREXTournamentManager.POINTS_BURST : 0);
                Assert.Equal(points, tournament.PlayerData.Points);

                // Meanwhile another player in the same tournament scores more.
                string token = Post("/users/register", "{\"tumbler1\":3,\"tumbler2\":4}").RootElement.GetProperty("token").GetString();
                string rival = "{\"token\":\"" + token + "\",\"id\":" + tournament.ServerId;
                Post("/tournaments/signup", rival + ",\"name\":\"\",\"type\":1}");
                Post("/tournaments/update", rival + ",\"wins\":2,\"loses\":0,\"draws\":0,\"points\":10000}");

                Assert.True(game.RunUntil(() => result.ContinueButton.activeSelf, 300));
                // Continue is pressed twice; the test expects this to lead back to the battle
                // menu.
                result.OnContineClick();
                result.OnContineClick();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU, 300));
                // The standings come from the server, so the rank-change overlay is awaited with
                // WaitFor. After it appears, the player is at rank 2 in both the tournament data
                // and the save.
                Assert.True(WaitFor(game, () => game.Dialog<VELDAREXRankChangeDialog>("VELDAREXRankChangeOverlay") != null));
                Assert.Equal(2, tournament.PlayerData.CurrentRank);
                Assert.Equal(2, PlayerSaveDataManager.Instance.VELDAREXRank);
            }
        }

        [Fact]
        public void AVELDAREXFeeTheCoinsDoNotCoverCannotBeConfirmed()
        {
            using (GameRun game = new GameRun())
            {
                game.State.NextState(BaseState.StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_VELDAREX);
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU));
                ((VELDAREXMenu)game.Dialog<BattleMenuDialog>("BattleMenuDialog").VELDAREX).SingleEliminationClick();
                // No coins are added in this test, so the confirmation is expected to show its
                // insufficient-funds panel for the fee.
                Assert.True(game.Dialog<VELDAREXConfirmationDialog>("VELDAREXConfirmationDialog").InsufficientFunds.activeSelf);
            }
        }

        // A request from another player's device to the server stand-in.
        static System.Text.Json.JsonDocument Post(string path, string body)
        {
            // Calls the server state's handler directly with a POST instead of going over HTTP.
            // Any status other than 200 fails the test, and the body bytes are parsed as UTF-8
            // JSON.
            GameServer.GameServerState.Reply reply = GameRun.Server.State.Handle("POST", path, null, body);
            Assert.Equal(200, reply.Status);
            return System.Text.Json.JsonDocument.Parse(Encoding.UTF8.GetString(reply.Body));
        }
    }
}
