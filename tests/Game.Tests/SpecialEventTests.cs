/*
 * Runs special events end to end against the shared test server: an event is added to the server
 * state, the player scans its QR code to join, plays, and claims a prize once the event is ended.
 * ShowJoinCode writes the QR picture into the run's data folder and names it in an environment
 * variable, Scan then presses the intro's scan button, and EndEvent moves the event's end into the
 * past under the server lock. Each test makes its join code unique with a new Guid, since the
 * server state lives across tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Game.Tests
{
    public class SpecialEventTests
    {
        /// <summary>The event's QR code as the stand-in camera's picture.</summary>
        static void ShowJoinCode(GameRun game, string joinCode)
        {
            // The 640 by 480 QR code holds a join link ending in the code; its pixels go into a
            // texture so it can be saved as PNG.
            BarcodeWriter writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 640, Height = 480 } };
            Texture2D image = new Texture2D(640, 480);
            image.SetPixels32(writer.Write("https://events.example/join?join_code=" + joinCode));
            string path = Path.Combine(game.DataPath, "camera.png");
            File.WriteAllBytes(path, image.EncodeToPNG());
            // The picture's path is given through GAME_WEBCAM_IMAGE, so this must run before the
            // scanner opens.
            Environment.SetEnvironmentVariable("GAME_WEBCAM_IMAGE", path);
        }

        static ScanBladeDialog Scan(GameRun game, string joinCode)
        {
            ShowJoinCode(game, joinCode);
            game.Dialog<IntroDialog>("Intro").OnScanClick();
            Assert.True(game.Wait(() => game.StateType == BaseState.StateType.SCAN));
            return game.Dialog<ScanBladeDialog>("ScanBladeDialog");
        }

        /// <summary>The organiser closes the event now.</summary>
        static void EndEvent(string id)
        {
            lock (GameRun.Server.State)
            {
                // The event and its league get the same end, one second ago, and the raw end_time
                // is rewritten in round-trip format so it matches.
                GameServer.GameServerState.SpecialEvent ev = GameRun.Server.State.Events[id];
                ev.End = GameRun.Server.State.Leagues[ev.LeagueId].EndTime = DateTime.UtcNow.AddSeconds(-1);
                ev.Raw["end_time"] = ev.End.ToString("o");
            }
        }

        [Fact]
        public void APlayerJoinsAnEventByItsCodePlaysItAndGetsThePrizeWhenItEnds()
        {
            string code = "SPRING-" + Guid.NewGuid().ToString("N");
            string id = GameRun.Server.State.AddSpecialEvent("Spring Cup", code, 0, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddDays(1),
                host: "Shop", firstRewardId: "COINS|500", consolationRewardId: "COINS|20");
            using (GameRun game = OnlinePlayer.Start())
            {
                Scan(game, code);
                SpecialEventInfoDialog info = null;
                // The info dialog may not exist yet, so the lookup is repeated with a short sleep
                // until it is found and shown.
                Assert.True(game.Wait(() => { Thread.Sleep(5); return (info = game.Dialog<SpecialEventInfoDialog>("SpecialEventInfoDialog")) != null && info.gameObject.activeSelf; }));
                // The header shows the event name in upper case.
                Assert.Equal("SPRING CUP", info.HeaderNameText.text);
                info.OnOkButtonClicked();
                Assert.True(game.Wait(() => game.StateType == BaseState.StateType.BATTLE_LEAGUE));
                Assert.Equal(id, SpecialEventManager.Instance.GetCurrentSpecialEvent().SpecialEventId);
                BattleLeagueDialog dialog = game.Dialog<BattleLeagueDialog>("LeagueDialog");
                Assert.True(game.Wait(() => dialog.gameObject.activeSelf));

                // One battle of the event, fought.
                int score = LeagueTests.FightExhibition(game, dialog);
                GameServer.GameServerState.League league = GameRun.Server.State.Leagues[GameRun.Server.State.Events[id].LeagueId];
                string me = PlayerSaveDataManager.Instance.NetworkUserName;
                // Waits until the server's league lists the player's score as the one the battle
                // returned.
                Assert.True(game.Wait(() => league.Members[me].Score == score));
                dialog = game.Dialog<BattleLeagueDialog>("LeagueDialog");
                dialog.ContinueFromDigitalResults();
                // Back on the event's page, the player's score is shown (and kept as the last seen).
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.LoadLeagueSlot(BattleLeagueDialog.CurrentLeagueSlotId).LastScore == score));
                dialog.GoBack();
                Assert.True(game.Wait(() => game.StateType == BaseState.StateType.BATTLE_MENU));

                // After the event ends the player opens it from the events list and takes the prize.
                EndEvent(id);
                // Ending the event leaves it in the player's list, so it is opened through a panel
                // built from the resource, as the events list would.
                Assert.Equal(1, SpecialEventManager.Instance.GetSpecialEventCount());
                SpecialEventPanelController panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SpecialEventPanelController")).GetComponent<SpecialEventPanelController>();
                panel.Init(SpecialEventManager.Instance.GetSpecialEvent(0));
                game.Frames(5);
                panel.OnSelected(null);
                Assert.True(game.Wait(() => game.StateType == BaseState.StateType.BATTLE_LEAGUE && game.Dialog<BattleLeagueDialog>("LeagueDialog").gameObject.activeSelf));
                dialog = game.Dialog<BattleLeagueDialog>("LeagueDialog");
                dialog.ContinueFromSplash();
                // Once the slot is complete and ten frames pass, the coins are read so the first
                // prize, 500, can be checked as the difference.
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.LoadLeagueSlot(BattleLeagueDialog.CurrentLeagueSlotId).IsComplete));
                game.Frames(10);
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();
                dialog.ContinueFromFinalResults();
                UniversalRewardDialog reward = null;
                Assert.True(game.Wait(() => (reward = game.Dialog<UniversalRewardDialog>("UniversalRewardDialog")) != null && reward.gameObject.activeSelf));
                reward.OnClick();
                Assert.Equal(coins + 500, PlayerSaveDataManager.Instance.GetNumPoints());
                // Taking the reward marks the slot's result as viewed.
                Assert.True(game.Wait(() => PlayerSaveDataManager.Instance.LoadLeagueSlot(BattleLeagueDialog.CurrentLeagueSlotId).ViewedResult));
            }
        }

        /// <summary>
        /// Three ways a join is refused, each with the translator token the scanner's popup must
        /// show. "joined" makes the server join before the scan, "ended" moves the server clock two
        /// days on, past the one-day end, and "unknown" scans a code the server never got.
        /// </summary>
        [Theory]
        [InlineData("unknown", "special_event_join_error_generic")]
        [InlineData("joined", "special_event_join_error_already_joined")]
        [InlineData("ended", "special_event_join_error_event_ended")]
        public void JoiningAnUnknownEndedOrAlreadyJoinedEventIsRefused(string why, string message)
        {
            string code = "CODE-" + why + "-" + Guid.NewGuid().ToString("N");
            GameRun.Server.State.AddSpecialEvent("Cup", code, 0, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddDays(1));
            using (GameRun game = OnlinePlayer.Start())
            {
                if (why == "joined")
                    new ServerPlayer { Token = PlayerSaveDataManager.Instance.UserToken }.Call("/events/join", new System.Text.Json.Nodes.JsonObject { ["code"] = code });
                // The server clock is shared, so it is saved here and put back in finally even
                // when an assertion fails.
                Func<DateTime> clock = GameRun.Server.State.Clock;
                if (why == "ended")
                    GameRun.Server.State.Clock = () => DateTime.UtcNow.AddDays(2);
                try
                {
                    ScanBladeDialog scanner = Scan(game, why == "unknown" ? "NO-SUCH-CODE" : code);
                    Assert.True(game.Wait(() => { Thread.Sleep(5); return scanner.alreadyScannedPopup.gameObject.activeSelf; }));
                    Assert.Equal(Translator.Instance.Token(message), scanner.alreadyScannedPopup.Paragraph.text);
                    Assert.Null(game.Dialog<SpecialEventInfoDialog>("SpecialEventInfoDialog"));
                    // A refused join must leave no info dialog and no event in the player's list.
                    Assert.Equal(0, SpecialEventManager.Instance.GetSpecialEventCount());
                }
                finally
                {
                    GameRun.Server.State.Clock = clock;
                }
            }
        }

        [Fact]
        public void APlayerWhoScoredNothingGetsTheConsolationPrize()
        {
            string code = "CONSOLATION-" + Guid.NewGuid().ToString("N");
            string id = GameRun.Server.State.AddSpecialEvent("Cup", code, 0, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddDays(1),
                firstRewardId: "COINS|500", consolationRewardId: "COINS|20");
            using (GameRun game = OnlinePlayer.Start())
            {
                // The player joins through a direct server call rather than a scan, then the
                // events are fetched for the user so the list holds this one event before it is
                // ended.
                new ServerPlayer { Token = PlayerSaveDataManager.Instance.UserToken }.Call("/events/join", new System.Text.Json.Nodes.JsonObject { ["code"] = code });
                Main.Instance.StartCoroutine(new DataManager.GetSpecialEventsForUser().Run());
                Assert.True(game.Wait(() => SpecialEventManager.Instance.GetSpecialEventCount() == 1));
                EndEvent(id);

                SpecialEventPanelController panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SpecialEventPanelController")).GetComponent<SpecialEventPanelController>();
                panel.Init(SpecialEventManager.Instance.GetSpecialEvent(0));
                panel.OnSelected(null);
                Assert.True(game.Wait(() => game.StateType == BaseState.StateType.BATTLE_LEAGUE && game.Dialog<BattleLeagueDialog>("LeagueDialog").gameObject.activeSelf));
                BattleLeagueDialog dialog = game.Dialog<BattleLeagueDialog>("LeagueDialog");
                dialog.ContinueFromSplash();
                // With no battle fought the player has no score, so the prize checked below is the
                // consolation 20 rather than 500.
                Assert.True(game.Wait(() => BattleLeagueDialog.CurrentLeagueSlotId > 2 && PlayerSaveDataManager.Instance.LoadLeagueSlot(BattleLeagueDialog.CurrentLeagueSlotId).IsComplete));
                game.Frames(10);
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();
                dialog.ContinueFromFinalResults();
                UniversalRewardDialog reward = null;
                Assert.True(game.Wait(() => (reward = game.Dialog<UniversalRewardDialog>("UniversalRewardDialog")) != null && reward.gameObject.activeSelf));
                reward.OnClick();
                Assert.Equal(coins + 20, PlayerSaveDataManager.Instance.GetNumPoints());
            }
        }
    }
}
