/*
 * Tests the pause menu of a real PlayState for stage "1-3" at index 2, which the constructor loads
 * fresh for every test. The color at a fixed pixel tells which panel is showing: the menu, the
 * controls list or the quit dialog. The paused flag and the selected spell and item are read from
 * PlayState fields.
 */
using cog.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace cog.Tests
{
    /// <summary>The pause menu of a real PlayState.</summary>
    [Collection("Game")]
    public class PauseTests
    {
        private static readonly Color menu = Color.DarkSlateBlue, controls = Color.Teal, dialog = Color.MidnightBlue;
        private readonly GameFixture game;
        private readonly PlayState play;

        public PauseTests(GameFixture game)
        {
            this.game = game;
            game.FreshSave();
            // Enter runs Step(0), so the stage is loaded before any test presses a key.
            play = game.Enter(new PlayState("1-3", 2));
        }

        [Fact]
        public void StartPausesAndTheMenuMovesShowsControlsAndSelects()
        {
            game.Press(Keys.Enter);
            Assert.True(play.paused);
            Assert.Equal(menu, game.PixelAt(10, 10));
            // Row 1 opens the controls panel, and Up followed by Z returns to the menu.
            game.Press(Keys.Down);
            game.Press(Keys.Z);
            Assert.Equal(controls, game.PixelAt(10, 10));
            game.Press(Keys.Up);
            game.Press(Keys.Z);
            Assert.Equal(menu, game.PixelAt(10, 10));

            // Row 0 jumps into the spell row; the column wraps left past 0 to 3.
            game.Press(Keys.Z);
            game.Press(Keys.Left);
            game.Press(Keys.Z);
            Assert.Equal(3, play.SelectedMagic);
            // After the spell is chosen, the menu stays paused. Down moves to the item row, where
            // Right and Z select item 0. S then unpauses.
            game.Press(Keys.Down);
            game.Press(Keys.Right);
            game.Press(Keys.Z);
            Assert.Equal(0, play.SelectedItem);
            Assert.True(play.paused);
            game.Press(Keys.S);
            Assert.False(play.paused);
        }

        [Fact]
        public void TheQuitDialogCancelsAndConfirms()
        {
            // Row 2 opens the quit dialog at (640, 500). X cancels back to the menu with play
            // still paused. Z reopens the dialog, and a second Z confirms and leads to the title
            // screen.
            game.Press(Keys.Enter);
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Z);
            Assert.Equal(dialog, game.PixelAt(640, 500));
            game.Press(Keys.X);
            Assert.Equal(menu, game.PixelAt(640, 500));
            Assert.True(play.paused);
            game.Press(Keys.Z);
            game.Press(Keys.Z);
            game.Step(0);
            game.Current<TitleScreenState>();
        }

        [Fact]
        public void BackOpensTheQuitDialogAtOnce()
        {
            // Tab pauses and opens the quit dialog in the same press, so a single Z is enough to
            // leave.
            game.Press(Keys.Tab);
            Assert.True(play.paused);
            game.Press(Keys.Z);
            game.Step(0);
            game.Current<TitleScreenState>();
        }
    }
}
