/*
 * Drives a shared game fixture through the splash screen and checks which state is current
 * afterwards, whether reached by pressing Enter or by waiting.
 */
using cog.States;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace cog.Tests
{
    /// <summary>
    /// In xUnit, classes in the same collection share one fixture instance and do not run in
    /// parallel with each other.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void StartShowsTheSplashAtTheBackBufferSize()
        {
            // Checks the back buffer size before the splash is entered and drawn.
            Assert.Equal(1280, game.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(720, game.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            game.Enter(new SplashScreenState());
            game.Draw();
            game.Step(GameFixture.Frame, Keys.Enter);
            game.Step(0);
            game.Current<TitleScreenState>();
        }

        [Fact]
        public void SplashGivesWayByItselfAfterFiveSeconds()
        {
            game.Enter(new SplashScreenState());
            game.Hold(4.9);
            game.Current<SplashScreenState>();
            // Added to the earlier 4.9, the held total is 5.1, which crosses the five-second mark
            // that the test name refers to.
            game.Hold(0.2);
            game.Step(0);
            game.Current<TitleScreenState>();
        }
    }
}
