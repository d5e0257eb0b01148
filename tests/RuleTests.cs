/*
 * Checks the rules underneath play on small inputs: Collision.TryMove against a hand-built 4x4
 * layer, LevelLoader on stages 1-1 and 1-2, AnimatedSprite parsing and timing, and the
 * PlayerEntity experience curve. Only the animation test and the experience test use the fixture's
 * game, for its content manager and for a loaded PlayState.
 */
using System.Globalization;
using System.Linq;
using cog.Gameplay;
using cog.States;
using Microsoft.Xna.Framework;
using Xunit;

namespace cog.Tests
{
    /// <summary>The rules play rests on: collision, level loading, animation, experience.</summary>
    [Collection("Game")]
    public class RuleTests
    {
        private readonly GameFixture game;

        public RuleTests(GameFixture game)
        {
            this.game = game;
        }

        // A 4x4 layer: a solid tile (1) at (2, 1) and a hurting one (3) at (1, 3).
        private static LevelLayer layer()
        {
            // Tiles are indexed x + y * Width with 64-pixel tiles. The solid tile therefore spans
            // x 128 to 191 and y 64 to 127, and the hurting tile spans x 64 to 127 and y 192 to
            // 255.
            LevelLayer l = new LevelLayer { Width = 4, Height = 4, Tiles = new short[16] };
            l.Tiles[2 + 1 * 4] = 1;
            l.Tiles[1 + 3 * 4] = 3;
            return l;
        }

        [Fact]
        public void TryMoveStopsAtEachSideOfASolidTile()
        {
            Rectangle box = new Rectangle(0, 0, 32, 32);
            bool hurt;
            // The box is 32 by 32. Moving right from 20 stops at 95, where its right edge is 127.
            // Moving left from 230 stops at 192, the tile's right edge. Moving down from 0 stops
            // at 31, with the bottom at 63. Moving up from 170 stops at 128.
            Assert.Equal(new Vector2(95, 64), Collision.TryMove(box, new Vector2(20, 64), new Vector2(100, 0), layer(), null, out hurt));
            Assert.Equal(new Vector2(192, 64), Collision.TryMove(box, new Vector2(230, 64), new Vector2(-100, 0), layer(), null, out hurt));
            Assert.Equal(new Vector2(128, 31), Collision.TryMove(box, new Vector2(128, 0), new Vector2(0, 100), layer(), null, out hurt));
            Assert.Equal(new Vector2(140, 128), Collision.TryMove(box, new Vector2(140, 170), new Vector2(0, -100), layer(), null, out hurt));
            Assert.False(hurt);
        }

        [Fact]
        public void AHurtingTileDoesNotBlockButReportsHurt()
        {
            bool hurt;
            // The box at x 70 lies over column 1. It moves down the full 50 pixels to 200 and
            // overlaps the hurting tile at y 192 without being stopped, and hurt comes out true.
            Vector2 end = Collision.TryMove(new Rectangle(0, 0, 32, 32), new Vector2(70, 150), new Vector2(0, 50), layer(), null, out hurt);
            Assert.Equal(new Vector2(70, 200), end);
            Assert.True(hurt);
        }

        [Fact]
        public void LevelLoaderShiftsByTheOffsetAndReadsLayersAndPaths()
        {
            // Stage 1-2 has an offset of (-128, -64). The player sprite comes out at (128, 512),
            // and row 10 of layer 2 has a solid tile at column 0 and an empty one at column 12.
            LevelData shifted = LevelLoader.Load("levels\\1-2\\");
            Assert.Equal(-128, shifted.OffsetX);
            Assert.Equal(-64, shifted.OffsetY);
            Assert.Equal(32, shifted.Width);
            Assert.Equal(12, shifted.Height);
            Assert.Equal(4, shifted.Layers.Count);
            LevelSprite player = shifted.Sprites.Single(s => s.Name == "Player");
            Assert.Equal(new Point(128, 512), new Point(player.X, player.Y));
            Assert.Equal(1, shifted.Layers[2].Tiles[0 + 10 * 32]);
            Assert.Equal(0, shifted.Layers[2].Tiles[12 + 10 * 32]);

            LevelData first = LevelLoader.Load("levels\\1-1\\");
            // In 1-1, path 0 runs vertically at x 4160 from y 192 to 512. The stomper refers to it
            // with PathId 0. The lever has PathId -1 and keeps its "channel" property as the
            // string "1".
            Assert.Equal(2, first.Paths.Count);
            Assert.Equal(new[] { new Point(4160, 192), new Point(4160, 512) }, first.Paths[0]);
            LevelSprite lever = first.Sprites.Single(s => s.Name == "Lever");
            Assert.Equal("1", lever.Properties["channel"]);
            Assert.Equal(0, first.Sprites.Single(s => s.Name == "Stomper").PathId);
            Assert.Equal(-1, lever.PathId);
        }

