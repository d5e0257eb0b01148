/*
 * Plays real stages through PlayState with keys and with direct player positioning, covering
 * movement, tile damage, death and game over, combat, spells, the stage exit and the HUD. Entities
 * spawn as the view reaches them, so when something along the way must exist, a test carries the
 * player there with Travel instead of placing it. StageObjectTests uses Travel too. Target x
 * values are written in 64-pixel tiles, for example 95 * 64 - 48 = 6032.
 */
using System.Linq;
using cog.Gameplay;
using cog.Gameplay.Enemy;
using cog.Gameplay.Magic;
using cog.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace cog.Tests
{
    /// <summary>Play through the real PlayState and its stages.</summary>
    [Collection("Game")]
    public class PlayTests
    {
        private readonly GameFixture game;

        public PlayTests(GameFixture game)
        {
            this.game = game;
            game.FreshSave();
        }

        /// <summary>
        /// Carries the player 100 pixels a frame, above the items on the ground, so that what
        /// lies on the way spawns as the view passes it; then lets it fall.
        /// </summary>
        internal static void Travel(GameFixture game, PlayState p, float x)
        {
            // Each frame moves the player at most 100 pixels toward x, at height 300. For example,
            // going from 192 to 384 passes 292 and then 384. Clamp returns x itself once it is
            // within reach, so the exact comparison ends the loop. Holding nothing for 0.8 s then
            // lets the player fall and land.
            while (p.player.Position.X != x)
            {
                p.player.Position = new Vector2(MathHelper.Clamp(x, p.player.Position.X - 100, p.player.Position.X + 100), 300);
                game.Step(GameFixture.Frame);
            }
            game.Hold(0.8);
        }

        private PlayState play(string stage = "1-1", int index = 0)
        {
            return game.Enter(new PlayState(stage, index));
        }

        [Fact]
        public void StageLoadsWithThePlayerAtItsStartAndTheTemplatesSpawned()
        {
            PlayState p = play();
            // Stage 1-1 starts the player at (192, 512) and reads 17 templates. The Goozt, the
            // stomper and the platform exist at once. Skelves, further on, has not spawned yet.
            Assert.Equal(new Vector2(192, 512), p.player.Position);
            Assert.Equal(17, p.entTemplates.Count);
            Assert.Contains(p.entities, e => e is Goozt);
            // Levers, channel doors, stompers and the first platform exist wherever they are.
            Assert.Contains(p.entities, e => e is Stomper);
            Assert.Contains(p.entities, e => e is cog.Gameplay.Environment.MovingPlatform);
            Assert.DoesNotContain(p.entities, e => e is Skelves);
        }

        [Fact]
        public void WalkingAndJumpingMoveThePlayerAndTheGroundStopsTheFall()
        {
            PlayState p = play("1-3", 2);
            // Distances are measured from the start x 128. Walking for 0.5 s must cover 100 to 130
            // pixels. Holding LeftControl for 0.3 s more must reach 260 to 290, which plain
            // walking at that rate (at most 208) could not.
            game.Hold(0.5, Keys.Right);
            Assert.InRange(p.player.Position.X, 128 + 100, 128 + 130);
            game.Hold(0.3, Keys.Right, Keys.LeftControl);
            Assert.InRange(p.player.Position.X, 128 + 260, 128 + 290);
            // The first frame makes Z a fresh press, and the rest holds it. The player must rise
            // more than 60 pixels above the ground at 512, and after 1.5 s be back within a pixel
            // of it.
            game.Step(GameFixture.Frame, Keys.Z);
            game.Hold(0.2, Keys.Z);
            Assert.True(p.player.Position.Y < 512 - 60);
            game.Hold(1.5);
            Assert.InRange(p.player.Position.Y, 512, 513);
            Assert.False(p.player.Dead);
            // The right edge of the 32-tile stage stops the box (x 48 to 86 in the sprite).
            p.player.Position = new Vector2(32 * 64 - 120, 512);
            game.Hold(0.5, Keys.Right);
            Assert.InRange(p.player.Position.X, 32 * 64 - 86 - 1, 32 * 64 - 86);
            Assert.False(p.player.Dead);
        }

        [Fact]
        public void DoubleJumpRisesAgainInTheAir()
        {
            PlayState p = play("1-3", 2);
            // Releasing Z for one frame makes the next hold a new press. The second rise must end
            // more than 50 pixels above the first.
            game.Hold(0.4, Keys.Z);
            float first = p.player.Position.Y;
            game.Step(GameFixture.Frame);
            game.Hold(0.3, Keys.Z);
            Assert.True(p.player.Position.Y < first - 50);
        }

        [Fact]
        public void AHurtingTileHurts()
        {
            PlayState p = play();
            // x 1872 places the player on a hurting tile, and a single frame costs 9 health.
            p.player.Position = new Vector2(30 * 64 - 48, 512);
            int health = p.player.Health;
            game.Step(GameFixture.Frame);
            Assert.Equal(health - 9, p.player.Health);
        }

        [Fact]
        public void FallingOutKillsAndGameOverSavesAndReturnsToTheTitle()
        {
            PlayState p = play();
            // x 1240 is over a gap. After 1.5 s the player is dead while the PlayState is still
            // current. About 2.1 s later the title screen is back, and the written save holds
            // health 0 and magic 50.
            p.player.Position = new Vector2(20 * 64 - 40, 512);
            game.Hold(1.5);
            Assert.True(p.player.Dead);
            Assert.Same(p, game.States.GetState());
            game.Hold(2.1);
            game.Current<TitleScreenState>();
            Assert.Equal(0, game.States.Save.Data.PlayerHealth);
            Assert.Equal(50, game.States.Save.Data.PlayerMagic);
            Assert.True(game.States.Save.FileExists());
        }

        [Fact]
        public void GameOverWithStagesUnlockedReturnsToLevelSelect()
        {
            // With a stage unlocked, game over returns to level select instead. x 728 in stage 1-2
            // is also a place to fall.
            game.States.Save.Data.LevelsUnlocked = 1;
            PlayState p = play("1-2", 1);
            p.player.Position = new Vector2(12 * 64 - 40, 512);
            game.Hold(3.6);
            game.Current<LevelSelectScreenState>();
        }

        [Fact]
        public void AComboKillsAnEnemyAndGivesExperience()
        {
            PlayState p = play();
            Goozt goozt = p.entities.OfType<Goozt>().Single();
            // The Goozt stands 80 pixels to the right. Up to eight swings, each followed by 0.1 s,
            // must kill it for 2 XP and leave a HitEffect.
            p.player.Position = new Vector2(goozt.Position.X - 80, 512);
            for (int i = 0; i < 8 && !goozt.Dead; i++)
            {
                game.Press(Keys.X);
                game.Hold(0.1);
            }
            Assert.True(goozt.Dead);
            Assert.Equal(2, p.player.XP);
            Assert.Contains(p.entities, e => e is HitEffect);
        }

        [Fact]
        public void SwordSpellCostsFifteenMagicAndHurtsWhatItCrosses()
        {
            PlayState p = play();
            Goozt goozt = p.entities.OfType<Goozt>().Single();
            // A casts the selected spell 0, the sword, taking 15 of the starting 50 magic. The
            // slash then reaches the Goozt and kills it within 0.4 s without any aiming.
            game.Press(Keys.A);
            Assert.Equal(35, p.player.Magic);
            Assert.Contains(p.entities, e => e is MagicSwordSlash);
            game.Hold(0.4);
            Assert.True(goozt.Dead);
            Assert.Equal(2, p.player.XP);
        }

        [Fact]
        public void ShouldersCycleTheSelectedSpellAndItem()
        {
            PlayState p = play();
            // Three presses of Q take the spell from 0 to 3, and a fourth wraps to 0, so there are
            // four spells. W moves the item from 0 to 1.
            for (int i = 0; i < 3; i++)
                game.Press(Keys.Q);
            game.Press(Keys.W);
            Assert.Equal(3, p.SelectedMagic);
            Assert.Equal(1, p.SelectedItem);
            game.Press(Keys.Q);
            Assert.Equal(0, p.SelectedMagic);
        }

        [Fact]
        public void TheExitEndsTheStageAndAUnlocksTheNext()
        {
            PlayState p = play();
            // x 6032 is the exit, and its screen shows dark green at (640, 700). Z leaves to level
            // select with LevelsUnlocked 1. ClearData followed by LoadGame proves that value was
            // written to the file.
            Travel(game, p, 95 * 64 - 48);
            Assert.Equal(Color.DarkGreen, game.PixelAt(640, 700));
            game.Press(Keys.Z);
            game.Step(0);
            game.Current<LevelSelectScreenState>();
            Assert.Equal(1, game.States.Save.Data.LevelsUnlocked);
            game.States.Save.ClearData();
            game.States.Save.LoadGame();
            Assert.Equal(1, game.States.Save.Data.LevelsUnlocked);
        }

        [Fact]
        public void AfterTheThirdStageTheThanksScreenIsDrawn()
        {
            // Reaching x 1808 in stage 1-3 (index 2) draws the thanks screen and raises
            // LevelsUnlocked to 3.
            game.States.Save.Data.LevelsUnlocked = 2;
            PlayState p = play("1-3", 2);
            Travel(game, p, 29 * 64 - 48);
            Assert.Equal(Color.Maroon, game.PixelAt(640, 360));
            Assert.Equal(3, game.States.Save.Data.LevelsUnlocked);
        }

        [Fact]
        public void HudDrawsTheBarsOverThePlayersStats()
        {
            PlayState p = play();
            // At full health the bar is red at (140, 80). At half health, x 337, 200 pixels
            // further in, reads black.
            Assert.Equal(Color.Red, game.PixelAt(140, 80));
            p.player.Health = p.player.MaxHealth / 2;
            Assert.Equal(Color.Black, game.PixelAt(137 + 200, 80));
        }
    }
}
