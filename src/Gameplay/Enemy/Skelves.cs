/*
 * Implements a patrolling melee enemy that walks between ledges and walls, chases the player
 * inside a wide zone, and slashes with a sword box on its facing side. Each slash is followed by a
 * one-second cooldown. The per-frame order resembles Goozt's, but with a ground probe before
 * walking and a chase override after the ledge logic. The chase flag is computed at the end of one
 * frame and read in the next. Flipped is the inverse of movingDirection here, and Draw shifts the
 * sprite 18 px while Flipped without moving the entity itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;

namespace cog.Gameplay.Enemy
{
    class Skelves : Entity
    {
        //Gravity
        private const float gravity = 1200.0f;

        //Movespeed
        private const float moveSpeed = 256.25f;

        //Lashing out time
        private const float lashingOutTimeMax = 0.3f;

        /// <summary>
        /// Hurt lockout and knockback time in seconds, used by Hurt and Update.
        /// </summary>
        private const float hurtTimeMax = 0.3f;

        //Damage dealt
        private const int damageDealt = 20;
        private const int spikeDamage = 25;

        //Delay between attacks
        private const float atkDelayTimeMax = 1f;

        //Box when it faces the left
        private Rectangle hitbox;
        /// <summary>
        /// Slash trigger zones, each 352 px wide: facing left covers x = -160 to 192, facing right
        /// x = 96 to 448.
        /// </summary>
        private Rectangle attackTestL;
        private Rectangle attackTestR;

        //Tests whether on solid ground
        private Point fallTestL;
        /// <summary>
        /// Probe points just outside the left and right edges of the 22 px wide bounding box (x =
        /// 93 to 114), 2 px below its bottom at y = 191.
        /// </summary>
        private Point fallTestR;

        //Box for the sword when attacking
        private Rectangle swordBoxL;
        /// <summary>
        /// The sword boxes mirror each other around x = 96: the left spans 21 to 79, the right 113
        /// to 171.
        /// </summary>
        private Rectangle swordBoxR;

        private Rectangle chaseBox;


        //Direction the entity is facing
        private bool movingDirection;

        //Gravity
        private Vector2 velocity;

        //Various timers
        private float lashingOutTime;
        private float hurtTime;
        /// <summary>
        /// Cooldown after a slash ends; no new slash can start until it reaches zero.
        /// </summary>
        private float atkDelay;

        //Whether walking is initialized
        private bool initialized;

        //Whether the player can be chased
        private bool chasing;

        public Skelves(States.PlayState Play, string anim = "mob_skelves")
            : base(Play)
        {
            Sprite = Play.LoadSprite("animations\\game\\" + anim);
            Sprite.PlayNew(Animation, "idle", false);

            Health = 6;
            Experience = 2;

            boundingBox = new Rectangle(93, 84, 22, 107);
            hitbox = new Rectangle(93, 84, 22, 107);
            swordBoxL = new Rectangle(21, 80, 58, 69);
            swordBoxR = new Rectangle(113, 80, 58, 69);
            fallTestL = new Point(92, 193);
            fallTestR = new Point(92 + 24, 193);

            attackTestL = new Rectangle(-160, 84, 160 + 192, 107);
            attackTestR = new Rectangle(96, 84, 160 + 192, 107);

            // Chase zone starts 288 px left of the origin and is 672 px wide, so it reaches 192 px
            // past the right edge of the 192 px frame.
            chaseBox = new Rectangle(-3 * 96, boundingBox.Y, 480 + 192, 107);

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
            if (!initialized)
            {
                initialized = true;
                // Unlike Goozt, movingDirection is the inverse of Flipped, so Flipped true means
                // facing left.
                movingDirection = !Flipped;
            }

            velocity.X = 0.0f;

            if (Dead)
            {
                Sprite.PlayNew(Animation, "dead", false);
                base.Update(gameTime, colLayer);
                if (Sprite.animations[Animation.Animation].Frames[Animation.Frame].FrameLength == 0)
                {
                    DeleteMe = true;
                }
                return;
            }

            if (atkDelay > 0)
            {
                atkDelay -= delta;
            }

            if (lashingOutTime > 0)
            {
                lashingOutTime -= delta;

                // The cooldown starts only when a slash finishes, not when it begins.
                if (lashingOutTime <= 0)
                {
                    atkDelay = atkDelayTimeMax;
                }
            }

            Vector2 dir = new Vector2(0, 1);

            bool spike;

            // The ground probe runs before walking, so ledge turns happen only while standing; in
            // the air the enemy keeps its direction.
            bool onGround = Collision.TryMove(boundingBox, Position, dir, colLayer, null, out spike).Y == Position.Y;

            if (movingDirection)
            {
                if (Collision.CollisionTest(fallTestR, Position, colLayer, CollisionData.Top))
                    velocity.X = moveSpeed;
                else if (onGround)
                    movingDirection = false;
            }
            else
            {
                if (Collision.CollisionTest(fallTestL, Position, colLayer, CollisionData.Top))
                    velocity.X = -moveSpeed;
                else if (onGround)
                    movingDirection = true;
            }

            // chasing comes from the previous frame's chase-zone test. It overrides the ledge
            // logic and walks toward the player, comparing the player's X plus 64 with its own X
            // plus 96, even where no ground lies ahead.
            if (chasing)
            {
                movingDirection = (Play.player.Position.X + 64
                    > Position.X + 96);

                if (movingDirection)
                {
                    velocity.X = moveSpeed;
                }
                else
                {
                    velocity.X = -moveSpeed;
                }
            }

            if (hurtTime > 0)
            {
                hurtTime -= delta;

                // Knockback reverses whatever velocity walking or chasing chose.
                velocity.X = -velocity.X;
            }
            else
                AttackMagic = 0;

            Vector2 oldPos = Position;

            velocity.Y += gravity * delta / 2f;

            Position = Collision.TryMove(boundingBox, Position, velocity * delta, colLayer,
                null, out spike);

            velocity.Y += gravity * delta / 2f;

            if (spike)
            {
                Hurt(spikeDamage);
            }

            onGround = Collision.TryMove(boundingBox, Position, dir, colLayer,
                null, out spike).Y == Position.Y;

            if (onGround)
                velocity.Y = 0f;

            if (hurtTime <= 0)
            {
                // Turns at a wall only if it moved in neither axis while trying to walk, and only
                // when not chasing, cooling down or slashing; in those states it keeps its facing.
                if (oldPos.X == Position.X && oldPos.Y == Position.Y && velocity.X != 0 &&
                    !chasing && atkDelay <= 0 && lashingOutTime <= 0)
                    movingDirection = !movingDirection;
            }

            Flipped = !movingDirection;

            //Check for player collision
            Rectangle playerBoundingBox = Play.player.GetBoundingBox();

            // A new slash starts only when both the cooldown and any current slash are over. Since
            // expiry sets atkDelay to 1 s, slashes begin at most about every 1.3 s.
            if (atkDelay <= 0 && lashingOutTime <= 0)
            {
                if (!Play.player.Dead)
                {
                    if (Flipped)
                    {
                        if (Collision.rectangleOffsetTest(attackTestL, Position,
                        playerBoundingBox, Play.player.Position))
                        {
                            lashingOutTime = lashingOutTimeMax;
                        }
                    }
                    else
                    {
                        if (Collision.rectangleOffsetTest(attackTestR, Position,
                        playerBoundingBox, Play.player.Position))
                        {
                            lashingOutTime = lashingOutTimeMax;
                        }
                    }
                }
            }

            // Computed after movement and read next frame by the chase override. The zone is not
            // mirrored, so it extends 288 px left of the origin whichever way the enemy faces.
            chasing = (Collision.rectangleOffsetTest(chaseBox, Position,
                playerBoundingBox, Play.player.Position));

            // Damage is requested on body contact at any time, or with the sword box on the facing
            // side while slashing; Flipped selects the left box.
            if (Collision.rectangleOffsetTest(hitbox, Position,
                Play.player.GetBoundingBox(), Play.player.Position) ||
                (Flipped && lashingOutTime > 0 &&
                Collision.rectangleOffsetTest(swordBoxL, Position,
                playerBoundingBox, Play.player.Position)) ||
                (!Flipped && lashingOutTime > 0 &&
                Collision.rectangleOffsetTest(swordBoxR, Position,
                playerBoundingBox, Play.player.Position)))
            {
                Play.player.Hurt(damageDealt);
            }


            // There is no hurt animation: slash comes first, then idle if it made no horizontal
            // progress, otherwise walk.
            if (lashingOutTime > 0)
                Sprite.PlayNew(Animation, "slash", false);
            else if (oldPos.X == Position.X)
                Sprite.PlayNew(Animation, "idle", false);
            else
                Sprite.PlayNew(Animation, "walk", false);

            base.Update(gameTime, colLayer);
        }

        /// <summary>
        /// Shifts the drawn sprite 18 px right while facing left and restores Position afterwards,
        /// so movement and collision tests never see the offset.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, int CameraX, int CameraY)
        {
            if (Flipped)
            {
                Position.X += 18;
            }

            base.Draw(spriteBatch, CameraX, CameraY);

            if (Flipped)
            {
                Position.X -= 18;
            }
        }

        /// <summary>
        /// Hits during hurtTime are dropped. Player hits set movingDirection from
        /// PlayerHurtDirection and keep Flipped as its inverse.
        /// </summary>
        public override void Hurt(int Amount)
        {
            if (hurtTime > 0)
                return;

            if (PlayerHurt)
            {
                movingDirection = PlayerHurtDirection;
                Flipped = !movingDirection;
            }

            hurtTime = hurtTimeMax;

            base.Hurt(Amount);
        }

        public override String GetHitEffect()
        {
            return @"animations\game\hit_sparks";
        }
    }
}
