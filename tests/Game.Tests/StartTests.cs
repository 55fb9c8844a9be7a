/*
 * Checks what the game does from a cold start: the intro with its attract battle, the profile
 * prompt on a first start only, and the age gate that an external link opens. Tests that restart
 * reuse the first run's DataPath so saved data carries over.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartEntersTheIntroAndRunsTheAttractBattle()
        {
            using (GameRun game = new GameRun())
            {
                Assert.Equal(BaseState.StateType.INTRO, game.StateType);
                Assert.NotNull(game.Dialog<IntroDialog>("Intro"));
                // After 300 frames the game is still on the intro, with both a local and a remote
                // blade spawned for the attract battle.
                game.Frames(300);
                Assert.Equal(BaseState.StateType.INTRO, game.StateType);
                Assert.NotNull(BladeManager.Instance.GetLocalBlade());
                Assert.NotNull(BladeManager.Instance.GetRemoteBlade());
            }
        }

        [Fact]
        public void TheFirstStartAsksForAProfileAndTheNextStartDoesNot()
        {
            string data;
            using (GameRun game = new GameRun())
            {
                data = game.DataPath;
                game.Frames(5);
                IntroDialog intro = game.Dialog<IntroDialog>("Intro");
                Assert.True(intro.TapToStartPanel.activeSelf);
                intro.OnTapScreen();
                Assert.False(intro.isHome());
                Assert.NotNull(game.Dialog<ProfileSetupDialog>("ProfileSetupDialog"));
                // Backing out of profile setup and then finishing it through the profile helpers
                // leaves a saved player, so the next start goes straight home.
                game.Dialog<ProfileSetupDialog>("ProfileSetupDialog").OnBackClick();
                ProfileTests.FinishOnboarding(game, ProfileTests.SetUpName(game));
            }
            using (GameRun game = new GameRun(data))
            {
                game.Frames(5);
                IntroDialog intro = game.Dialog<IntroDialog>("Intro");
                intro.OnTapScreen();
                game.Frames(5);
                Assert.True(intro.isHome());
                Assert.Null(game.Dialog<ProfileSetupDialog>("ProfileSetupDialog"));
                Assert.Null(game.Dialog<NameGeneratorDialog>("NameGeneratorDialog"));
            }
        }

        // An outside link opens behind the age gate: thirteen today passes, one day short is locked out.
        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void TheAgeGateLetsThirteenYearOldsThroughOnly(int daysShort, bool lockedOut)
        {
            using (GameRun game = new GameRun())
            {
                AgeGatePromptController gate = OpenLink(game);
                Assert.True(gate.DOBContainer.activeSelf);
                // daysShort 0 gives a birth date exactly thirteen years ago, which passes; 1 moves
                // it one day later, so the player is still twelve.
                EnterBirthDate(gate, System.DateTime.Today.AddYears(-13).AddDays(daysShort));
                Assert.Equal(lockedOut, gate.gameObject.activeSelf);
                Assert.Equal(lockedOut, PlayerSaveDataManager.Instance.AgeGateLocked);
            }
        }

        [Fact]
        public void TheAgeGateLockoutHoldsOnTheNextStart()
        {
            string data;
            using (GameRun game = new GameRun())
            {
                data = game.DataPath;
                EnterBirthDate(OpenLink(game), System.DateTime.Today.AddYears(-8));
                game.Frames(2);
            }
            using (GameRun game = new GameRun(data))
            {
                // On the next start the date fields stay hidden; confirming only closes the gate
                // and the lockout remains.
                AgeGatePromptController gate = OpenLink(game);
                Assert.False(gate.DOBContainer.activeSelf);
                gate.OnConfirmClick();
                Assert.False(gate.gameObject.activeSelf);
                Assert.True(PlayerSaveDataManager.Instance.AgeGateLocked);
            }
        }

        /// <summary>
        /// Five frames let the intro load; setting the static LatestURL and letting one frame pass
        /// is what opens the age gate on the intro.
        /// </summary>
        static AgeGatePromptController OpenLink(GameRun game)
        {
            game.Frames(5);
            URLSchemeHandler.LatestURL = "selrotors://external/www.example.com";
            game.Frames(1);
            AgeGatePromptController gate = game.Dialog<IntroDialog>("Intro").AgeGate;
            Assert.True(gate.gameObject.activeSelf);
            return gate;
        }

        /// <summary>
        /// The date goes in as plain day, month and year numbers before confirming.
        /// </summary>
        static void EnterBirthDate(AgeGatePromptController gate, System.DateTime date)
        {
            gate.DayInput.text = date.Day.ToString();
            gate.MonthInput.text = date.Month.ToString();
            gate.YearInput.text = date.Year.ToString();
            gate.OnConfirmClick();
        }
    }
}
