using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Two game instances: the test's own and a second process (this assembly's Main) on its
    /// own data folder against the same server stand-in, meeting over the loopback network.</summary>
    public class MultiplayerTests
    {
        /// <summary>The second instance: `dotnet Game.Tests.dll random|friend|host` plays the other
        /// side on GAME_DATA_PATH and GAME_SERVER_URL (set by the test), printing what the test reads:
        /// LOUNGE, NAME, CODE, JOINED, WINNER n (the winning blade's id) at the first results and
        /// MATCH n (the match winner's blade id) at the match results.</summary>
        public static int Main(string[] args)
        {
            Engine.RethrowExceptions = true;
            new GameObject("Main").AddComponent<global::Main>();
            Engine.StepFrame(GameRun.FrameTime);
            if (args.Length > 0 && args[0] == "host")
            {
                // Create game: the host screen, whose address the short game id carries.
                DialogManager.Instance.Show("JoinGameDialog");
                DialogManager.Instance.GetDialog<JoinGameDialog>("JoinGameDialog").CreateGame();
                Console.WriteLine("CODE " + NetworkUtility.GetShortGameId(NetworkConnectionManager.Instance.GetIPAddress()));
                Check(Wait(() => DialogManager.Instance.GetDialog<HostGameDialog>("HostGameDialog") == null), "joined");
                Console.WriteLine("JOINED " + NetworkConnectionManager.Instance.IsServer() + " " + NetworkConnectionManager.Instance.GetNumberActiveConnections());
            }
            else if (args.Length > 0 && args[0] == "friend")
            {
                // Accepts the friend's battle request, picks the blade and meets the friend.
                Register(3, 4);
                Console.WriteLine("NAME " + PlayerSaveDataManager.Instance.NetworkUserName);
                Check(Wait(() => DialogManager.Instance.GetDialog<BattleRequestDialog>("BattleRequestDialog") != null, 30), "request");
                DialogManager.Instance.GetDialog<BattleRequestDialog>("BattleRequestDialog").Accept();
                SelectBladeToLounge();
                Console.WriteLine("WINNER " + BattleToResults());
            }
            else
            {
                Register(2, 3);
                ToRandomLounge();
                Console.WriteLine("LOUNGE");
                Console.WriteLine("WINNER " + BattleToResults());
                Console.WriteLine("MATCH " + MatchToResults());
            }
            Wait(() => false, 20);
            return 0;
        }

        /// <summary>Runs frames until the condition holds, for at most the given real seconds: the
        /// other instance and the server answer in real time, so each frame also lets a little real
        /// time pass (the lounge's timeouts are in game time).</summary>
        static bool Wait(Func<bool> condition, double seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Engine.StepFrame(GameRun.FrameTime);
                Thread.Sleep(1);
            }
            return true;
        }

        static BaseState.StateType StateType
        {
            get { return GameStateManager.Instance.GetCurrentState().Type; }
        }

        static void Check(bool condition, string what)
        {
            if (!condition)
                throw new Exception("not reached: " + what + " (state " + StateType + ")");
        }

        /// <summary>The player's name, registered with the server (as the name picker does).</summary>
        static void Register(int tumbler1, int tumbler2)
        {
            PlayerSaveDataManager.Instance.SetUserName(tumbler1, tumbler2);
            PlayerSaveDataManager.Instance.SavePlayerData(true);
            global::Main.Instance.StartCoroutine(DataManager.Instance.TryRegisterUser(true));
            Check(Wait(() => PlayerSaveDataManager.Instance.NameSuffix >= 0), "registered");
        }

        /// <summary>Battle, quick battle, online random opponent, the blade: into the lounge.</summary>
        static void ToRandomLounge()
        {
            Check(Wait(() => ChatServer.Instance.CurrentState == ChatServer.State.Online), "online");
            DialogManager.Instance.GetDialog<IntroDialog>("Intro").OnBattleClick();
            Wait(() => DialogManager.Instance.GetDialog<BattleTypeSelectDialog>("BattleTypeSelectDialog") != null);
            DialogManager.Instance.GetDialog<BattleTypeSelectDialog>("BattleTypeSelectDialog").OnQuickBattleClicked();
            Check(Wait(() => StateType == BaseState.StateType.BATTLE_MENU), "battle menu");
            BattleMenuDialog menu = DialogManager.Instance.GetDialog<BattleMenuDialog>("BattleMenuDialog");
            ((QuickBattleMenu)menu.QuickBattle).OnlineRandomOpponentClicked();
            SelectBladeToLounge();
        }

        static void SelectBladeToLounge()
        {
            Check(Wait(() => StateType == BaseState.StateType.SELECT_BLADE), "blade select");
            int frames = 0;
            Wait(() => ++frames > 2);
            DialogManager.Instance.GetDialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
            Check(Wait(() => StateType == BaseState.StateType.BATTLE_MENU
                && BattleMenuModel.Instance.Menu == BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE), "lounge");
        }

        /// <summary>Waits for the first round's results; the winning blade's id (0 the host's).</summary>
        static int BattleToResults()
        {
            Check(Wait(() => StateType == BaseState.StateType.BATTLEINTRO), "battle intro");
            Check(Wait(() => StateType == BaseState.StateType.RESULTS, 60), "results");
            return WinnerId(MatchManager.Instance.GetRoundWinner());
        }

        /// <summary>Plays the next rounds to the match results; the match winner's blade id.</summary>
        static int MatchToResults()
        {
            Check(Wait(() => DialogManager.Instance.GetDialog<MatchResultsDialog>("MatchResultsDialog") != null, 60), "match results");
            return WinnerId(MatchManager.Instance.GetMatchWinner());
        }

        static int WinnerId(int winner)
        {
            return (winner == 1 ? BladeManager.Instance.GetLocalBlade() : BladeManager.Instance.GetRemoteBlade()).Id;
        }

        /// <summary>Types the code into the code screen and taps enter (shown once the code is valid).</summary>
        static bool EnterCode(string code)
        {
            DialogManager.Instance.Show("MultiplayerCodeDialog");
            MultiplayerCodeDialog dialog = DialogManager.Instance.GetDialog<MultiplayerCodeDialog>("MultiplayerCodeDialog");
            dialog.OnClickField();
            dialog.GetComponentInChildren<UnityEngine.UI.InputField>(true).text = code;
            int frames = 0;
            Wait(() => ++frames > 2);
            GameObject enter = (GameObject)typeof(MultiplayerCodeDialog).GetField("enterButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog);
            if (!enter.activeSelf)
                return false;
            dialog.OnEnterClick();
            return true;
        }

        sealed class SecondInstance : IDisposable
        {
            readonly Process mProcess;
            readonly List<string> mLines = new List<string>();

            public SecondInstance(string mode)
            {
                ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
                start.ArgumentList.Add(typeof(MultiplayerTests).Assembly.Location);
                start.ArgumentList.Add(mode);
                string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dataPath);
                start.Environment["GAME_DATA_PATH"] = dataPath;
                mProcess = Process.Start(start);
                mProcess.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (mLines) mLines.Add(e.Data); };
                mProcess.BeginOutputReadLine();
            }

            /// <summary>The first line it printed that starts with prefix, null while none.</summary>
            public string Line(string prefix)
            {
                lock (mLines)
                    return mLines.Find(line => line.StartsWith(prefix, StringComparison.Ordinal));
            }

            public void Dispose()
            {
                if (!mProcess.HasExited)
                    mProcess.Kill();
                mProcess.WaitForExit();
                mProcess.Dispose();
            }
        }

        [Fact]
        public void TwoPlayersMeetAtRandomBattleAndPlayTheMatchToTheSameWinner()
        {
            using (GameRun game = new GameRun())
            using (SecondInstance other = new SecondInstance("random"))
            {
                Register(1, 2);
                Assert.True(Wait(() => other.Line("LOUNGE") != null, 60));
                ToRandomLounge();
                int winner = BattleToResults();
                Assert.True(Wait(() => other.Line("WINNER") != null));
                Assert.Equal("WINNER " + winner, other.Line("WINNER"));
                int matchWinner = MatchToResults();
                Assert.True(Wait(() => other.Line("MATCH") != null));
                Assert.Equal("MATCH " + matchWinner, other.Line("MATCH"));
            }
        }

        [Fact]
        public void ASecondPlayerJoinsAHostedGameByItsShortCode()
        {
            using (GameRun game = new GameRun())
            using (SecondInstance host = new SecondInstance("host"))
            {
                Assert.True(Wait(() => host.Line("CODE") != null, 60));
                string code = host.Line("CODE").Substring(5);
                EnterCode(code.ToLowerInvariant());
                Assert.True(Wait(() => NetworkConnectionManager.Instance.IsClient() && host.Line("JOINED") != null));
                Assert.Equal("JOINED True 1", host.Line("JOINED"));
            }
        }

        [Fact]
        public void ASecondPlayerJoinsAGameListedOnTheJoinScreen()
        {
            using (GameRun game = new GameRun())
            using (SecondInstance host = new SecondInstance("host"))
            {
                Assert.True(Wait(() => host.Line("CODE") != null, 60));
                string code = host.Line("CODE").Substring(5);
                DialogManager.Instance.Show("JoinGameDialog");
                JoinGameDialog join = DialogManager.Instance.GetDialog<JoinGameDialog>("JoinGameDialog");
                UnityEngine.UI.Button listed = null;
                Assert.True(Wait(() => (listed = Array.Find(join.GameList.GetComponentsInChildren<UnityEngine.UI.Button>(), b => b.GetComponentInChildren<UnityEngine.UI.Text>().text.EndsWith(":" + code))) != null));
                listed.onClick.Invoke();
                join.JoinGameButtonPressed();
                Assert.True(Wait(() => NetworkConnectionManager.Instance.IsClient() && host.Line("JOINED") != null));
                Assert.Equal("JOINED True 1", host.Line("JOINED"));
            }
        }

        [Theory]
        [InlineData("EAAAAAA")] // the first character carries two bits only: A to D
        [InlineData("AB0CDEF")] // 0, 1, I and O are not in the code alphabet
        [InlineData("ABCDEF")]
        public void AnInvalidCodeIsRefused(string code)
        {
            using (GameRun game = new GameRun())
            {
                Assert.False(EnterCode(code));
                Assert.Equal(string.Empty, NetworkUtility.GetIPAddressFromShortGameId(code));
                Assert.False(NetworkConnectionManager.Instance.IsMultiplayer());
            }
        }

        [Fact]
        public void ACodeNobodyHostsEndsTheJoin()
        {
            using (GameRun game = new GameRun())
            {
                System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                free.Start();
                int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                string code = NetworkUtility.GetShortGameId("127.0.0.1:" + port);
                Assert.Equal("127.0.0.1:" + port, NetworkUtility.GetIPAddressFromShortGameId(code));
                Assert.True(EnterCode(code));
                Assert.True(NetworkConnectionManager.Instance.IsMultiplayer());
                Assert.True(Wait(() => !NetworkConnectionManager.Instance.IsMultiplayer(), 10));
                Assert.Equal(0, NetworkConnectionManager.Instance.GetNumberActiveConnections());
            }
        }

        [Fact]
        public void AFriendAcceptsABattleRequestAndBothReachTheSameWinner()
        {
            using (GameRun game = new GameRun())
            using (SecondInstance friend = new SecondInstance("friend"))
            {
                Register(1, 2);
                Check(Wait(() => ChatServer.Instance.CurrentState == ChatServer.State.Online), "online");
                Assert.True(Wait(() => friend.Line("NAME") != null, 60));
                // The friend's battle button (FriendDetailsPanel.Battle).
                BattleMenuModel.Instance.FriendUsername = friend.Line("NAME").Substring(5);
                BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_HOST;
                game.State.NextState(BaseState.StateType.SELECT_BLADE, -1);
                SelectBladeToLounge();
                int winner = BattleToResults();
                Assert.True(Wait(() => friend.Line("WINNER") != null));
                Assert.Equal("WINNER " + winner, friend.Line("WINNER"));
            }
        }
    }
}
