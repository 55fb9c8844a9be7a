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
                game.Frames(300);
                Assert.Equal(BaseState.StateType.INTRO, game.StateType);
                Assert.NotNull(BladeManager.Instance.GetLocalBlade());
                Assert.NotNull(BladeManager.Instance.GetRemoteBlade());
            }
        }
    }
}
