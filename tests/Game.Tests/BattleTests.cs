/*
 * Drives a game through its battle flows and checks the managers' state afterwards: a full match
 * against a custom opponent through to its results, the arena chosen in single-player setup, which
 * blade wins a burst round, AI special scenarios started straight through AIBrain, the match-over
 * rules on a bare MatchManager, and the level-difference damage modifier. Each test that needs the
 * game builds its own GameRun in a using block, so it is disposed when the test ends. Progress
 * comes from Frames and RunUntil, and the tests wait on StateType changes within a frame budget.
 * Local helpers start an instant battle, play the spirit bar, and read AIBrain's current scenario
 * by reflection.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        [Fact]
        public void ABattleAgainstTheAIRunsFromTheIntroToTheResults()
        {
            using (GameRun game = new GameRun())
            {
                // Earlier matches left the player's parts 40 short of level 2, so any result levels them.
                BladeDescription blade = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
                // The same three part ids are used again after the results, where each must have
                // reached level 2.
                BladePartId[] parts = { blade.Top, blade.Middle, blade.Bottom };
                foreach (BladePartId part in parts)
                {
                    PlayerSaveDataManager.Instance.AddBladePartExp(part, 60);
                }
                // The coin total before the match, so the saved total can later be checked against
                // it plus the match's Coins and BonusCoins.
                int coins = PlayerSaveDataManager.Instance.GetNumPoints();

                ChooseOpponentDialog opponent = BattleDriver.OpenCustomOpponent(game);
                // NextTop and NextBottom move the opponent off its default top and bottom, so the
                // checks after blade select show that the chosen parts were carried into the
                // battle.
                opponent.NextTop();
                opponent.NextBottom();
                opponent.Play();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.SELECT_BLADE, 100));
                // Read after Play, so it holds the description the opponent screen settled on.
                BladeDescription chosen = BattleMenuModel.Instance.OpponentBladeDescription;
                game.Dialog<BladeSelectDialog>("BladeSelectDialog").OnSelectBlade();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLEINTRO, 100));
                Assert.Equal(chosen.Top, BladeManager.Instance.GetRemoteBlade().Top.GetBladePartId());
                Assert.Equal(chosen.Bottom, BladeManager.Instance.GetRemoteBlade().Bottom.GetBladePartId());

                // FightMatch triggers the spirit only while GetSpiritUsage is 0, so over all
                // rounds it is used exactly once.
                BattleDriver.FightMatch(game);
                Assert.Equal(1, MatchManager.Instance.GetSpiritUsage());

                MatchResultsDialog results = null;
                Assert.True(game.RunUntil(() => (results = game.Dialog<MatchResultsDialog>("MatchResultsDialog")) != null, 1000));
                // Every level-up screen must be dismissed with OnContinueClick before
                // resultsScreen can report IsComplete. The count should be 3, one screen for each
                // part.
                int levelUps = 0;
                Assert.True(game.RunUntil(() =>
                {
                    if (results.levelUpScreen.IsOpen) { levelUps++; results.levelUpScreen.OnContinueClick(); }
                    return results.resultsScreen.IsComplete;
                }, 1000));

                MatchResultModel model = MatchResultModel.Instance;
                Assert.True(model.Coins > 0);
                // The saved points must equal the starting coins plus both of the match's coin
                // amounts.
                Assert.Equal(coins + model.Coins + model.BonusCoins, PlayerSaveDataManager.Instance.GetNumPoints());
                Assert.Equal(3, levelUps);
                foreach (BladePartId part in parts)
                {
                    Assert.Equal(2, PlayerSaveDataManager.Instance.GetBladePartLevel(part));
                }
                results.Continue();
                // Continuing from the results of this mode leads back to CHOOSEBLADE.
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEBLADE, 100));
            }
        }

        [Fact]
        public void TheArenaChosenForASinglePlayerMatchIsTheBattleArena()
        {
            using (GameRun game = new GameRun())
            {
                // A second arena, as the store would unlock it.
                foreach (ArenaDesc arena in ArenaManager.Instance.GetArenaDescs())
                {
                    PlayerSaveDataManager.Instance.UnlockArena(arena.Id);
                }
                // The locker leads to CHOOSEBLADE, and Play there opens the single-player setup
                // where the arena is picked.
                game.Dialog<IntroDialog>("Intro").OnBeyLockerClick();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEBLADE, 100));
                ((ChooseBladesState)game.State).Play();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.SINGLEPLAYERSETUP, 100));
                SinglePlayerDialog setup = game.Dialog<SinglePlayerDialog>("SinglePlayerDialog");
                // The setup is given a few frames to settle before the current arena is read as
                // the baseline.
                game.Frames(5);
                int before = ArenaManager.Instance.GetCurrentArenaId();
                setup.NextArena();
                // The new arena's name shows as soon as it is chosen.
                game.Frames(2);
                // The true argument lets the search find the CanvasGroup even while it is
                // inactive. An alpha of 1 means the name is fully shown.
                Assert.Equal(1f, setup.GetComponentInChildren<SinglePlayerArenaSelect>().GetComponentInChildren<CanvasGroup>(true).alpha);
                // RandomOpponent starts the battle, so the arena chosen here is the one the intro
                // loads.
                setup.RandomOpponent();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLEINTRO, 100));
                int chosen = ArenaManager.Instance.GetCurrentArenaId();
                Assert.NotEqual(before, chosen);
                Assert.NotNull(BladeManager.Instance.GetRemoteBlade());
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.LAUNCH, 1000));
                // The id must still match at LAUNCH and must also be saved as the player's
                // CurrentArena.
                Assert.Equal(chosen, ArenaManager.Instance.GetCurrentArenaId());
                Assert.Equal(chosen, PlayerSaveDataManager.Instance.CurrentArena);
            }
        }

        /// <summary>
        /// The blade in the other slot wins the round: a burst in slot 1 gives winner 1, and a
        /// burst in slot 0 gives winner 2.
        /// </summary>
        [Theory]
        [InlineData(1, 1)]
        [InlineData(0, 2)]
        public void TheBladeThatBurstsLosesTheRound(int burstingSlot, int winner)
        {
            using (GameRun game = new GameRun())
            {
                StartInstantBattle(game);
                // Ten frames of ordinary battle with no round result show that any result that
                // follows comes from the burst.
                game.Frames(10);
                Assert.False(MatchManager.Instance.HasRoundResult());

                BladeManager.Instance.GetBladeById(burstingSlot).SetToExploding();
                // A single frame is enough for the explosion to be recorded as a burst win.
                game.Frames(1);
                Assert.Equal(winner, MatchManager.Instance.GetRoundWinner());
                Assert.True(MatchManager.Instance.GetBurst());
            }
        }

        [Fact]
        public void AMoveStartedWhileAnotherIsInItsSetupStopsThatOneCleanly()
        {
            using (GameRun game = new GameRun())
            {
                // Each run below starts while the spirit attack's NEPTUNE scenario is already
                // under way.
                UseTheSpiritInAnInstantBattle(game);
                // Each special starts while the one before it is still in its setup, which stops that one early.
                for (AIScenario.AIScenarioType type = AIScenario.AIScenarioType.KERBEUS; type < AIScenario.AIScenarioType.NUMSCENARIOS; type++)
                {
                    // The local blade attacks and the remote blade is the target, one type after
                    // another up to NUMSCENARIOS. The test has no assertion and passes as long as
                    // nothing throws.
                    AIBrain.Instance.RunAIScenario(type, BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade());
                }
                // StopMatch ends whatever scenario is still running.
                AIBrain.Instance.StopMatch();
            }
        }

        [Theory]
        [InlineData(AIScenario.AIScenarioType.KERBEUS)]
        [InlineData(AIScenario.AIScenarioType.RAGNARUK)]
        [InlineData(AIScenario.AIScenarioType.HORUSOOD)]
        public void ASpecialThatFiresAtTheDefenderKeepsItsSetupWhileTheShotFlies(AIScenario.AIScenarioType type)
        {
            using (GameRun game = new GameRun())
            {
                UseTheSpiritInAnInstantBattle(game);
                // Two frames later each of these specials must have a projectile aimed at the
                // remote blade's Id while its scenario reports that setup is not done.
                AIBrain.Instance.RunAIScenario(type, BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade());
                game.Frames(2);
                Assert.True(ProjectileManager.Instance.DoesProjectileWithTargetExist(BladeManager.Instance.GetRemoteBlade().Id));
                Assert.False(CurrentScenario().IsSetupDone());
            }
        }

        [Fact]
        public void AnExposedBladeStaysExposedWhileItIsCharged()
        {
            using (GameRun game = new GameRun())
            {
                StartInstantBattle(game);
                SelroTor remote = BladeManager.Instance.GetRemoteBlade();
                AIBrain.Instance.RunAIScenario(AIScenario.AIScenarioType.ATTACKVULNERABLE, BladeManager.Instance.GetLocalBlade(), remote);
                AIScenario scenario = CurrentScenario();
                // The scenario is captured before waiting because CurrentScenario reads a field
                // that may change later. Two more frames after setup finishes, the remote blade's
                // movement must be VULNERABLE.
                Assert.True(game.RunUntil(() => scenario.IsSetupDone(), 300));
                game.Frames(2);
                Assert.Equal(BaseMovement.MovementType.VULNERABLE, remote.MoveComponent.GetMovementType());
            }
        }

        static AIScenario CurrentScenario()
        {
            // Reads AIBrain's private mCurrentScenario field by name. If the field is renamed,
            // GetField returns null and the GetValue call throws a NullReferenceException.
            return (AIScenario)typeof(AIBrain).GetField("mCurrentScenario", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AIBrain.Instance);
        }

        static void StartInstantBattle(GameRun game)
        {
            game.Dialog<IntroDialog>("Intro").OnInstantBattleClick();
            // An instant battle goes straight from the title screen to BATTLE.
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE, 300));
        }

        // The player's spirit attack in an instant battle, up to the start of its move.
        static void UseTheSpiritInAnInstantBattle(GameRun game)
        {
            StartInstantBattle(game);
            Assert.True(game.RunUntil(() => AIBrain.Instance.IsSpiritAbiltyUsable(), 3000));
            BattleDriver.PlaySpiritBar(game);
            Assert.True(game.RunUntil(() => AIBrain.Instance.GetCurrentScenarioType() == AIScenario.AIScenarioType.NEPTUNE, 1000));
        }

        [Fact]
        public void AMatchEndsWhenABladeHasTheWinningRounds()
        {
            // A bare MatchManager outside any GameRun. Round 1 goes to 2 by burst and round 2 to
            // 1, so at one win each the match is not over and GetMatchWinner gives 0. Round 3
            // gives 1 a second win, which ends the match. Only that round counts as a burst win
            // for 1.
            MatchManager match = new MatchManager();
            match.NewMatch();
            match.NewRound();
            match.SetRoundResult(2, true);
            match.SetRoundResult(1, false); // a round has one result
            match.NewRound();
            match.SetRoundResult(1, false);
            Assert.False(match.MatchIsOver());
            Assert.Equal(0, match.GetMatchWinner());
            match.NewRound();
            match.SetRoundResult(1, true);
            Assert.True(match.MatchIsOver());
            Assert.Equal(1, match.GetMatchWinner());
            Assert.Equal(1, match.GetPlayer1BurstWins());
        }

        [Theory]
        [InlineData(5, 1, true)]
        [InlineData(1, 5, false)]
        public void AHigherLevelBladeHitsHarder(int localLevel, int remoteLevel, bool harder)
        {
            using (GameRun game = new GameRun())
            {
                // The same random blade is created in slots 0 and 1 through CREATE_BLADE messages,
                // with all three part levels set per side, so the level is the only difference
                // between them.
                BladeManager.Instance.ClearBlades();
                BladeDescription blade = BladeManager.Instance.GetRandomBlade(1);
                NetworkMessageManager.Instance.SendMessage(NetworkMessageType.CREATE_BLADE, new CreateBladeMessage(0, blade.Top, blade.Middle, blade.Bottom, localLevel, localLevel, localLevel));
                NetworkMessageManager.Instance.SendMessage(NetworkMessageType.CREATE_BLADE, new CreateBladeMessage(1, blade.Top, blade.Middle, blade.Bottom, remoteLevel, remoteLevel, remoteLevel));

                float modifier = AIBrain.Instance.GetLevelDiffDamageModifier(BladeManager.Instance.GetLocalBlade());
                Assert.Equal(harder, modifier > 1f);
                // The two modifiers must add up to 2 to three decimal places, so one side's gain
                // matches the other's loss. For example, 1.2 for the local blade goes with 0.8 for
                // the remote one.
                Assert.Equal(2f, modifier + AIBrain.Instance.GetLevelDiffDamageModifier(BladeManager.Instance.GetRemoteBlade()), 3);
            }
        }
    }
}
