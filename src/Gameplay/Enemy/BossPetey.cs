/*
 * Defines a stationary, immortal turret enemy and the fireball it shoots. While the player is
 * inside a horizontal band around the turret, it cycles through wake, shoot and vomit phases.
 * Petey.Update advances only one positive phase timer per frame. When a timer runs out it seeds
 * the next one, so at most one timer is positive at any time, and the animation is picked in the
 * same priority order. FIRE adds a PeteyFireball to the play state's entity list. The fireball
 * flies horizontally, and when it touches the player it deals damage and marks itself for removal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;

namespace cog.Gameplay.Enemy
{
    class Petey : Entity
    {
        /// <summary>
        /// Phase durations in seconds, counted down by Update.
        /// </summary>
        const float maxWakeTime = 0.39f;
        const float maxShootTime = 1f;
        const float maxVomitTime = 0.2f;
        const float maxSleepTime = 0.39f;

        /// <summary>
        /// Phase timers: a positive value means that phase is running, and all four at zero means
        /// idle and watching for the player.
        /// </summary>
        float sleepTime = 0;

        float wakeTime = 0;

        float shootTime = 0;

        float vomitTime = 0;

        /// <summary>
        /// Detection zones relative to Position, set in the constructor.
        /// </summary>
        Rectangle attackTestL;
        Rectangle attackTestR;

        /// <summary>
        /// FIRE returns this shared object; its ALL and CANNONS methods only chain, so the firing
        /// itself happens entirely in FIRE.
        /// </summary>
        dummyCannonFire dummy = new dummyCannonFire();

        public Petey(States.PlayState Play)
            : base(Play)
        {
            Sprite = Play.LoadSprite("animations\\game\\trap_petey");
            Sprite.PlayNew(Animation, "idle", false);

            Immortal = true;

            int range = 320;

            // With range 320, the left zone spans x = -301 to 19 and the right zone x = 19 to 339,
            // both 38 px tall. Together they form a 640 px band split at x = 19, the point
            // FaceThePlayer compares against.
            attackTestL = new Rectangle(19 - range, 0, range, 38);
            attackTestR = new Rectangle(19, 0, range, 38);
        }

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Only the first positive timer in this chain advances each frame. The cycle runs
            // idle, wake, shoot, vomit, then either shoot again or sleep, and after sleeping it is
            // back to idle.
            if (sleepTime > 0)
            {
                sleepTime -= delta;
            }
            else if (wakeTime > 0)
            {
                wakeTime -= delta;

                // Shooting starts only after the full wake phase; the shot itself goes off when
                // shootTime runs out, one second later.
                if (wakeTime <= 0)
                {
                    shootTime = maxShootTime;
                }
            }
            else if (shootTime > 0)
            {
                shootTime -= delta;

                if (shootTime <= 0)
                {
                    // FIRE spawns the fireball; the rest of the chain has no effect.
                    FIRE().ALL().CANNONS();
                    vomitTime = maxVomitTime;
                }
            }
            else if (vomitTime > 0)
            {
                vomitTime -= delta;

                if (vomitTime <= 0)
                {
                    // If the player is still in range, the turret faces them again and skips
                    // waking to fire again. Otherwise sleepTime is set to maxWakeTime before it
                    // returns to idle.
                    if (AreYouThere())
                    {
                        FaceThePlayer();
                        shootTime = maxShootTime;
                    }
                    else
                    {
                        sleepTime = maxWakeTime;
                    }
                }
            }
            else
            {
                // Idle is one of only two places, along with the end of a volley, where Petey
                // turns toward the player.
                if (AreYouThere())
                {
                    FaceThePlayer();
                    wakeTime = maxWakeTime;
                }
            }

            // The animation follows the same priority as the timers, so it matches whichever phase
            // is running after this frame's transitions.
            if (sleepTime > 0)
            {
                Sprite.PlayNew(Animation, "sleeping", false);
            }
            else if (wakeTime > 0)
            {
                Sprite.PlayNew(Animation, "waking", false);
            }
            else if (shootTime > 0)
            {
                Sprite.PlayNew(Animation, "awake", false);
            }
            else if (vomitTime > 0)
            {
                Sprite.PlayNew(Animation, "vomit", false);
            }
            else
            {
                Sprite.PlayNew(Animation, "idle", false);
            }

            base.Update(gameTime, colLayer);
        }

        /// <summary>
        /// Flipped is set when the player's X plus 64 lies right of Petey's X plus 19, so Flipped
        /// means facing right; FIRE and PeteyFireball depend on that meaning.
        /// </summary>
        private void FaceThePlayer()
        {
            if (Play.player.Position.X + 64 > Position.X + 19)
            {
                Flipped = true;
            }
            else
            {
                Flipped = false;
            }
        }

        /// <summary>
        /// True when the player's bounding box, placed at the player's position, overlaps either
        /// detection zone placed at Petey's position.
        /// </summary>
        private bool AreYouThere()
        {
            Rectangle playerRect = Play.player.GetBoundingBox();

            return (Collision.rectangleOffsetTest(attackTestL, Position, playerRect, Play.player.Position) ||
                Collision.rectangleOffsetTest(attackTestR, Position, playerRect, Play.player.Position));
        }

        /// <summary>
        /// Spawns the fireball at Petey's position, 30 px lower, and 30 px further right when
        /// facing right. The fireball inherits Flipped, which sets its travel direction.
        /// </summary>
        private dummyCannonFire FIRE()
        {
            PeteyFireball a = new PeteyFireball(Play);
            a.Position = this.Position;
            a.Flipped = Flipped;
            a.Position.Y += 30;

            if (Flipped)
                a.Position.X += 30;

            Play.entities.Add(a);

            return dummy;
        }
    }

    class dummyCannonFire
    {
        public dummyCannonFire ALL()
        {
            return this;
        }

        public void CANNONS()
        {
            //Nope.
        }
    }

    class PeteyFireball : Entity
    {
        /// <summary>
        /// Horizontal speed in pixels per second; at 60 frames per second that is about 10.4 px per
        /// frame.
        /// </summary>
        const float speed = 625f;

        const int damage = 10;

        Rectangle flippedBoundingBox;

        public PeteyFireball(States.PlayState Play)
            : base(Play)
        {
            Sprite = Play.LoadSprite("animations\\game\\trap_petey_fireball");
            Sprite.PlayNew(Animation, "idle", false);
            boundingBox = new Rectangle(0, 0, 17, 20);
            // Used instead of boundingBox while Flipped; it sits 13 px further right.
            flippedBoundingBox = new Rectangle(13, 0, 17, 20);
            NoDrop = true;
        }

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            // A dead fireball is only marked for removal and skips movement and hit tests.
            if (Dead)
            {
                DeleteMe = true;
                return;
            }

            float dir;

            // Flipped fireballs travel toward positive X, matching Petey's meaning of Flipped.
            if (Flipped)
            {
                dir = speed;
            }
            else
            {
                dir = -speed;
            }

            Position.X += dir * (float)gameTime.ElapsedGameTime.TotalSeconds;

            Rectangle rect = (Flipped ? flippedBoundingBox : boundingBox);

            // On touching the player, the fireball marks itself for removal in the same step as
            // dealing 10 damage.
            if (Collision.rectangleOffsetTest(rect, Position, Play.player.GetBoundingBox(),
                Play.player.Position))
            {
                DeleteMe = true;
                Play.player.Hurt(damage);
            }

            base.Update(gameTime, colLayer);
        }
    }
}
