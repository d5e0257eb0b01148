/*
 * Checks the title menu, loading and starting a game, and level select by driving the shared
 * GameFixture one frame at a time. Each test starts from a fresh save, presses keys and reads
 * single pixels of the drawn screen to tell which cursor row, dialog, intro panel or item icon is
 * showing. The game and its state manager are shared by every class in the "Game" collection, so
 * each test sets the state it needs with Enter or the title helper. A press that switches screens
 * is followed by Step(0), which gives the state manager one more update before Current<T> checks
 * the type.
 */
using cog.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace cog.Tests
{
    /// <summary>The title menu and level select.</summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// These are the colors the pixel checks compare against: the confirm dialog drawn at (640,
        /// 500), the intro panel drawn at (20, 20) and a collectable icon on the level select row
        /// at y 550.
        /// </summary>
        private static readonly Color dialog = Color.MidnightBlue, intro = Color.Navy, item = Color.Gold;
        private readonly GameFixture game;

        /// <summary>
        /// xUnit passes every test instance the same GameFixture. FreshSave resets the save data
        /// and deletes the save file, so LevelsUnlocked and FileExists start from fresh values in
        /// every test.
        /// </summary>
        public MenuTests(GameFixture game)
        {
            this.game = game;
            game.FreshSave();
        }

        /// <summary>The title screen after a press of Start, as the program reaches it.</summary>
        private TitleScreenState title(bool withSave)
        {
            // When withSave is set, SaveGame writes the current Data first, so the title screen
            // finds a file. ControllingPlayer is set to -1 so that the Enter press below is what
            // sets it to 0, which the first test asserts.
            if (withSave)
                game.States.Save.SaveGame();
            game.Input.ControllingPlayer = -1;
            TitleScreenState state = game.Enter(new TitleScreenState(true, 0));
            game.Press(Keys.Enter);
            return state;
        }

        private bool cursorOn(int row)
        {
            // Cursor rows are 30 pixels apart starting at y 475, so row 2 is read at (490, 535). A
            // white pixel there counts as the cursor.
            return game.PixelAt(490, 475 + row * 30) == Color.White;
        }

        [Fact]
        public void PressStartTakesThePadAndTheDeviceAndTheCursorWraps()
        {
            // With no save the cursor starts on row 0. Up wraps it to row 2 and Down brings it
            // back, so the menu has three rows.
            title(false);
            Assert.Equal(0, game.Input.ControllingPlayer);
            Assert.True(game.States.Save.Ready);
            Assert.True(cursorOn(0));
            game.Press(Keys.Up);
            Assert.True(cursorOn(2));
            game.Press(Keys.Down);
            Assert.True(cursorOn(0));
            game.Press(Keys.S);
            Assert.False(cursorOn(0));
            game.Press(Keys.Z);
            Assert.True(cursorOn(0));
        }

        [Fact]
        public void NewGameWithoutASaveSavesAndStartsStageOne()
        {
            // Row 0 starts a new game. Without an existing save it goes straight to stage index 0
            // and writes the save file.
            title(false);
            game.Press(Keys.Z);
            game.Step(0);
            Assert.Equal(0, game.Current<PlayState>().levelNumber);
            Assert.True(game.States.Save.FileExists());
        }

        [Fact]
        public void NewGameOverASaveAsksFirst()
        {
            // With LevelsUnlocked 2 saved, the cursor starts on row 1, so Up is needed to reach
            // row 0. Z there opens the confirm dialog and S closes it. The next Z and Enter lead
            // to a PlayState, and reloading the file then shows LevelsUnlocked 0, because the
            // saved progress was replaced.
            game.States.Save.Data.LevelsUnlocked = 2;
            title(true);
            Assert.True(cursorOn(1));
            game.Press(Keys.Up);
            game.Press(Keys.Z);
            Assert.Equal(dialog, game.PixelAt(640, 500));
            game.Press(Keys.S);
            Assert.NotEqual(dialog, game.PixelAt(640, 500));
            game.Press(Keys.Z);
            game.Press(Keys.Enter);
            game.Step(0);
            game.Current<PlayState>();
            game.States.Save.LoadGame();
            Assert.Equal(0, game.States.Save.Data.LevelsUnlocked);
        }

        [Fact]
        public void LoadGameGoesToStageOneOrLevelSelectOrNowhere()
        {
            // Row 1 without a file leaves the title screen in place. With a file and
            // LevelsUnlocked 0, it starts play directly.
            title(false);
            game.Press(Keys.Down);
            game.Press(Keys.Z);
            game.Step(0);
            game.Current<TitleScreenState>();

            title(true);
            game.Press(Keys.Z);
            game.Step(0);
            game.Current<PlayState>();

            // With LevelsUnlocked 2, loading opens level select on stage 2. The first Z opens that
            // stage's intro and the second Z starts it.
            game.States.Save.Data.LevelsUnlocked = 2;
            title(true);
            game.Press(Keys.Z);
            game.Step(0);
            game.Current<LevelSelectScreenState>();
            game.Press(Keys.Z);
            game.Press(Keys.Z);
            game.Step(0);
            Assert.Equal(2, game.Current<PlayState>().levelNumber);
        }

        [Fact]
        public void LevelSelectMovesWithinUnlockedStagesAndWraps()
        {
            // Only stages 0 and 1 are unlocked here. Two Rights from 0 wrap back to 0, where an
            // icon shows at x 50, and Left then wraps to 1, which has no icon at x 110. Stage 1 is
            // the one that starts.
            game.States.Save.Data.LevelsUnlocked = 1;
            game.Enter(new LevelSelectScreenState(0));
            game.Press(Keys.Right);
            game.Press(Keys.Right);
            Assert.Equal(item, game.PixelAt(50, 550));
            game.Press(Keys.Left);
            Assert.NotEqual(item, game.PixelAt(110, 550));
            game.Press(Keys.Z);
            game.Press(Keys.Z);
            game.Step(0);
            Assert.Equal(1, game.Current<PlayState>().levelNumber);

            game.States.Save.Data.LevelsUnlocked = 29;
            // With a starting index of -1, one Right selects stage 0.
            game.Enter(new LevelSelectScreenState(-1));
            game.Press(Keys.Right);
            game.Press(Keys.Z);
            game.Press(Keys.Z);
            game.Step(0);
            Assert.Equal(0, game.Current<PlayState>().levelNumber);
        }

        [Fact]
        public void LevelSelectShowsCollectablesTheIntroAndGoesBack()
        {
            game.Enter(new LevelSelectScreenState(0));
            // Icons sit 67 pixels apart from x 38, so the fifth one, the Glenn flag from
            // LevelIntros, is read at x 38 + 4 * 67 + 10 = 316 for stage 0.
            Assert.Equal(item, game.PixelAt(38 + 4 * 67 + 10, 550));
            game.Press(Keys.Z);
            Assert.Equal(intro, game.PixelAt(20, 20));
            // X closes the intro and stays on level select. Tab then goes back to the title
            // screen.
            game.Press(Keys.X);
            Assert.NotEqual(intro, game.PixelAt(20, 20));
            game.Current<LevelSelectScreenState>();
            game.Press(Keys.Tab);
            game.Step(0);
            game.Current<TitleScreenState>();
        }

        [Fact]
        public void CompletionCountsLevelsGloveAndCollectables()
        {
            // New data counts 0 percent. Three unlocked levels, the glove and one of each of the
            // five collectables make 10 percent (Glenn is set at index 1). Raising LevelsUnlocked
            // to 29 makes 75 percent.
            SavedData data = new SavedData();
            Assert.Equal(0, data.CompletionPercentage());
            data.LevelsUnlocked = 3;
            data.HasGlove = true;
            data.UnlockDLFrags[0] = data.UnlockMedals[0] = data.UnlockHearts[0] = data.UnlockCrests[0] = data.UnlockGlenn[1] = true;
            Assert.Equal(10, data.CompletionPercentage());
            data.LevelsUnlocked = 29;
            Assert.Equal(75, data.CompletionPercentage());
        }
    }
}
