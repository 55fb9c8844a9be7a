using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A battle against the AI fought as a player fights it, through the game's own flow.</summary>
    public static class BattleDriver
    {
        /// <summary>From the match's intro: each round launched with the rip (the spirit attack in the
        /// first round it can be used), until a blade has the winning rounds. Returns the match winner
        /// (1 the player, 2 the opponent) with the game in RESULTS, on its way to the mode's results.</summary>
        public static int FightMatch(GameRun game)
        {
            do
            {
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.LAUNCH, 1000), "no launch from " + game.StateType);
                Rip(game);
                if (MatchManager.Instance.GetSpiritUsage() == 0)
                {
                    SpiritAttack(game);
                }
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.RESULTS, 6000));
                Assert.NotEqual(0, MatchManager.Instance.GetRoundWinner());
            }
            while (!MatchManager.Instance.MatchIsOver());
            int winner = MatchManager.Instance.GetMatchWinner();
            Assert.Contains(winner, new[] { 1, 2 });
            return winner;
        }

        /// <summary>From the tutorial battle's launch: the rules, the rip, then each prompt the tutorial
        /// pauses on answered as asked, until the round is decided and the game is in RESULTS.</summary>
        public static void FightTutorialRound(GameRun game)
        {
            RipMiniGame rip = null;
            Assert.True(game.RunUntil(() => (rip = game.Dialog<RipMiniGame>("RipMiniGame")) != null && rip.Rules.activeSelf, 1000));
            game.Frames(1);
            rip.ContinueFromRules();
            rip.Ready();
            Assert.True(game.RunUntil(() =>
            {
                if (game.StateType == BaseState.StateType.LAUNCH) rip.Tap();
                TutorialDialog tutorial = game.Dialog<TutorialDialog>("TutorialDialog");
                if (tutorial != null && tutorial.SpiritAttackHelp.activeSelf) tutorial.ActivateSpirit();
                if (tutorial != null && tutorial.BasicAbilityHelp.activeSelf) tutorial.ActivateAbility();
                if (tutorial != null && tutorial.OrbHelp.activeSelf) tutorial.ContinueFromOrb();
                TimingBar bar = Object.FindObjectOfType<TimingBar>();
                if (bar != null && bar.TutorialPrompt.activeSelf) bar.Click();
                return game.StateType == BaseState.StateType.RESULTS;
            }, 6000));
        }

        /// <summary>From the title screen to the custom opponent screen of an offline exhibition.</summary>
        public static ChooseOpponentDialog OpenCustomOpponent(GameRun game)
        {
            game.Dialog<IntroDialog>("Intro").OnBattleClick();
            game.Frames(2);
            game.Dialog<BattleTypeSelectDialog>("BattleTypeSelectDialog").OnQuickBattleClicked();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU, 100));
            BattleMenuDialog menu = game.Dialog<BattleMenuDialog>("BattleMenuDialog");
            ((QuickBattleMenu)menu.QuickBattle).OfflineExhibitionClicked();
            ((ExhibitionMenu)menu.Exhibition).CustomOpponentClick();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEOPPONENT, 100));
            return game.Dialog<ChooseOpponentDialog>("ChooseOpponentDialog");
        }

        // The rip: ready once the launch button shows, then a tap whenever the sweeping indicator
        // lights an active cell, until the blades are launched.
        static void Rip(GameRun game)
        {
            RipMiniGame rip = null;
            Assert.True(game.RunUntil(() => (rip = game.Dialog<RipMiniGame>("RipMiniGame")) != null && !rip.RoundPrompt.activeSelf && rip.GetReady.activeSelf, 1000));
            rip.Ready();
            Assert.True(game.RunUntil(() =>
            {
                if (game.StateType == BaseState.StateType.BATTLE) return true;
                if (IndicatorOnActiveCell(rip)) rip.Tap();
                return false;
            }, 1000));
        }

        // The spirit button once it can be used this round, then the bar: a tap once the sweep
        // lights the max cell.
        static void SpiritAttack(GameRun game)
        {
            game.RunUntil(() => AIBrain.Instance.IsSpiritAbiltyUsable() || game.StateType != BaseState.StateType.BATTLE, 3000);
            if (!AIBrain.Instance.IsSpiritAbiltyUsable())
            {
                return;
            }
            TimingBar bar = PlaySpiritBar(game);
            Assert.True(game.RunUntil(() => !BladeManager.Instance.GetLocalBlade().IsSpiritActive() || game.StateType != BaseState.StateType.BATTLE, 1000));
            Assert.Equal(1f, bar.GetScore());
        }

        /// <summary>The spirit button, then the bar tapped once the sweep lights the max cell.</summary>
        public static TimingBar PlaySpiritBar(GameRun game)
        {
            game.Dialog<BattleDialog>("BattleDialog").ActivateSpirit();
            TimingBar bar = null;
            Assert.True(game.RunUntil(() => (bar = Object.FindObjectOfType<TimingBar>()) != null, 300));
            Image max = bar.MaxCell.transform.Find("Indicator").GetComponent<Image>();
            Assert.True(game.RunUntil(() => max.color.a < 1f, 300));
            Assert.True(game.RunUntil(() => max.color.a == 1f, 300));
            bar.Click();
            return bar;
        }

        static bool IndicatorOnActiveCell(RipMiniGame rip)
        {
            Transform cells = rip.CellTemplate.transform.parent;
            for (int i = 0; i < cells.childCount; i++)
            {
                Transform cell = cells.GetChild(i);
                if (cell.gameObject.activeSelf && cell.Find("Indicator").GetComponent<Image>().color.a == 1f)
                {
                    return cell.Find("Active").gameObject.activeSelf;
                }
            }
            return false;
        }
    }
}
