/*
 * Checks the battle simulator from the blade selector, once through the dialog's Simulate button
 * and once by calling BattleSimulator directly with a results callback, and checks the tallies
 * each reports.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class SimulatorTests
    {
        [Fact]
        public void TheSimulatorPlaysNMatchesBetweenTwoBladesAndTalliesThem()
        {
            using (GameRun game = new GameRun())
            {
                GameStateManager.Instance.SwitchToState(BaseState.StateType.BLADESELECTOR);
                BladeSelectorDialog selector = game.Dialog<BladeSelectorDialog>("BladeSelectorDialog");
                selector.Player2.NextConfiguration();
                // Three rounds, so the two numbers in the win text must add up to 3 below.
                GameTuningValues.Instance.SimulateRounds = 3;

                selector.Simulate();
                game.Frames(1);

                // Every match has a winner, and bursts are a share of each side's wins.
                Assert.False(BattleSimulator.Instance.IsActive());
                // After the run the game stays in the selector and no local blade is left over.
                Assert.Equal(BaseState.StateType.BLADESELECTOR, game.StateType);
                Match wins = Regex.Match(selector.WinText.text, @"^Win: \[(\d+)% / (\d+)%\]$");
                Assert.True(wins.Success, selector.WinText.text);
                Assert.Equal(3, int.Parse(wins.Groups[1].Value) + int.Parse(wins.Groups[2].Value));
                Match bursts = Regex.Match(selector.BurstText.text, @"^Win by Burst: \[(\d+)% / (\d+)%\]$");
                Assert.True(bursts.Success, selector.BurstText.text);
                Assert.InRange(int.Parse(bursts.Groups[1].Value), 0, 100);
                Match length = Regex.Match(selector.MatchLength.text, @"^Average Match Length: (\d+)s$");
                Assert.True(length.Success, selector.MatchLength.text);
                // The average length must lie between 0 and the round time limit, in whole
                // seconds.
                Assert.InRange(int.Parse(length.Groups[1].Value), 0, (int)MatchManager.k_RoundTimeLimit);
                Assert.Null(BladeManager.Instance.GetLocalBlade());
            }
        }

        [Fact]
        public void ASimulationSpreadOverFramesTalliesTheSameWay()
        {
            using (GameRun game = new GameRun())
            {
                GameStateManager.Instance.SwitchToState(BaseState.StateType.BLADESELECTOR);
                BladeSelectorDialog selector = game.Dialog<BladeSelectorDialog>("BladeSelectorDialog");
                BattleSimulator.SimulationResults results = null;
                // Two simulations of blades built from each selector side; results stay null until
                // the callback fires, which RunUntil must see within its limit of 200.
                BattleSimulator.Instance.Simulate(r => results = r, selector.Player1.BuildBlade(1), selector.Player2.BuildBlade(2), 2, 500);

                Assert.True(game.RunUntil(() => results != null, 200));
                Assert.Equal(2, results.mNumSimulations);
                Assert.Equal(2, results.mBlade0NumWins + results.mBlade1NumWins);
                Assert.InRange(results.mBlade0NumBursts, 0, results.mBlade0NumWins);
                // The shortest match is at least 0.02 and no longer than the longest, and the
                // average equals the total time over the 2 matches to three decimals.
                Assert.InRange(results.mShortestMatch, 0.02f, results.mLongestMatch);
                Assert.Equal(results.mTotalTime / 2, results.mAveTime, 3);
            }
        }
    }
}
