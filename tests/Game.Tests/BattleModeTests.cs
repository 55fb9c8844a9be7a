/*
 * Walks each battle mode from the intro's battle button through its menus, blade selection and
 * launch. Dialogs are called directly, and GameRun advances frames until a state or flag appears.
 * Shared helpers open the quick battle menu, select a blade, wait for launch, settle a round by
 * draining the loser's hit points, and open the challenge list. The tests chain these helpers to
 * cover exhibitions, recent opponents across a restart on the same data path, challenges,
 * training, and a two-connection head-to-head on one machine. A final theory checks challenge
 * restrictions on a bare model with no game at all.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>The battle modes of the battle menu, each from the intro's battle button on.</summary>
    public class BattleModeTests
    {
        static BattleMenuDialog OpenQuickBattle(GameRun game)
        {
            // Two frames pass between the battle click and the battle type dialog's use. The menu
            // dialog is fetched only once the state is BATTLE_MENU.
            game.Dialog<IntroDialog>("Intro").OnBattleClick();
            game.Frames(2);
            game.Dialog<BattleTypeSelectDialog>("BattleTypeSelectDialog").OnQuickBattleClicked();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU, 100));
            return game.Dialog<BattleMenuDialog>("BattleMenuDialog");
        }

        static void SelectBlade(GameRun game)
        {
            // The blade dialog gets two frames after SELECT_BLADE, then selects whichever blade it
            // currently shows.
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.SELECT_BLADE, 100));
            game.Frames(2);
            game.Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
        }

        static void RunToLaunch(GameRun game)
        {
            // Reaching LAUNCH must leave both a local and a remote blade in place; callers come
            // here after each selection and between rounds.
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.LAUNCH, 1000));
            Assert.NotNull(BladeManager.Instance.GetLocalBlade());
            Assert.NotNull(BladeManager.Instance.GetRemoteBlade());
        }

        // The rip as the player starts it; then the round goes to winner (1 the player, 2 the
        // opponent) once the other blade's spin is spent.
        static void FightRound(GameRun game, int winner)
        {
            RipMiniGame rip = null;
            // The ContainsKey check runs first, so the dialog is fetched only once it is
            // registered. The rip is readied only while GetReady shows and the round prompt has
            // gone.
            Assert.True(game.RunUntil(() => DialogManager.Instance.mActiveDialogs.ContainsKey("RipMiniGame") && (rip = game.Dialog<RipMiniGame>("RipMiniGame")).GetReady.activeSelf && !rip.RoundPrompt.activeSelf, 1000));
            rip.Ready();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE, 1000));
            // The loser is the remote blade when the player (1) is to win; otherwise it is the
            // local blade.
            SelroTor loser = winner == 1 ? BladeManager.Instance.GetRemoteBlade() : BladeManager.Instance.GetLocalBlade();
            Assert.True(game.RunUntil(() =>
            {
                // Hit points are set to -1 on every poll until RESULTS, not only once, and the
                // recorded round winner must then equal the one asked for.
                loser.Attributes.SetHitPoints(-1f);
                return game.StateType == BaseState.StateType.RESULTS;
            }, 1000));
            Assert.Equal(winner, MatchManager.Instance.GetRoundWinner());
        }

        static ChallengesMenu OpenChallenges(GameRun game)
        {
            BattleMenuDialog menu = OpenQuickBattle(game);
            ((QuickBattleMenu)menu.QuickBattle).OfflineChallengesClicked();
            // The challenges panel is cast from the menu and waited on until its container is
            // active, so callers can look up panels straight away.
            ChallengesMenu challenges = (ChallengesMenu)menu.Challenges;
            Assert.True(game.RunUntil(() => challenges.ChallengesContainer.gameObject.activeSelf, 100));
            return challenges;
        }

        static TournamentPanel ChallengePanel(ChallengesMenu menu, int id)
        {
            // Inactive panels are included, and the first with the given tournament id is used;
            // First throws when none has it.
            return menu.ChallengesContainer.GetComponentsInChildren<TournamentPanel>(true).First(p => p.GetTournament().id == id);
        }

        static string TopOf(BladeDescription blade)
        {
            // Blades are compared by the name of their top part, looked up from the description's
            // Top id.
            return BladeManager.Instance.GetBladeTop(blade.Top).name;
        }

        // The lesson for the type chosen (a defense blade beside the attack starter), then the battle.
        static void StartTraining(GameRun game)
        {
            // Configurations 1 to 4 that exist become descriptions, and the first of defense type
            // is taken; First throws if none of them defends.
            BladeDescription defense = Enumerable.Range(1, 4).Select(id => BladeManager.Instance.GetBladeConfiguration(id)).Where(c => c != null)
                .Select(c => new BladeDescription(c.GetTopPartId(), c.GetMiddlePartId(), c.GetBottomPartId(), 1, 1, 1))
                .First(d => d.GetBladeType() == Ability.AbilityType.DEFEND);
            // The defense blade is added before the menus open, so the defense lesson has a blade
            // of its type to select.
            PlayerSaveDataManager.Instance.AddBlade(defense);
            BattleMenuDialog menu = OpenQuickBattle(game);
            ((QuickBattleMenu)menu.QuickBattle).OfflineTrainingClicked();
            ((TrainingMenu)menu.Training).DefensePanel.StartClicked();
            SelectBlade(game);
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.TRAINING, 100));
            Assert.Equal(Ability.AbilityType.DEFEND, TrainingState.CurrentType);
            // The current slot's top must be the defense blade's, showing that training switched
            // away from the attack starter.
            Assert.Equal(TopOf(defense), BladeManager.Instance.GetBladeTop(PlayerSaveDataManager.Instance.GetBladeSlot(PlayerSaveDataManager.Instance.CurrentBlade).mTop).name);
            TrainingDialog dialog = game.Dialog<TrainingDialog>("TrainingDialog");
            Assert.True(dialog.Slide1.activeSelf);
            // Three Continue calls page from Slide1 to the TryIt slide; the fourth starts the
            // battle.
            for (int i = 0; i < 3; i++)
            {
                dialog.Continue();
            }
            Assert.True(dialog.TryIt.activeSelf);
            dialog.Continue();
            RunToLaunch(game);
        }

        // Battle League's page leads to head-to-head, the VELDAREX formats and the leagues; Back returns to it.
        [Fact]
        public void TheBattleLeaguePageLeadsToHeadToHeadVeldarexAndTheLeagues()
        {
            using (GameRun game = new GameRun())
            {
                game.Dialog<IntroDialog>("Intro").OnBattleClick();
                game.Frames(2);
                game.Dialog<BattleTypeSelectDialog>("BattleTypeSelectDialog").OnBattleLeagueClicked();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU, 100));
                BattleMenuDialog menu = game.Dialog<BattleMenuDialog>("BattleMenuDialog");
                BattleLeagueMenu main = (BattleLeagueMenu)menu.Main;
                QuickNavigation back = menu.GetComponentInChildren<QuickNavigation>();
                // Head-to-head and VELDAREX are panels of the same dialog, each shown with the
                // main page hidden, and the QuickNavigation back button restores the main page.
                main.HeadToHeadClicked();
                Assert.True(menu.HeadToHead.gameObject.activeSelf && !main.gameObject.activeSelf);
                back.OnBackClick();
                Assert.True(main.gameObject.activeSelf && !menu.HeadToHead.gameObject.activeSelf);
                main.VELDAREXClicked();
                Assert.True(menu.VELDAREX.gameObject.activeSelf && !main.gameObject.activeSelf);
                back.OnBackClick();
                Assert.True(main.gameObject.activeSelf && !menu.VELDAREX.gameObject.activeSelf);
                // Leagues leaves the menu for the BATTLE_LEAGUE state. GoBack must return to
                // BATTLE_MENU with the model reset to MENU_MAIN and the main page visible.
                main.LeaguesClicked();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_LEAGUE, 100));
                BattleLeagueDialog leagues = game.Dialog<BattleLeagueDialog>("LeagueDialog");
                Assert.True(game.RunUntil(() => leagues.gameObject.activeSelf, 100));
                leagues.GoBack();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU, 100));
                Assert.Equal(BattleMenuModel.MenuType.MENU_MAIN, BattleMenuModel.Instance.Menu);
                Assert.True(game.Dialog<BattleMenuDialog>("BattleMenuDialog").Main.gameObject.activeSelf);
            }
        }

        [Fact]
        public void QuickBattleAgainstARandomOpponentReachesTheLaunch()
        {
            using (GameRun game = new GameRun())
            {
                BattleMenuDialog menu = OpenQuickBattle(game);
                // Quick battle sets the model's menu type and shows its panel before any mode is
                // picked.
                Assert.Equal(BattleMenuModel.MenuType.MENU_QUICK_BATTLE, BattleMenuModel.Instance.Menu);
                Assert.True(menu.QuickBattle.gameObject.activeSelf);
                ((QuickBattleMenu)menu.QuickBattle).OfflineExhibitionClicked();
                ((ExhibitionMenu)menu.Exhibition).RandomOpponentClick();
                SelectBlade(game);
                RunToLaunch(game);
                Assert.Equal(BattleMenuModel.BattleMode.EXHIBITION_RANDOM, BattleMenuModel.Instance.Mode);
                // The launched remote blade must wear the top the model chose for the random
                // opponent.
                Assert.Equal(TopOf(BattleMenuModel.Instance.OpponentBladeDescription), BladeManager.Instance.GetRemoteBlade().Top.name);
            }
        }

        [Fact]
        public void ExhibitionAgainstAChosenOpponentFightsThatOpponent()
        {
            using (GameRun game = new GameRun())
            {
                BattleMenuDialog menu = OpenQuickBattle(game);
                ((QuickBattleMenu)menu.QuickBattle).OfflineExhibitionClicked();
                ((ExhibitionMenu)menu.Exhibition).CustomOpponentClick();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEOPPONENT, 100));
                // Five frames let the choose-opponent dialog settle. The top is read from the
                // state after NextTop, so the launch must use the changed top and not the first
                // one shown.
                game.Frames(5);
                ChooseOpponentDialog choose = game.Dialog<ChooseOpponentDialog>("ChooseOpponentDialog");
                choose.NextTop();
                string top = ((ChooseOpponentState)game.State).GetChooseBlade().GetCurrentTop().name;
                choose.Play();
                SelectBlade(game);
                RunToLaunch(game);
                Assert.Equal(BattleMenuModel.BattleMode.EXHIBITION_CUSTOM, BattleMenuModel.Instance.Mode);
                Assert.Equal(top, BladeManager.Instance.GetRemoteBlade().Top.name);
            }
        }

        // A won and a lost match are kept in the blade's history: the blade room counts them and,
        // after a restart, Recent Opponent lists both and rematches the last opponent.
        [Fact]
        public void RecentOpponentListsThePlayedMatchesAndRematchesOne()
        {
            string data;
            BladePartId[] opponents = new BladePartId[2];
            using (GameRun game = new GameRun())
            {
                // The data path is kept so the second run loads the history this run saved.
                data = game.DataPath;
                BattleMenuDialog menu = OpenQuickBattle(game);
                ((QuickBattleMenu)menu.QuickBattle).OfflineExhibitionClicked();
                ((ExhibitionMenu)menu.Exhibition).RandomOpponentClick();
                SelectBlade(game);
                // Match 0 is won 2-0 by the player and match 1 lost 0-2, each as two FightRound
                // calls; opponents records each match's remote top.
                for (int match = 0; match < 2; match++)
                {
                    RunToLaunch(game);
                    opponents[match] = BladeManager.Instance.GetRemoteBlade().Top.GetBladePartId();
                    FightRound(game, match + 1);
                    RunToLaunch(game);
                    FightRound(game, match + 1);
                    MatchResultsDialog results = null;
                    Assert.True(game.RunUntil(() => (results = game.Dialog<MatchResultsDialog>("MatchResultsDialog")) != null, 1000));
                    results.Continue();
                    Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEBLADE, 100));
                    // After the first match, Play in CHOOSEBLADE leads through single player setup
                    // to a new random opponent. After the second match the run stays on the blade
                    // screen to read its history panel.
                    if (match == 0)
                    {
                        ((ChooseBladesState)game.State).Play();
                        Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.SINGLEPLAYERSETUP, 100));
                        game.Dialog<SinglePlayerDialog>("SinglePlayerDialog").RandomOpponent();
                    }
                }
                game.Frames(5);
                BladeRoomHistoryPanelController panel = game.Dialog<ChooseBladeDialog>("ChooseBladeDialog").GetComponentInChildren<BladeRoomHistoryPanelController>(true);
                // Battles, wins and losses read 2, 1 and 1 from one won and one lost match.
                Assert.Equal(new[] { "2", "1", "1" }, new[] { panel.BattlesText.text, panel.WinsText.text, panel.LossesText.text });
            }
            using (GameRun game = new GameRun(data))
            {
                BattleMenuDialog menu = OpenQuickBattle(game);
                ((QuickBattleMenu)menu.QuickBattle).OfflineExhibitionClicked();
                ((ExhibitionMenu)menu.Exhibition).RecentOpponentClick();
                game.Frames(2);
                BattleHistoryResult[] rows = game.Dialog<BattleHistoryDialog>("BattleHistory").GetComponentsInChildren<BattleHistoryResult>();
                // Rows come newest first, the lost second match and then the won first, so the
                // opponents array is read in reverse.
                Assert.Equal(new[] { false, true }, rows.Select(r => r.Win));
                Assert.Equal(new[] { opponents[1], opponents[0] }, rows.Select(r => r.battleData.OpponentTop));
                // The first row shows the last opponent's top part name in upper case.
                Assert.Equal(BladeManager.Instance.GetTopPartName(opponents[1].ObjectName).ToUpper(), rows[0].opponentBladeTopName.text);
                // Rematching from the first row must launch against the second match's opponent.
                rows[0].OnRematchClick();
                SelectBlade(game);
                RunToLaunch(game);
                Assert.Equal(opponents[1], BladeManager.Instance.GetRemoteBlade().Top.GetBladePartId());
            }
        }

        [Fact]
        public void AChallengeIsPaidAndFoughtAsATournamentAgainstItsFirstOpponent()
        {
            using (GameRun game = new GameRun())
            {
                // Coins are read before the challenge, so the entry cost can be checked as the
                // exact drop.
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();
                ChallengesMenu challenges = OpenChallenges(game);
                ChallengePanel(challenges, 1).StartClicked();
                Assert.True(challenges.ConfirmPrompt.gameObject.activeSelf);
                challenges.ConfirmPrompt.Confirm();
                SelectBlade(game);
                // Confirming the entry leads through blade selection to TOURNAMENTPROGRESS before
                // the first launch.
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.TOURNAMENTPROGRESS, 100));
                RunToLaunch(game);
                Tournament challenge = TournamentManager.Instance.GetTournament(1);
                // The match must run under the same Tournament object the manager holds for id 1,
                // against its first opponent.
                Assert.Same(challenge, MatchManager.Instance.GetCurrentTournament());
                Assert.Equal(coins - challenge.entryCost, PlayerSaveDataManager.Instance.GetNumPoints());
                Assert.Equal(TopOf(challenge.GetOpponents()[0]), BladeManager.Instance.GetRemoteBlade().Top.name);
            }
        }

        [Fact]
        public void TrainingStartsAPracticeBattleAfterTheLesson()
        {
            using (GameRun game = new GameRun())
            {
                StartTraining(game);
                Assert.Equal(BattleMenuModel.BattleMode.TRAINING, BattleMenuModel.Instance.Mode);
            }
        }

        // A lost practice battle skips the lesson: straight to "try again", then the battle.
        [Fact]
        public void ALostTrainingBattleComesBackForASecondTry()
        {
            using (GameRun game = new GameRun())
            {
                StartTraining(game);
                // Losing the first practice round brings training back with IsSecondTry set,
                // TryAgain shown and Slide1 hidden, so one Continue goes straight to launch.
                FightRound(game, 2);
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.TRAINING, 1000));
                TrainingDialog dialog = game.Dialog<TrainingDialog>("TrainingDialog");
                Assert.True(((TrainingState)game.State).IsSecondTry());
                Assert.True(dialog.TryAgain.activeSelf);
                Assert.False(dialog.Slide1.activeSelf);
                dialog.Continue();
                RunToLaunch(game);
            }
        }

        [Fact]
        public void AChallengeWonAgainstEveryOpponentIsMarkedComplete()
        {
            using (GameRun game = new GameRun())
            {
                ChallengesMenu challenges = OpenChallenges(game);
                ChallengePanel(challenges, 1).StartClicked();
                challenges.ConfirmPrompt.Confirm();
                SelectBlade(game);
                Tournament challenge = TournamentManager.Instance.GetTournament(1);
                // Each opponent must be beaten k_RoundsToWin times, all by the player. For
                // example, 3 opponents and 2 rounds to win make 6 rounds.
                for (int round = 0; round < challenge.GetOpponents().Length * MatchManager.k_RoundsToWin; round++)
                {
                    RunToLaunch(game);
                    FightRound(game, 1);
                }
                // The last round leads to TOURNAMENTRESULTS with completed set. Continue returns
                // to the challenges menu, where panel 1 now shows its disabler.
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.TOURNAMENTRESULTS, 1000));
                Assert.True(challenge.completed);
                game.Dialog<TournamentResultsDialog>("TournamentResultsDialog").Continue();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU, 1000));
                Assert.Equal(BattleMenuModel.MenuType.MENU_CHALLENGES, BattleMenuModel.Instance.Menu);
                challenges = (ChallengesMenu)game.Dialog<BattleMenuDialog>("BattleMenuDialog").Challenges;
                Assert.True(game.RunUntil(() => challenges.ChallengesContainer.gameObject.activeSelf, 100));
                Assert.True(ChallengePanel(challenges, 1).disabler.activeSelf);
            }
        }

        // The other player is a second connection on this machine: it joins the random game this
        // one hosts, answers with its player info and, once the host's blade comes, sends its own.
        [Fact]
        public void HeadToHeadOnOneDeviceHostsTheOtherPlayerAndLaunchesBothBlades()
        {
            // The second connection lives outside the GameRun, and finally disconnects it along
            // with the game's own connection, so neither stays connected after a failed assertion.
            NetworkConnectionManager other = new NetworkConnectionManager();
            using (GameRun game = new GameRun())
            {
                try
                {
                    // Setting the latest URL alone must bring the game to the battle menu on its
                    // head-to-head page.
                    URLSchemeHandler.LatestURL = "topbattle://multiplayer";
                    Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU, 100));
                    Assert.Equal(BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD, BattleMenuModel.Instance.Menu);
                    ((HeadToHeadMenu)game.Dialog<BattleMenuDialog>("BattleMenuDialog").HeadToHead).RandomOpponentClick();
                    SelectBlade(game);
                    Assert.True(game.RunUntil(() => BattleMenuModel.Instance.Menu == BattleMenuModel.MenuType.MENU_MULTIPLAYER_LOUNGE, 100));
                    // The search for a game to join lasts a second or two of real time before hosting.
                    Assert.True(game.RunUntil(() => { Thread.Sleep(20); return NetworkConnectionManager.Instance.IsServer(); }, 200));

                    BladeDescription otherBlade = BladeManager.Instance.GetRandomBlade(1);
                    bool gotInfo = false, gotBlade = false;
                    // Handlers on the other connection only set flags: gotInfo when player info
                    // arrives under 1300, and gotBlade when the host sends CREATE_BLADE.
                    other.GetMessageManager().RegisterMessageHandler(1300, new PlayerInfoMessage(), m => gotInfo = true);
                    other.GetMessageManager().RegisterMessageHandler(NetworkMessageType.CREATE_BLADE, new CreateBladeMessage(), m => gotBlade = true);
                    other.JoinRandomGame();
                    // Each time the game polls, both sleeps briefly and advances the other
                    // connection one frame, so the two sides progress together; it returns the
                    // condition it was given.
                    Func<bool, bool> both = done => { Thread.Sleep(5); other.Update(GameRun.FrameTime); return done; };
                    Assert.True(game.RunUntil(() => both(other.IsClient() && gotInfo), 300));
                    // The reply reuses this device's player profile with the other blade's parts.
                    // The other side then waits for the host's blade before sending its own
                    // CREATE_BLADE.
                    other.GetMessageManager().SendMessage(1300, new PlayerInfoMessage(PlayerSaveDataManager.Instance.PlayerProfile, 1,
                        otherBlade.Top, otherBlade.Middle, otherBlade.Bottom, 1, 1, 1), false);
                    Assert.True(game.RunUntil(() => both(gotBlade), 600));
                    other.GetMessageManager().SendMessage(NetworkMessageType.CREATE_BLADE, new CreateBladeMessage(1, otherBlade), false);
                    Assert.True(game.RunUntil(() => both(game.StateType == BaseState.StateType.LAUNCH), 1000));
                    Assert.True(MatchManager.Instance.IsMultiplayer());
                    // The remote blade at launch must be the one the other connection sent.
                    Assert.Equal(TopOf(otherBlade), BladeManager.Instance.GetRemoteBlade().Top.name);
                }
                finally
                {
                    other.Disconnect();
                    NetworkConnectionManager.Instance.Disconnect();
                }
            }
        }

        // Entry cost first, then the challenge's blade restriction (the starter blade is an attack type).
        [Theory]
        [InlineData(0, 1, "Funds")]
        [InlineData(1000, 2, "Incompatible")]
        [InlineData(1000, 1, "Confirm")]
        public void AChallengeAsksForItsCostAndACompatibleBlade(int coins, int challengeId, string prompt)
        {
            using (GameRun game = new GameRun())
            {
                // ModifyPoints takes a difference, so adding coins minus the balance leaves
                // exactly coins; with 300 held, a target of 1000 adds 700.
                PlayerSaveDataManager.Instance.ModifyPoints(coins - PlayerSaveDataManager.Instance.GetNumPoints());
                ChallengesMenu challenges = OpenChallenges(game);
                ChallengePanel(challenges, challengeId).StartClicked();
                UnityEngine.GameObject[] prompts = { challenges.InsufficientFundsPrompt.gameObject, challenges.NoCompatibleBladesPrompt.gameObject, challenges.ConfirmPrompt.gameObject };
                // The filter keeps the names whose prompt is active, so the assert requires
                // exactly one active prompt and that it is the expected one.
                Assert.Equal(new[] { prompt }, new[] { "Funds", "Incompatible", "Confirm" }.Where((name, i) => prompts[i].activeSelf));
            }
        }

        /// <summary>
        /// The cases show each restriction deciding by one field: Spirit by the top name against
        /// Falcon, Level by the level against 3, and BladeType by the ability type against DEFEND.
        /// </summary>
        [Theory]
        [InlineData(TournamentManager.RestrictionType.Spirit, 1, Ability.AbilityType.ATTACK, "Falcon", true)]
        [InlineData(TournamentManager.RestrictionType.Spirit, 9, Ability.AbilityType.ATTACK, "Comet", false)]
        [InlineData(TournamentManager.RestrictionType.Level, 3, Ability.AbilityType.ATTACK, "Comet", true)]
        [InlineData(TournamentManager.RestrictionType.Level, 2, Ability.AbilityType.ATTACK, "Falcon", false)]
        [InlineData(TournamentManager.RestrictionType.BladeType, 1, Ability.AbilityType.DEFEND, "Comet", true)]
        [InlineData(TournamentManager.RestrictionType.BladeType, 9, Ability.AbilityType.ATTACK, "Falcon", false)]
        public void AChallengesRestrictionDecidesWhichBladesMayEnter(TournamentManager.RestrictionType restriction, int level, Ability.AbilityType type, string top, bool compatible)
        {
            // A bare model is configured with all three requirements at once, so each case also
            // shows that the requirements of the other restriction types are ignored.
            BattleMenuModel model = new BattleMenuModel();
            model.ChallengeRestrictionType = restriction;
            model.RequiredBlade = "Falcon";
            model.LevelRequirement = 3;
            model.AbilityTypeRequirement = Ability.AbilityType.DEFEND;
            Assert.Equal(compatible, model.CheckCompatibility(level, type, top, null));
        }
    }
}