        [Fact]
        public void AnimatedSpriteParsesCommentsAndAdvancesFramesCarryingTime()
        {
            AnimatedSprite sprite = new AnimatedSprite();
            // Animation files write decimals with a point, whatever the player's locale.
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                // Lines mix \r\n and \n, and the text after # is dropped. Each frame gives a
                // rectangle, an origin, a rotation in degrees (90 becomes PiOver2) and a duration.
                // WALK has two frames of 0.1 s and 0.2 s. Still has one frame of 0 s.
                sprite.Load(game.Game.Content, "game\\player # texture\r\n\r\nwalk\n2\n0 0 10 10\n1 2\n90\n0.1\n10 0 10 10\n0 0\n0\n0.2\n" +
                    "Still\n1\n0 0 5 5\n0 0\n0\n0\n");
            }
            finally
            {
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            }
            Assert.Equal(2, sprite.animations.Length);
            Assert.Equal(new Rectangle(10, 0, 10, 10), sprite.animations[0].Frames[1].Rect);
            Assert.Equal(new Point(1, 2), sprite.animations[0].Frames[0].Origin);
            Assert.Equal(MathHelper.PiOver2, sprite.animations[0].Frames[0].Rotation, 4);

            AnimationInstance inst = new AnimationInstance();
            sprite.PlayNew(inst, "WALK");
            // After 0.25 s, frame 0's 0.1 s has passed and 0.15 s is carried into frame 1. Adding
            // 0.1 s more makes 0.25 s, past frame 1's 0.2 s, so playback wraps to frame 0. Names
            // match regardless of case.
            sprite.Update(new GameTime(default, System.TimeSpan.FromSeconds(0.25)), inst);
            Assert.Equal(1, inst.Frame);
            Assert.Equal(0.15, inst.TimePlayed, 5);
            sprite.Update(new GameTime(default, System.TimeSpan.FromSeconds(0.1)), inst);
            Assert.Equal(0, inst.Frame);

            sprite.PlayNew(inst, "still");
            // With a single frame of zero duration, 5 s leaves frame 0 and TimePlayed both at 0.
            sprite.Update(new GameTime(default, System.TimeSpan.FromSeconds(5)), inst);
            Assert.Equal(1, inst.Animation);
            Assert.Equal(0, inst.Frame);
            Assert.Equal(0, inst.TimePlayed);
        }

        [Fact]
        public void ExperienceCurveGrowsBy25AndLevelsRaiseStats()
        {
            game.FreshSave();
            PlayState play = game.Enter(new PlayState("1-3", 2));
            PlayerEntity player = new PlayerEntity(play);
            // 99 XP stays at level 1, and the 100th XP reaches level 2. That level raises STR to
            // 2, MaxHealth to 125 (refilling Health) and MaxMagic to 65. Each step costs 25 more:
            // 125 to level 3 plus 150 to level 4 makes exactly 275. At level 4, 375 XP has been
            // earned, so 550 is the next threshold. Level 20 is the cap, and XP added past it is
            // not counted.
            player.AddXp(99, null);
            Assert.Equal(1, player.Level);
            player.AddXp(1, null);
            Assert.Equal(2, player.Level);
            Assert.Equal(2, player.STR);
            Assert.Equal(125, player.MaxHealth);
            Assert.Equal(125, player.Health);
            Assert.Equal(65, player.MaxMagic);
            Assert.Equal(0, player.XPThisLevel());
            Assert.Equal(125, player.XPForNextLevelOnly());
            player.AddXp(275, null);
            Assert.Equal(4, player.Level);
            Assert.Equal(375 + 175, player.XPToNextLevel());
            player.AddXp(100000, null);
            Assert.Equal(20, player.Level);
            int xp = player.XP;
            player.AddXp(50, null);
            Assert.Equal(xp, player.XP);
        }
    }
}
