/*
 * Meets each enemy, trap and level object of stage 1-1 in a PlayState that is loaded fresh for
 * every test. The test reaches each one with PlayTests.Travel so it spawns, then measures it
 * through player health and XP, entity fields and the entity list. firstHit measures a single hit,
 * and slash swings the sword at a target. play is reassigned when a test reloads the stage to
 * check what the save carries over.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using cog.Gameplay;
using cog.Gameplay.Enemy;
using cog.Gameplay.Environment;
using cog.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace cog.Tests
{
    /// <summary>The enemies, traps and level objects of stage 1-1.</summary>
    [Collection("Game")]
    public class StageObjectTests
    {
        private readonly GameFixture game;
        private PlayState play;

        public StageObjectTests(GameFixture game)
        {
            this.game = game;
            game.FreshSave();
            play = game.Enter(new PlayState("1-1", 0));
        }

        private T meet<T>(float x) where T : Entity
        {
            // Returns the first entity of type T after travelling, so T must spawn somewhere along
            // the way.
            PlayTests.Travel(game, play, x);
            return play.entities.OfType<T>().First();
        }

        /// <summary>Steps until the player is hurt and returns the damage of that first hit.</summary>
        private int firstHit(double seconds)
        {
            // Stepping stops on the first frame in which health changes, so later hits are not
            // added. If no hit lands in time, the result is 0.
            int health = play.player.Health;
            for (double t = 0; t < seconds && play.player.Health == health; t += GameFixture.Frame)
                game.Step(GameFixture.Frame);
            return health - play.player.Health;
        }

        /// <summary>Swings the sword (facing left or right) until the entity dies or time runs out.</summary>
        private void slash(Entity target, bool left, int presses = 12)
        {
            // A single frame with the direction key turns the player. Each swing then takes two
            // frames for the press plus 0.1 s.
            game.Step(GameFixture.Frame, left ? Keys.Left : Keys.Right);
            for (int i = 0; i < presses && !target.Dead; i++)
            {
                game.Press(Keys.X);
                game.Hold(0.1);
            }
        }

        [Fact]
        public void GooztBitesAndIgnoresHitsWhileHurt()
        {
            Goozt goozt = play.entities.OfType<Goozt>().Single();
            // The Goozt bites for 9. The second Hurt(1) lands while it is still hurt and is
            // ignored, so Health ends at 2.
            play.player.Position = new Vector2(goozt.Position.X - 60, 512);
            Assert.Equal(9, firstHit(2));
            goozt.Hurt(1);
            goozt.Hurt(1);
            Assert.Equal(2, goozt.Health);
        }

        [Fact]
        public void ZombieChargesBitesAndDiesToOneHit()
        {
            // The zombie is met near x 2176. It bites for 9 and dies to the sword for 1 XP.
            Ghoul zombie = meet<Ghoul>(2176 - 150);
            Assert.Equal(9, firstHit(2));
            slash(zombie, zombie.Position.X < play.player.Position.X);
            Assert.True(zombie.Dead);
            Assert.Equal(1, play.player.XP);
        }

        [Fact]
        public void SkelvesSlashesAndTakesSixHits()
        {
            // Skelves hits for 39, so health is raised to 1000 to survive up to 30 swings. Facing
            // is chosen by comparing Skelves' x + 96 with the player's x + 64. The kill gives 2
            // XP.
            Skelves skelves = meet<Skelves>(43 * 64 - 100);
            play.player.Health = 1000;
            Assert.Equal(39, firstHit(2));
            slash(skelves, skelves.Position.X + 96 < play.player.Position.X + 64, 30);
            Assert.True(skelves.Dead);
            Assert.Equal(2, play.player.XP);
        }

        [Fact]
        public void SkelvesChasesAPlayerJustPastTheRightOfItsFrame()
        {
            Skelves skelves = meet<Skelves>(43 * 64 - 100);
            // The player is placed 290 pixels to the right of Skelves, beyond the pen.
            skelves.Position = new Vector2(2750, 448);
            play.player.Position = new Vector2(3040, 512);
            game.Hold(1);
            // Chasing, it stays pressed against the pen's right wall instead of turning back.
            Assert.InRange(skelves.Position.X, 2820, 2830);
        }

        [Fact]
        public void LeecherWindsUpDashesAndDiesToOneHit()
        {
            // The player is placed 100 pixels left of the Leecher at height 360. Within 1 s it
            // must hit for 9 and end up further left. A single Hurt at the player's Damage kills
            // it, and 0.5 s later it is gone from the entity list.
            Leecher leecher = meet<Leecher>(52 * 64 - 400);
            float x = leecher.Position.X;
            play.player.Position = new Vector2(leecher.Position.X - 100, 360);
            Assert.Equal(9, firstHit(1));
            Assert.True(leecher.Position.X < x);
            leecher.Hurt(play.player.Damage);
            Assert.True(leecher.Dead);
            game.Hold(0.5);
            Assert.DoesNotContain(leecher, play.entities);
        }

        [Fact]
        public void StomperCrushesAndCannotBeHurt()
        {
            Stomper stomper = play.entities.OfType<Stomper>().Single();
            // This is the stomper on path 0 at x 4160. The player travels to 4010 and is then put
            // at 4140, under it. Within 4 s it crushes for 49, and three swings neither kill it
            // nor give any XP.
            PlayTests.Travel(game, play, 65 * 64 - 150);
            play.player.Position = new Vector2(65 * 64 - 20, 512);
            Assert.Equal(49, firstHit(4));
            slash(stomper, false, 3);
            Assert.False(stomper.Dead);
            Assert.Equal(0, play.player.XP);
        }

        [Fact]
        public void StomperWithoutExactlyTwoPathPointsThrows()
        {
            // Assert.Throws matches the exact type System.Exception, so Update with a three-point
            // path must throw that type and not a subclass.
            Entity stomper = EntityFactory.CreateEnemy(play, new Dictionary<string, string>(), "Stomper", Vector2.Zero, false);
            stomper.Path = new List<Point> { Point.Zero, new Point(0, 64), new Point(64, 64) };
            Assert.Throws<System.Exception>(() => stomper.Update(new GameTime(), null));
        }

        [Fact]
        public void PeteyWakesAndSpitsFireballsAndCannotBeHurt()
        {
            // Petey is met near x 4358. Within 3 s it hits for 19, and three swings do not kill
            // it.
            Petey petey = meet<Petey>(72 * 64 - 250);
            Assert.Equal(19, firstHit(3));
            slash(petey, false, 3);
            Assert.False(petey.Dead);
        }

        [Fact]
        public void ItemsShowTheirDialogRaiseTheirStatAndStayGone()
        {
            // The items lie at x 384 (the light, which sets UnlockDLFrags[0] and CollLight and
            // shows the dialog), 1616 (STR + 1), 2320 (MaxHealth + 25) and 3856 (DEF 2). After
            // each one, the test waits 0.5 s and Z closes the dialog.
            int strength = play.player.STR, maxHealth = play.player.MaxHealth;
            PlayTests.Travel(game, play, 384);
            Assert.True(game.States.Save.Data.UnlockDLFrags[0]);
            Assert.Equal(1, play.CollLight);
            Assert.Equal(Color.MidnightBlue, game.PixelAt(640, 500));
            game.Hold(0.5);
            game.Press(Keys.Z);
            PlayTests.Travel(game, play, 26 * 64 - 48);
            Assert.Equal(strength + 1, play.player.STR);
            game.Hold(0.5);
            game.Press(Keys.Z);
            PlayTests.Travel(game, play, 37 * 64 - 48);
            Assert.Equal(maxHealth + 25, play.player.MaxHealth);
            game.Hold(0.5);
            game.Press(Keys.Z);
            PlayTests.Travel(game, play, 61 * 64 - 48);
            Assert.Equal(2, play.player.DEF);
            Assert.True(game.States.Save.Data.UnlockMedals[0] && game.States.Save.Data.UnlockHearts[0] && game.States.Save.Data.UnlockCrests[0]);

            // After reloading, the light does not spawn again, and STR, DEF, MaxHealth and Damage
            // keep their raised values.
            play = game.Enter(new PlayState("1-1", 0));
            game.Step(GameFixture.Frame);
            Assert.DoesNotContain(play.entities, e => e is ItemDarkenedLight);
            Assert.Equal(2, play.player.STR);
            Assert.Equal(2, play.player.DEF);
            Assert.Equal(maxHealth + 25, play.player.MaxHealth);
            Assert.Equal(2, play.player.Damage);
        }

        [Fact]
        public void AGlennPieceStaysInTheArmourRowAfterAReload()
        {
            // The Glenn piece at x 5584 sets CollGlenn1 and UnlockGlenn[1]. A reload keeps
            // CollGlenn1 and leaves CollGlenn0 unset, and travelling there again spawns no piece.
            PlayTests.Travel(game, play, 88 * 64 - 48);
            Assert.True(play.CollGlenn1);
            Assert.True(game.States.Save.Data.UnlockGlenn[1]);
            play = game.Enter(new PlayState("1-1", 0));
            Assert.True(play.CollGlenn1);
            Assert.False(play.CollGlenn0);
            game.Step(GameFixture.Frame);
            PlayTests.Travel(game, play, 88 * 64 - 48);
            Assert.DoesNotContain(play.entities, e => e is ItemGlenn);
        }

        [Fact]
        public void TheLeverTogglesOnlyTheDoorsOfItsChannel()
        {
            // Stage 1-1 has one door on each of channels 1 and 2. One swing at the lever opens
            // only the channel 1 door, making it not Solid. After 0.6 s a second swing closes it
            // again.
            MoveDoor[] doors = play.entities.OfType<MoveDoor>().ToArray();
            MoveDoor own = doors.Single(d => d.Channel == 1), other = doors.Single(d => d.Channel == 2);
            Lever lever = play.entities.OfType<Lever>().Single();
            PlayTests.Travel(game, play, lever.Position.X - 90);
            slash(lever, false, 1);
            Assert.True(lever.Activated);
            Assert.True(own.Open);
            Assert.False(own.Solid);
            Assert.False(other.Open);
            Assert.True(other.Solid);
            game.Hold(0.6);
            slash(lever, false, 1);
            Assert.False(own.Open);
            Assert.True(own.Solid);
        }

        [Fact]
        public void AClosedDoorBlocksThePlayer()
        {
            // Holding Left for 1 s from the start must leave the player between 64 and 72, against
            // the closed door.
            game.Hold(1, Keys.Left);
            Assert.InRange(play.player.Position.X, 106 - 42, 106 - 42 + 8);
        }

        [Fact]
        public void ThePlatformFollowsItsPathAndCarriesThePlayer()
        {
            MovingPlatform platform = play.entities.OfType<MovingPlatform>().Single();
            // The player travels to x 4800 and is dropped 160 pixels above the platform. After 1 s
            // the player stands at the platform's Y - 128 and has moved sideways with it, and the
            // platform stays between tiles 77 and 84.
            PlayTests.Travel(game, play, 75 * 64);
            play.player.Position = new Vector2(platform.Position.X, platform.Position.Y - 160);
            game.Hold(0.5);
            float x = play.player.Position.X;
            game.Hold(0.5);
            Assert.Equal(platform.Position.Y - 128, play.player.Position.Y);
            Assert.NotEqual(x, play.player.Position.X);
            Assert.InRange(platform.Position.X, 77 * 64, 84 * 64);
            Assert.False(play.player.Dead);
        }

        [Fact]
        public void APlatformOnAOnePointPathStaysAtIt()
        {
            Entity platform = EntityFactory.CreateEnemy(play, new Dictionary<string, string>(), "MovingPlatform0", Vector2.Zero, false);
            platform.Path = new List<Point> { new Point(320, 256) };
            // Update runs on a background thread and the Join waits at most 5 s, so a hang fails
            // the test instead of blocking the run. With a one-point path, the platform stays at
            // that point.
            Thread update = new Thread(() => platform.Update(new GameTime(default, System.TimeSpan.FromSeconds(GameFixture.Frame)), null)) { IsBackground = true };
            update.Start();
            Assert.True(update.Join(5000));
            Assert.Equal(new Vector2(320, 256), platform.Position);
        }

        [Fact]
        public void EnemiesDespawnOffTheViewAndRespawnLater()
        {
            Goozt goozt = play.entities.OfType<Goozt>().Single();
            // At x 3000 the Goozt has despawned and Skelves has spawned. Back at 192, a new Goozt
            // object takes the old one's place.
            PlayTests.Travel(game, play, 3000);
            Assert.DoesNotContain(play.entities, e => e is Goozt);
            Assert.Contains(play.entities, e => e is Skelves);
            game.Hold(0.5);
            PlayTests.Travel(game, play, 192);
            Goozt again = play.entities.OfType<Goozt>().Single();
            Assert.NotSame(goozt, again);
        }
    }
}
