/*
 * Drives achievement flows end to end through GameRun. A seeded start deals the player a
 * battle-related achievement. Matches are then won by burst through the same manager calls the
 * results dialog makes, and the reward is collected from the achievements screen. Achievement
 * progress is compared before and after a second run that reuses the first run's data path. A
 * theory pins the point thresholds for blader levels and the arena they unlock.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AchievementTests
    {
        // A new player whose three achievements (dealt at random) include one that winning battles
        // by burst completes; the dice are seeded so the deal is the same on every run.
        static GameRun StartWithBattleAchievement(out BaseAchievement target)
        {
            // Seeds are tried from 1 upward. A deal holding a matching achievement ends the
            // search. Seed 20 ends it regardless and returns with target null, so the caller's
            // Assert.NotNull fails instead of looping forever.
            for (int seed = 1; ; seed++)
            {
                GameRun game = new GameRun(null, false);
                // The seed is set after the GameRun exists and before Main is added, so the deal
                // checked after the first frame draws from it.
                Random.InitState(seed);
                new GameObject("Main").AddComponent<Main>();
                game.Frames(1);
                target = AchievementManager.Instance.ActiveAchievements.FirstOrDefault(a => a is WinPracticeBattleAchievement || a is BurstOpponentAchievement);
                if (target != null || seed == 20)
                {
                    return game;
                }
                // A run whose deal has no matching achievement is disposed before the next seed
                // builds a fresh one.
                game.Dispose();
            }
        }

        // What MatchResultsDialog reports of a match the player won 2-0, both rounds by burst.
        static void WinMatchByBurst()
        {
            // Two rounds, both given to player 1 with the flag set, make a 2-0 match.
            // BurstOpponent is then called once per burst win the match manager counted.
            MatchManager.Instance.NewMatch();
            for (int round = 0; round < 2; round++)
            {
                MatchManager.Instance.NewRound();
                MatchManager.Instance.SetRoundResult(1, true);
            }
            for (int i = 0; i < MatchManager.Instance.GetPlayer1BurstWins(); i++)
            {
                AchievementManager.Instance.BurstOpponent(BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade());
            }
            // The winner is compared with 1, the local player, so CompleteMatch is told whether
            // the player won.
            AchievementManager.Instance.CompleteMatch(BladeManager.Instance.GetLocalBlade(), BladeManager.Instance.GetRemoteBlade(), MatchManager.Instance.GetMatchWinner() == 1);
            // and saves as the dialog closes
            PlayerSaveDataManager.Instance.SavePlayerData(true);
        }

        [Fact]
        public void WinningBattlesCompletesAnAchievementWhoseRewardLevelsTheBladerUp()
        {
            BaseAchievement target;
            using (GameRun game = StartWithBattleAchievement(out target))
            {
                Assert.NotNull(target);
                // Matches are played until the target completes, bounded at five, so an
                // achievement that never completes fails at the UnCollected assertion instead of
                // looping.
                for (int i = 0; i < 5 && !target.IsComplete; i++)
                {
                    WinMatchByBurst();
                }
                Assert.True(target.UnCollected);
                string shown = game.Dialog<AchievementCompleteDialog>("AchievementCompleteDialog").DescriptionText.text;
                // The completion dialog shows a single description. It only has to match some
                // uncollected achievement among the active ones plus the weekly one, since more
                // than one may have completed.
                Assert.Contains(shown, AchievementManager.Instance.ActiveAchievements.Concat(new[] { AchievementManager.Instance.WeeklyAchievement }).Where(a => a.UnCollected).Select(a => a.GetDescription()));

                game.Dialog<IntroDialog>("Intro").OnAchievementsClick();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.ACHIEVEMENTS));
                AchievementsDialog dialog = game.Dialog<AchievementsDialog>("AchievementsDialog");
                // Panels are searched only after the dialog stops animating, and exactly one must
                // be bound to the target.
                game.RunUntil(() => !dialog.Animating);
                StandardAchievementPanel panel = dialog.StandardAchievementContainer.GetComponentsInChildren<StandardAchievementPanel>().Single(p => p.Achievement == target);
                // The reward takes the blader to level 3, which unlocks an arena.
                int start = 750 - target.Reward;
                // Points start so that adding the reward lands exactly on 750, the level 3
                // threshold in the theory below; a reward of 100, for example, starts at 650.
                PlayerSaveDataManager.Instance.BeymasterPoints = start;
                panel.OnCollectClick();

                Assert.True(game.RunUntil(() => game.Dialog<BeymasterLevelUpDialog>("BeymasterLevelUpDialog") != null, 300));
                Assert.Equal(start + target.Reward, BeymasterManager.Instance.Points);
                Assert.Equal(3, BeymasterManager.Instance.Level);
                // The collected achievement leaves the active list, yet the count stays at its
                // constant and three panels still show, so a replacement was dealt.
                Assert.DoesNotContain(target, AchievementManager.Instance.ActiveAchievements);
                Assert.Equal(AchievementManager.kNumActiveAchievements, AchievementManager.Instance.ActiveAchievements.Count);
                Assert.Equal(3, dialog.StandardAchievementContainer.GetComponentsInChildren<StandardAchievementPanel>().Length);
                // Collecting the same achievement again must leave the points unchanged, so the
                // reward is not paid twice.
                AchievementManager.Instance.CollectAchievementReward(target);
                Assert.Equal(start + target.Reward, BeymasterManager.Instance.Points);

                game.Dialog<BeymasterLevelUpDialog>("BeymasterLevelUpDialog").OnConfirm();
                game.Frames(30);
                Assert.Null(game.Dialog<BeymasterLevelUpDialog>("BeymasterLevelUpDialog"));
                RewardUnlockDialog reward = game.Dialog<RewardUnlockDialog>("RewardUnlockDialog");
                Assert.True(reward.ArenaPanel.gameObject.activeSelf);
                // Reaching level 3 also moves the current arena to 12, which the reward dialog's
                // arena panel shows.
                Assert.Equal(12, PlayerSaveDataManager.Instance.CurrentArena);
                reward.OnClick();
                game.Frames(30);
                Assert.Null(game.Dialog<RewardUnlockDialog>("RewardUnlockDialog"));
            }
        }

        [Fact]
        public void AchievementProgressIsKeptOverARestart()
        {
            BaseAchievement target;
            string dataPath;
            string[] before;
            using (GameRun game = StartWithBattleAchievement(out target))
            {
                // One burst-won match gives the target some progress. Two more frames pass after
                // the save in WinMatchByBurst before the state is captured.
                WinMatchByBurst();
                game.Frames(2);
                Assert.True(target.Progress > 0);
                before = Describe();
                dataPath = game.DataPath;
            }
            // The second run loads from the first run's data path, so its active achievements must
            // describe identically.
            using (new GameRun(dataPath))
            {
                Assert.Equal(before, Describe());
            }
        }

        static string[] Describe()
        {
            // Each line joins type name, description and progress over requirement, so any change
            // in which achievements are active, their text or their counts makes the arrays
            // differ.
            return AchievementManager.Instance.ActiveAchievements.Select(a => a.GetType().Name + " " + a.GetDescription() + " " + a.Progress + "/" + a.Requirement).ToArray();
        }

        /// <summary>
        /// Cases 249, 250 and 750 sit on either side of the thresholds: 249 stays at level 1, 250
        /// reaches level 2, and only 750 reaches level 3 with arena 12 unlocked.
        /// </summary>
        [Theory]
        [InlineData(249, 1, false)]
        [InlineData(250, 2, false)]
        [InlineData(750, 3, true)]
        public void BladerPointsRaiseTheLevelAndItsUnlock(int points, int level, bool arenaUnlocked)
        {
            using (GameRun game = new GameRun())
            {
                BeymasterManager.Instance.AddPoints(points);
                Assert.Equal(level, BeymasterManager.Instance.Level);
                Assert.Equal(arenaUnlocked, PlayerSaveDataManager.Instance.IsArenaUnlocked(12));
            }
        }
    }
}
