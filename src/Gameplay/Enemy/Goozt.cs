/*
 * Implements a ground-walking enemy that paces back and forth, turns at ledges and walls, and
 * falls under gravity. It plays a bite animation when the player is in front of it and hurts the
 * player on body contact. Update runs a fixed order each frame: death check, timers, ledge-aware
 * walking, hurt knockback, split-gravity movement through Collision.TryMove, a one-pixel ground
 * probe, wall turning, attack and contact tests, then animation choice. Hurt starts a short timer
 * that blocks further damage, may set facing from PlayerHurtDirection, and makes Update reverse
 * the walk velocity while the timer lasts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;

namespace cog.Gameplay.Enemy
{
    class Goozt : Entity
    {
        //Gravity
        private const float gravity = 1200.0f;

        //Movespeed
        private const float moveSpeed = 156.25f;

        //Lashing out time
        private const float lashingOutTimeMax = 0.39f;

        /// <summary>
        /// Length of the hurt state in seconds; while it runs, further Hurt calls are ignored and
        /// walking is reversed.
        /// </summary>
        private const float hurtTimeMax = 0.3f;

        //Damage dealt
        private const int damageDealt = 5;
        /// <summary>
        /// Damage taken when Collision.TryMove reports a spike during movement.
        /// </summary>
        private const int spikeDamage = 25;

        //Box when it faces the left
        private Rectangle hitbox;
        /// <summary>
        /// Bite trigger zones: facing left covers x = -192 to 128, facing right x = 64 to 384, and
        /// both overlap the 0 to 127 body.
        /// </summary>
        private Rectangle attackTestL;
        private Rectangle attackTestR;

        //Tests whether on solid ground
        private Point fallTestL;
        /// <summary>
        /// Probe points just beyond the lower corners of the 127 by 53 bounding box, whose bottom
        /// is at y = 127. The enemy walks only while the probe ahead hits a surface top.
        /// </summary>
        private Point fallTestR;
        
        //Direction the entity is facing
        private bool movingDirection;

        //Gravity
        private Vector2 velocity;

        //Various timers
        private float lashingOutTime;
        private float hurtTime;

        //Whether walking is initialized
        private bool initialized;

        public Goozt(States.PlayState Play, string anim = "mob_goozt")
            : base(Play)
        {
            Sprite = Play.LoadSprite("animations\\game\\" + anim);
            Sprite.PlayNew(Animation, "idle", false);

            Health = 3;
            Experience = 2;

            // boundingBox is used for terrain movement; hitbox is the smaller box used for contact
            // and returned by GetBoundingBox.
            boundingBox = new Rectangle(0, 74, 127, 53);
            hitbox = new Rectangle(12, 76, 102, 51);
            fallTestL = new Point(-1, 129);
            fallTestR = new Point(129, 129);

            attackTestL = new Rectangle(-192, 76, 192 + 128, 51);
            attackTestR = new Rectangle(64, 76, 192 + 128, 51);

            movingDirection = false;

            velocity = Vector2.Zero;
        }

        public override Rectangle GetBoundingBox()
        {
            return hitbox;
        }

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // movingDirection is copied from Flipped once, on the first update, so the facing at
            // that moment decides the starting direction; for Goozt, true means moving right.
            if (!initialized)
            {
                initialized = true;
                movingDirection = Flipped;
            }

            // Horizontal speed is rebuilt from scratch every frame; only vertical velocity carries
            // over between frames.
            velocity.X = 0.0f;

            if (Dead)
            {
                Sprite.PlayNew(Animation, "dead", false);
                base.Update(gameTime, colLayer);
                // The corpse stays until the current frame of the dead animation has a FrameLength
                // of zero.
                if (Sprite.animations[Animation.Animation].Frames[Animation.Frame].FrameLength == 0)
                {
                    DeleteMe = true;
                }
                return;
            }

            if (lashingOutTime > 0)
            {
                lashingOutTime -= delta;
            }

            // The enemy walks only while the probe ahead finds a surface top. Otherwise it turns
            // and stands still this frame, so plain walking never carries it off a ledge.
            if (movingDirection)
            {
                if (Collision.CollisionTest(fallTestR, Position, colLayer, CollisionData.Top))
                    velocity.X = moveSpeed;
                else
                    movingDirection = false;
            }
            else
            {
                if (Collision.CollisionTest(fallTestL, Position, colLayer, CollisionData.Top))
                    velocity.X = -moveSpeed;
                else
                    movingDirection = true;
            }

            if (hurtTime > 0)
            {
                hurtTime -= delta;

                // Knockback: while hurt, the walk velocity is negated, so the enemy moves against
                // its facing at walking speed.
                velocity.X = -velocity.X;
            }
            else
                AttackMagic = 0;

            Vector2 oldPos = Position;

            bool spike;

            // Gravity is applied half before and half after the move, so the displacement uses the
            // average velocity over the frame; at delta = 1/60, each half adds 10 px/s.
            velocity.Y += gravity * delta / 2f;

            Position = Collision.TryMove(boundingBox, Position, velocity * delta, colLayer, 
                null, out spike);

            velocity.Y += gravity * delta / 2f;

            if (spike)
            {
                Hurt(spikeDamage);
            }

            Vector2 dir = new Vector2(0, 1);

            // Tries a 1 px drop; if TryMove leaves Y unchanged, the enemy is standing on something
            // and its falling speed is cleared so it does not build up.
            bool onGround = Collision.TryMove(boundingBox, Position, dir, colLayer,
                null, out spike).Y == Position.Y;

            if (onGround)
                velocity.Y = 0f;

            // Walking without any horizontal movement means something blocked it, so the direction
            // flips. This is skipped while hurt, so being knocked into a wall does not turn the
            // enemy.
            if (hurtTime <= 0)
            {
                if (oldPos.X == Position.X && velocity.X != 0)
                    movingDirection = !movingDirection;
            }

            Flipped = movingDirection;

            //Check for player collision

            if (!Play.player.Dead)
            {
                // The bite only sets lashingOutTime for the animation; damage comes solely from
                // the body contact test below.
                if (!Flipped)
                {
                    if (Collision.rectangleOffsetTest(attackTestL, Position,
                    Play.player.GetBoundingBox(), Play.player.Position))
                    {
                        lashingOutTime = lashingOutTimeMax;
                    }
                }
                else
                {
                    if (Collision.rectangleOffsetTest(attackTestR, Position,
                    Play.player.GetBoundingBox(), Play.player.Position))
                    {
                        lashingOutTime = lashingOutTimeMax;
                    }
                }
            }

            // Contact damage is requested every frame the boxes overlap, independent of the bite
            // and of the player's dead check above.
            if (Collision.rectangleOffsetTest(hitbox, Position,
                Play.player.GetBoundingBox(), Play.player.Position))
            {
                Play.player.Hurt(damageDealt);
            }


            // Animation priority: hurt, then bite, then idle if it made no horizontal progress,
            // otherwise walk.
            if (hurtTime > 0)
                Sprite.PlayNew(Animation, "hurt", false);
            else if (lashingOutTime > 0)
                Sprite.PlayNew(Animation, "bite", false);
            else if (oldPos.X == Position.X)
                Sprite.PlayNew(Animation, "idle", false);
            else
                Sprite.PlayNew(Animation, "walk", false);

            base.Update(gameTime, colLayer);
        }

        /// <summary>
        /// Hits during hurtTime are dropped before base.Hurt, so this override passes damage on at
        /// most once per 0.3 s window.
        /// </summary>
        public override void Hurt(int Amount)
        {
            if (hurtTime > 0)
                return;

            // For hits from the player, facing is set from PlayerHurtDirection before the
            // knockback timer starts.
            if (PlayerHurt)
            {
                movingDirection = PlayerHurtDirection;
                Flipped = movingDirection;
            }

            hurtTime = hurtTimeMax;

            base.Hurt(Amount);
        }

        public override String GetHitEffect()
        {
            return @"animations\game\hit_goo";
        }
    }
}
