/*
 * Drives the player character once per frame from gamepad input: horizontal movement, gravity and
 * jumping, collision against tiles, solid entities and moving platforms, a melee combo, spells,
 * and hits dealt to other entities. It also keeps level-based stats and XP, and rolls random
 * pickups when a kill is credited. Update runs in a fixed order: timers tick down, horizontal
 * velocity is chosen, the body moves with platform snapping, hazards and ground or ceiling probes
 * run, attack state advances, hits resolve, magic fires, a base animation is picked and jump input
 * is read. The field attack (0 none, 1 to 3 ground combo, 4 crouch, 5 air slash) is shared by
 * movement lockout, bounding-box choice, hitbox lookup and sprite-sheet selection, while
 * lastAttack records which attack sheet is on screen. All boxes are offsets inside a
 * 128-pixel-wide frame and are mirrored across it when Flipped is set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace cog.Gameplay
{
    class PlayerEntity : Entity
    {
        #region Constants
        /// <summary>
        /// Velocities are in pixels per second and are multiplied by frame seconds, so gravity is
        /// pixels per second squared; hardGravity applies whenever the jump button is not held, so
        /// releasing it early shortens the jump.
        /// </summary>
        private const float gravity = 1200f;
        private const float hardGravity = gravity * 2;
        private const float jumpForce = -600f;
        private const float moveSpeed = 250f;
        private const float runMod = 2f;

        private const float terminalVelocity = 10.0f;

        /// <summary>
        /// Seconds after leaving the ground during which a press still counts as a ground jump; it
        /// is refilled on every grounded frame.
        /// </summary>
        private const float jumpFudgeAmount = 0.1f;

        /// <summary>
        /// Mirroring the body box moves its left edge from offset 48 to 128-48-38 = 42, so shifting
        /// Position by 6 when turning keeps the box at the same place in the level.
        /// </summary>
        public const int flipAdjustMod = 6;

        /// <summary>
        /// Seconds of invulnerability after a hit; the same value also times the first combo step
        /// and the sword-slash spell.
        /// </summary>
        private const float maxAegis = 0.3f;

        private const int spikeDamage = 5;
        #endregion

        #region Variables
        private bool doubleJump = false;
        private bool jumpAttack = false;

        private float jumpFudge = 0f;

        private Vector2 velocity = Vector2.Zero;

        private bool isCrouching = false;

        /// <summary>
        /// Platform currently stood on; its per-frame horizontal movement is added to the player's
        /// so the player is carried along.
        /// </summary>
        private cog.Gameplay.Environment.MovingPlatform riding = null;

        #region Attack Variables
        /// <summary>
        /// Seconds left in the current attack step; when it runs out, the combo either advances or
        /// ends.
        /// </summary>
        private float attackTime = 0.0f;
        /// <summary>
        /// Also picks the hitbox row attackHitboxes[attack-1]; the jump kick borrows the last row
        /// through index 6.
        /// </summary>
        private int attack = 0;
        /// <summary>
        /// Attack whose sheet is showing; 0 means mainSprite is active, and a change between ground
        /// (1 to 4) and air (5) forces the animation to restart.
        /// </summary>
        private int lastAttack = 0;
        /// <summary>
        /// An X press is buffered here until a new attack can start or the current combo step ends.
        /// </summary>
        private bool attackQueued = false;
        private bool doubleJumpSlash = false;
        private AnimatedSprite[] attackAnimations;
        private AnimatedSprite mainSprite;
        private Rectangle[][] attackHitboxes;
        private Rectangle[][] flippedAttackHitboxes;
        /// <summary>
        /// Counter bumped on each new attack step and copied onto every entity hit by that step.
        /// </summary>
        private int attackMagic = 0;
        /// <summary>
        /// Cooldown between air slashes, set to 0.5 s when one starts.
        /// </summary>
        private float airAttackDelay = 0.0f;
        #endregion

        #region Player Stats

        public int MaxHealth = 0;

        public int Magic = 0;

        public int MaxMagic = 0;

        public int Level = 0;

        public int Damage = 0;

        /// <summary>
        /// Scales incoming damage in Hurt: 2 - 0.04 * DEF, so DEF 1 gives 1.96 and DEF 20 (level
        /// 20) gives 1.2.
        /// </summary>
        public float DamageMultiplier = 0f;

        public int STR = 0;

        public int DEF = 0;

        public int VIT = 0;

        public int MAG = 0;

        public int XP = 0;

        /// <summary>
        /// Cumulative XP total that triggers the next level.
        /// </summary>
        private int XPToLevelUp = 0;
        /// <summary>
        /// Threshold of the level just reached, so XP minus this is progress inside the current
        /// level.
        /// </summary>
        private int XPLastLevelUp = 0;
        /// <summary>
        /// Width of the current level's XP gap, growing by 25 each level: thresholds go 100, 225,
        /// 375, 550, and so on.
        /// </summary>
        private int XPAccumulator = 0;
        #endregion

        #region Flipped Hitboxes
        private Rectangle flippedBoundingBox;
        private Rectangle crouchBox;
        private Rectangle flippedCrouchBox;
        #endregion

        #region Magic variables
        private float magicTime = 0f;
        private int magicAttack = -1;
        private bool airMagic = false;
        #endregion

        private float aegis = 0f;
        #endregion

        public PlayerEntity(cog.States.PlayState Play) : base(Play)
        {
            // Body box inside the 128-pixel frame; its bottom at 23+104 = 127 sits at the frame's
            // foot line, which platform code treats as Position.Y + 128.
            this.boundingBox = new Rectangle(48, 23, 38, 104);
            // Mirror across the 128-pixel frame: X' = 128 - X - Width.
            this.flippedBoundingBox = new Rectangle(128 - boundingBox.X - boundingBox.Width, boundingBox.Y, boundingBox.Width, boundingBox.Height);

            // Crouch box keeps the same width and bottom edge but starts lower at 65, making the
            // body 62 tall instead of 104.
            this.crouchBox = new Rectangle(48, 65, 38, 62);
            this.flippedCrouchBox = new Rectangle(128 - crouchBox.X - crouchBox.Width, crouchBox.Y, crouchBox.Width, crouchBox.Height);

            this.Sprite = Play.LoadSprite("animations\\game\\player");

            // Kept so Sprite can be swapped back after an attack or spell sheet has replaced it.
            this.mainSprite = this.Sprite;

            this.Sprite.PlayNew(this.Animation, "idle", false);

            this.attackAnimations = new AnimatedSprite[2];
            this.attackAnimations[0] = Play.LoadSprite("animations\\game\\player_attack_1");
            this.attackAnimations[1] = Play.LoadSprite("animations\\game\\player_attack_2");

            ResetStats();

            #region fliphitboxes
            // Rows follow attack codes 1 to 5, plus row 6 for the jump kick; GetHitBox indexes a
            // row by the current animation frame, so each row needs an entry for every frame its
            // animation can show. Empty entries are frames that deal no damage.
            this.attackHitboxes = new Rectangle[6][];
            this.attackHitboxes[0] = new Rectangle[3];
            this.attackHitboxes[0][0] = Rectangle.Empty;
            this.attackHitboxes[0][1] = Rectangle.Empty;
            this.attackHitboxes[0][2] = new Rectangle(74, 44, 89, 57);
            this.attackHitboxes[1] = new Rectangle[2];
            this.attackHitboxes[1][0] = new Rectangle(64, 6, 103, 110);
            this.attackHitboxes[1][1] = new Rectangle(64, 6, 103, 110);
            this.attackHitboxes[2] = new Rectangle[1];
            this.attackHitboxes[2][0] = new Rectangle(84, 58, 81, 67);
            this.attackHitboxes[3] = new Rectangle[3];
            this.attackHitboxes[3][0] = Rectangle.Empty;
            this.attackHitboxes[3][1] = Rectangle.Empty;
            this.attackHitboxes[3][2] = new Rectangle(33, 88, 135, 39);
            this.attackHitboxes[4] = new Rectangle[2];
            // A negative Y reaches above the frame's top.
            this.attackHitboxes[4][0] = new Rectangle(64, -40, 92, 168);
            this.attackHitboxes[4][1] = new Rectangle(64, -40, 92, 168);
            this.attackHitboxes[5] = new Rectangle[1];
            this.attackHitboxes[5][0] = new Rectangle(0, 90, 128, 40);

            this.flippedAttackHitboxes = new Rectangle[6][];
            // Rectangle is a struct, so each assignment copies the box and only the copy's X is
            // mirrored.
            for (int ii = 0; ii < 6; ii++)
            {
                this.flippedAttackHitboxes[ii] = new Rectangle[this.attackHitboxes[ii].Length];
                for (int j = 0; j < this.flippedAttackHitboxes[ii].Length; j++)
                {
                    this.flippedAttackHitboxes[ii][j] = this.attackHitboxes[ii][j];
                    this.flippedAttackHitboxes[ii][j].X = 128 - this.flippedAttackHitboxes[ii][j].X - this.flippedAttackHitboxes[ii][j].Width;
                }
            }
            #endregion
        }

        /// <summary>
        /// Setting Health and Magic equal to their maximums before PopulateStats makes the
        /// recalculated maximums (75+25 = 100 and 35+15 = 50) change nothing, so the player starts
        /// full.
        /// </summary>
        public void ResetStats()
        {
            this.XP = 0;
            this.STR = 1;
            this.DEF = 1;
            this.VIT = 1;
            this.MAG = 1;
            this.Level = 1;

            this.MaxHealth = this.Health = 100;
            this.MaxMagic = this.Magic = 50;

            this.XPAccumulator = this.XPToLevelUp = 100;
            this.XPLastLevelUp = 0;

            PopulateStats();
        }

        /// <summary>
        /// Current health and magic shift by the change in their maximums, so damage already taken
        /// is kept: VIT 1 to 2 raises max health from 100 to 125 and moves 60 health to 85.
        /// </summary>
        public void PopulateStats()
        {
            this.Damage = this.STR;
            this.DamageMultiplier = 2f - this.DEF * 0.04f;
            int maxHpNew = 75 + VIT * 25;
            this.Health = this.Health + (maxHpNew - this.MaxHealth);
            this.MaxHealth = maxHpNew;
            int maxMagicNew = 35 + MAG * 15;
            this.Magic = this.Magic + (maxMagicNew - this.MaxMagic);
            this.MaxMagic = maxMagicNew;
        }

        /// <summary>
        /// Every level raises all four attributes by one; the threshold grows by the enlarged gap,
        /// for example 100 to 225 on the first level-up.
        /// </summary>
        private void LevelUp()
        {
            this.Level++;
            this.STR++;
            this.DEF++;
            this.VIT++;
            this.MAG++;
            this.XPLastLevelUp = this.XPToLevelUp;
            this.XPAccumulator += 25;
            this.XPToLevelUp += XPAccumulator;
            PopulateStats();
        }

        /// <summary>
        /// XP stops accruing at level 20, but drops still roll; a drop spawns at the centre of the
        /// victim's box in level coordinates.
        /// </summary>
        public void AddXp(int XP, Entity whoDied)
        {
            if (Level < 20)
            {
                this.XP += XP;
                UpdateLevel();
            }
            if (whoDied != null && !whoDied.NoDrop)
            {
                Rectangle boundingBox = whoDied.GetBoundingBox();
                Vector2 dropPosition = new Vector2()
                {
                    X = whoDied.Position.X + boundingBox.X + (boundingBox.Width / 2),
                    Y = whoDied.Position.Y + boundingBox.Y + (boundingBox.Height / 2)
                };
                Drop(dropPosition);
            }
        }

        /// <summary>
        /// The first roll over 0 to 99 gives a drop only below 10, a 10% chance. The second roll
        /// splits by weight: 40/40 health and magic without bombs, or 20/40/40 bomb, health and
        /// magic with them.
        /// </summary>
        private void Drop(Vector2 Position)
        {
            int bombAdjust = 0;
            int healthAdjust = 40;
            int magicAdjust = 40;

            int emptyAdjust = 10;
            int fullAdjust = 90;

            if (Play.HasBombs())
            {
                bombAdjust = 20;
            }
            
            int num = Play.dropRandom.Next(0, emptyAdjust + fullAdjust);
            
            if (num >= emptyAdjust)
            {
                return;
            }

            num = Play.dropRandom.Next(0, healthAdjust + magicAdjust + bombAdjust);
            Entity drop = null;
            // The roll is reduced by each weight in turn: with bombs, 30 fails the bomb test,
            // becomes 10 and is under 40, giving health.
            if (num < bombAdjust)
            {
                drop = new cog.Gameplay.Environment.DropBomb(Play);
            }
            else if ((num -= bombAdjust) < healthAdjust)
            {
                drop = new cog.Gameplay.Environment.DropHealth(Play);
            }
            else if ((num -= healthAdjust) < magicAdjust)
            {
                drop = new cog.Gameplay.Environment.DropMagic(Play);
            }

            if (drop != null)
            {
                drop.Position = Position;
                this.Play.entities.Add(drop);
            }
            
        }

        /// <summary>
        /// The loop lets one large award cross several thresholds, stopping at level 20.
        /// </summary>
        public void UpdateLevel()
        {
            while (this.Level < 20 && this.XP >= XPToNextLevel())
            {
                LevelUp();
            }
        }

        public int XPThisLevel()
        {
            return XP - XPLastLevelUp;
        }

        public int XPForNextLevelOnly()
        {
            return XPAccumulator;
        }

        public int XPToNextLevel()
        {
            return XPToLevelUp;
        }

        public override Rectangle GetBoundingBox()
        {
            // Special case crouch box
            if (this.isCrouching || this.attack == 4)
            {
                // The crouch box is also used during the crouch attack (4), so the body stays low
                // for its whole duration.
                return this.Flipped ? this.flippedCrouchBox : this.crouchBox;
            }
            return this.Flipped ? this.flippedBoundingBox : base.boundingBox;
        }

        private Rectangle GetHitBox()
        {
            int animation = this.attack;
            int frame = this.Animation.Frame;
            // The jump kick has no attack code; it borrows row 6 with frame 0, because the kick
            // plays on the main sheet and its frame number does not match a row.
            if (animation == 0 && this.jumpAttack)
            {
                animation = 6;
                frame = 0;
            }
            // An empty box tells the caller to skip hit testing.
            if (animation == 0 || this.Dead)
            {
                return Rectangle.Empty;
            }
            return this.Flipped ? this.flippedAttackHitboxes[animation - 1][frame] : this.attackHitboxes[animation - 1][frame];
        }

        private void PlayAttackAnim(bool force)
        {
            // Forcing a restart when nothing was playing or when switching between the ground
            // sheet (1 to 4) and the air sheet (5) avoids carrying over a frame from the other
            // sheet.
            if (this.lastAttack == 0 || (this.lastAttack > 4 && this.attack <= 4) || (this.lastAttack <= 4 && this.attack > 4))
            {
                force = true;
            }
            this.lastAttack = this.attack;
            if (this.attack <= 3)
            {
                this.Sprite = this.attackAnimations[0];
                // Combo steps 1 to 3 use clips named attack_1 to attack_3 on the ground sheet.
                this.attackAnimations[0].PlayNew(this.Animation, "attack_" + this.attack, force);
                return;
            }
            if (this.attack == 4)
            {
                this.Sprite = this.attackAnimations[0];
                this.attackAnimations[0].PlayNew(this.Animation, "attack_crouch", force);
                return;
            }
            if (this.attack == 5)
            {
                this.Sprite = this.attackAnimations[1];
                this.attackAnimations[1].PlayNew(this.Animation, "attack_jump", force);
            }
        }

        private void StopAttackAnim()
        {
            // Only acts once, on the frame an attack sheet was showing, so idle is not restarted
            // every frame.
            if (this.lastAttack == 0)
            {
                return;
            }
            this.Sprite = this.mainSprite;
            this.lastAttack = 0;
            this.Sprite.PlayNew(this.Animation, "idle", true);
        }

        private void UseMagic(bool onGround)
        {
            // Stored before the early exit because movement reads it: an air spell still allows
            // horizontal control.
            this.airMagic = !onGround;
            // A spell starts only with no melee step, no spell already running, and the selected
            // spell owned.
            if (this.attack != 0 || this.magicAttack != -1 || !Play.HasSpell(Play.SelectedMagic))
            {
                return;
            }
            this.magicAttack = Play.SelectedMagic;
            // Spell 0 costs 15 magic, plays a slash pose for maxAegis seconds and spawns a
            // projectile with power MAG * 4 at the player's position.
            if (this.magicAttack == 0 && this.Magic >= 15)
            {
                this.Magic = this.Magic - 15;
                this.magicTime = maxAegis;
                if (onGround)
                {
                    this.Sprite = this.attackAnimations[0];
                    this.attackAnimations[0].PlayNew(this.Animation, "attack_slash", false);
                }
                else
                {
                    this.Sprite = this.attackAnimations[1];
                    this.attackAnimations[1].PlayNew(this.Animation, "attack_jump", false);
                }
                cog.Gameplay.Magic.MagicSwordSlash magicSwordSlash = new cog.Gameplay.Magic.MagicSwordSlash(Play, this.Flipped, !onGround, this.MAG * 4);
                magicSwordSlash.Position = this.Position;
                Play.entities.Add(magicSwordSlash);
                return;
            }
            else if (this.magicAttack == 1)
            {
                this.magicTime = 0.72f;
                return;
            }
            else if (this.magicAttack == 2 && onGround)
            {
                magicTime = 0.63f;
                return;
            }
            else if (onGround)
            {
                magicTime = 0.2f;
            }
            // Cases that set no time, such as spell 2 in the air, clear magicAttack so the next
            // press can try again.
            if (this.magicTime <= 0)
            {
                this.magicAttack = -1;
            }
        }
        #region Player Update
        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A frame whose length is zero in the death animation marks the point where the player
            // is removed.
            if (this.Dead && Sprite.animations[Animation.Animation].Frames[Animation.Frame].FrameLength == 0)
            {
                DeleteMe = true;
            }

            if (aegis > 0)
            {
                aegis -= deltaTime;
            }

            if (magicTime > 0)
            {
                magicTime -= deltaTime;
                // When a spell's time ends, the main sheet returns so the normal animation logic
                // can take over.
                if (magicTime <= 0f)
                {
                    this.magicAttack = -1;
                    this.Sprite = this.mainSprite;
                    this.Sprite.PlayNew(this.Animation, "idle", false);
                }
            }

            bool running = Parent.Input.ButtonDown(Buttons.LeftTrigger);

            // Holding both directions cancels out to zero; running doubles the speed to 500.
            float direction = 0f;

            if (Parent.Input.ButtonDown(Buttons.DPadRight) || Parent.Input.ButtonDown(Buttons.LeftThumbstickRight))
            {
                direction += moveSpeed;
            }

            if (Parent.Input.ButtonDown(Buttons.DPadLeft) || Parent.Input.ButtonDown(Buttons.LeftThumbstickLeft))
            {
                direction -= moveSpeed;
            }

            if (running)
            {
                direction *= runMod;
            }

            // Horizontal input is ignored while dead, during the crouch attack, during a ground
            // spell and during ground combo steps; only the air slash (5) allows steering.
            if (!Dead && attack != 4 && (magicAttack == -1 || airMagic) && (attack == 0 || attack > 4))
            {
                velocity.X = direction;
            }
            else
            {
                velocity.X = 0;
            }

            // Turning shifts Position by flipAdjustMod so the mirrored box lines up with the
            // unmirrored one.
            if (velocity.X < 0)
            {
                if (!Flipped)
                {
                    Position.X += flipAdjustMod;
                }
                Flipped = true;
            }
            else if (velocity.X > 0)
            {
                if (Flipped)
                {
                    Position.X -= flipAdjustMod;
                }
                Flipped = false;
            }

            // Make first collision pass
            bool collided;
            bool groundCollide = false;
            // List Solid Entities

            List<Entity> solidEntities = new List<Entity>();
            // Solid entities such as doors are gathered each frame so the move can be blocked by
            // them as well as by tiles.
            foreach (Entity e in Play.entities)
            {
                if (e.Solid)
                {
                    solidEntities.Add(e);
                }
            }

            // Horizontal speed is limited so one step cannot carry the body box's left edge past 0
            // or its right edge past the level width in pixels.
            if (velocity.X < (-boundingBox.X - Position.X) / deltaTime)
            {
                velocity.X = (-boundingBox.X - Position.X) / deltaTime;
            }
            else if (velocity.X > ((-boundingBox.X - boundingBox.Width) + (colLayer.Width * Collision.TileWidth) - Position.X) / deltaTime)
            {
                velocity.X = ((-boundingBox.X - boundingBox.Width) + (colLayer.Width * Collision.TileWidth) - Position.X) / deltaTime;
            }

            float currentGravity;
            if (Parent.Input.ButtonDown(Buttons.A))
            {
                currentGravity = gravity;
            }
            else
            {
                currentGravity = hardGravity;
            }

            // Half the gravity is added before the move and half after, so the step moves v*dt +
            // g*dt²/2, matching constant acceleration at any frame rate.
            velocity.Y += ((currentGravity * deltaTime) / 2.0f);


            // The returned position is where the body ends up after collision has stopped it.
            Vector2 correctedPosition = Collision.TryMove((Flipped ? flippedBoundingBox : boundingBox), Position, velocity * deltaTime, colLayer, solidEntities, out collided);

            velocity.Y += ((currentGravity * deltaTime) / 2.0f);

            // Landing on a platform is checked only when moving down: a platform top, now or last
            // frame, must lie between the old and new foot lines (Position.Y + 128).
            if (correctedPosition.Y > Position.Y)
            {
                foreach (Entity e in Play.entities)
                {
                    if (e is cog.Gameplay.Environment.MovingPlatform)
                    {
                        cog.Gameplay.Environment.MovingPlatform m = e as cog.Gameplay.Environment.MovingPlatform;
                        Vector2 pos = m.Position;
                        Vector2 lastPos = m.LastPosition;
                        if (((pos.Y >= Position.Y + 128f) && (pos.Y <= correctedPosition.Y + 128)) ||
                            ((lastPos.Y > Position.Y + 128f) && (lastPos.Y < correctedPosition.Y + 128)))
                        {
                            Rectangle bBox = GetBoundingBox();
                            bBox.X += (int)correctedPosition.X;

                            // Platforms are treated as 128 wide; the body box is placed at the new
                            // X for the overlap test.
                            if (pos.X <= bBox.Right && pos.X + 128 >= bBox.Left)
                            {
                                groundCollide = true;
                                // Snaps the feet onto the platform's top.
                                correctedPosition.Y = pos.Y - 128;
                                riding = m;
                            }
                        }
                    }
                }
            }

            if (riding != null)
            {
                correctedPosition.X += (riding.Position.X - riding.LastPosition.X);
            }

            // Without a fresh landing, the player stays glued to the ridden platform while
            // overlapping it and not holding jump; walking off it or holding jump releases it.
            if (!groundCollide && riding != null)
            {
                if (!Parent.Input.ButtonDown(Buttons.A))
                {
                    Vector2 pos = riding.Position;
                    Rectangle bBox = GetBoundingBox();
                    bBox.X += (int)correctedPosition.X;
                    if (pos.X <= bBox.Right && pos.X + 128 >= bBox.Left)
                    {
                        groundCollide = true;
                        correctedPosition.Y = riding.Position.Y - 128;
                    }
                    else
                    {
                        riding = null;
                    }
                }
                else
                {
                    riding = null;
                }
            }

            Position = correctedPosition;

            // Touching a tile flagged Hurts costs spikeDamage; the invulnerability window in Hurt
            // keeps this from applying every frame.
            Collision.CollisionTest(boundingBox, Position, colLayer, Position, CollisionData.Hurts, null, out collided);
            if (collided)
            {
                Hurt(spikeDamage);
            }

            // A 1-pixel downward probe that does not move means something is underfoot.
            if (!groundCollide && velocity.Y >= 0)
            {
                Vector2 GroundCheck = new Vector2(0f, 1f);
                groundCollide = Collision.TryMove((Flipped ? flippedBoundingBox : boundingBox), Position, GroundCheck, colLayer, solidEntities, out collided).Y == Position.Y;
            }

            Vector2 CeilingCheck = new Vector2(0f, -1f);

            // A blocked 1-pixel upward probe while rising stops upward motion.
            if ((Collision.TryMove((Flipped ? flippedBoundingBox : boundingBox), Position, CeilingCheck, colLayer, solidEntities, out collided).Y == Position.Y) && velocity.Y < 0)
            {
                // Hit ceiling
                velocity.Y = 0;
            }

            // Crouching is recomputed each frame and needs the ground, down held and no horizontal
            // velocity.
            this.isCrouching = false;

            if (groundCollide)
            {
                // Landing refills the late-jump window and clears the double jump, jump kick and
                // air-slash flags.
                jumpFudge = jumpFudgeAmount;
                velocity.Y = 0f;
                jumpAttack = false;
                doubleJump = false;
                doubleJumpSlash = false;

                if ((Parent.Input.ButtonDown(Buttons.DPadDown) || Parent.Input.ButtonDown(Buttons.LeftThumbstickDown)) && velocity.X == 0)
                {
                    // Crouch
                    this.isCrouching = true;
                }
            }
            else if (jumpFudge > 0)
            {
                jumpFudge -= deltaTime;
            }

            if (!Dead && Parent.Input.ButtonPressed(Buttons.X))
            {
                attackQueued = true;
            }
            else if (Dead)
            {
                attackQueued = false;
                attackTime = 0f;
                StopAttackAnim();
            }

            // When a step expires, a press buffered during step 1 leads to step 2 (0.25 s) and
            // during step 2 to step 3 (0.2 s); otherwise, or after step 3, 4 or 5, the attack
            // ends.
            if (attackTime > 0)
            {
                attackTime -= deltaTime;
                if (attackTime <= 0f)
                {
                    if (attack < 3 && attackQueued)
                    {
                        attackQueued = false;
                        attack++;
                        attackMagic++;
                        if (attack == 3)
                        {
                            attackTime = 0.2f;
                        }
                        else if (attack == 2)
                        {
                            attackTime = 0.25f;
                        }
                        else
                        {
                            attackTime = maxAegis;
                        }
                    }
                    else
                    {
                        attack = 0;
                    }
                }
            }
            
            if (airAttackDelay > 0)
            {
                airAttackDelay -= deltaTime;
            }

            // A new attack is a 0.4 s crouch strike, an air slash if the 0.5 s cooldown has
            // passed, or combo step 1 for 0.3 s; during the cooldown the press is used up without
            // attacking.
            if (attackQueued && attack == 0)
            {
                attackQueued = false;
                attackMagic++;
                // Begin attack
                if (isCrouching)
                {
                    attackTime = 0.4f;
                    attack = 4;
                }
                else if (!groundCollide)
                {
                    if (airAttackDelay <= 0f)
                    {
                        if (doubleJump)
                        {
                            doubleJumpSlash = true;
                        }
                        attackTime = 0.2f;
                        attack = 5;
                        airAttackDelay = 0.5f;
                    }
                }
                else
                {
                    attackTime = maxAegis;
                    attack = 1;
                }
                if (attack != 0)
                {
                    PlayAttackAnim(true);
                }
            }

            // Reset to zero once it exceeds 0xFFFFFF.
            if (attackMagic > 0xFFFFFF)
            {
                attackMagic = 0;
            }

            if (attack == 0)
            {
                StopAttackAnim();
            }

            // Called every frame with force false so the current attack clip keeps playing or
            // switches clips as the combo advances.
            if (lastAttack != 0)
            {
                PlayAttackAnim(false);
            }

            // Perform possible collisions
            if ((attack != 0 || ((!groundCollide && jumpAttack))))
            {
                Rectangle aBox = GetHitBox();
                Rectangle pBox = GetBoundingBox();
                if (aBox.Width != 0 && aBox.Height != 0)
                {
                    // An index loop is used because hit effects and drops are added to
                    // Play.entities during the loop, which would break a foreach over the list.
                    for (int i = 0; i < Play.entities.Count; i++)
                    {
                        Entity e = Play.entities[i];
                        Rectangle eBox = e.GetBoundingBox();
                        // Immortal entities such as doors and exit blocks never take hits.
                        if (!e.Immortal && !e.Dead && Collision.rectangleOffsetTest(aBox, Position, eBox, e.Position))
                        {
                            // Enemy collision
                            e.AttackMagic = attackMagic;
                            e.PlayerHurt = true;
                            // True when the target's centre is left of or level with the player's
                            // centre; PlayerHurt is raised only for the duration of the Hurt call.
                            e.PlayerHurtDirection = (e.Position.X + eBox.X + (eBox.Width / 2)) <= (Position.X + pBox.X + (pBox.Width / 2));
                            e.Hurt(this.Damage);
                            e.PlayerHurt = false;
                            // Any hit effect is placed at the centre of the overlap between hitbox
                            // and target.
                            Rectangle intersection = Collision.RectangleIntersection(aBox, Position, eBox, e.Position);
                            Vector2 hitPoint = new Vector2
                            {
                                X = intersection.X + (intersection.Width / 2),
                                Y = intersection.Y + (intersection.Height / 2)
                            };
                            string hitEffect = e.GetHitEffect();
                            if (hitEffect != null)
                            {
                                // Notify Game we want a little spark effect
                                HitEffect hit = new HitEffect(Play, hitEffect, 0.2f);
                                hit.Position = hitPoint;
                                Play.entities.Add(hit);
                            }
                            // XP and a drop roll are given only when this hit leaves the target
                            // dead.
                            if (e.Dead)
                            {
                                AddXp(e.Experience, e);
                            }
                        }
                    }
                }
            }

            if (!Dead && Play.Parent.Input.ButtonPressed(Buttons.Y))
            {
                // Uses this frame's ground result to choose between the ground and air versions of
                // a spell.
                UseMagic(groundCollide);
            }

            // A base animation is chosen only when no attack or spell sheet is showing, in
            // priority order: death, hurt, ground poses, kick, rising, falling.
            if (this.lastAttack == 0 && this.magicAttack == -1)
            {
                if (Dead)
                {
                    Sprite.PlayNew(this.Animation, "death", false);
                }
                else if (aegis > 0)
                {
                    Sprite.PlayNew(this.Animation, "hurt", false);
                }
                else if (groundCollide)
                {
                    if (velocity.X == 0)
                    {
                        if (this.isCrouching)
                        {
                            Sprite.PlayNew(this.Animation, "crouch", false);
                        }
                        else
                        {
                            Sprite.PlayNew(this.Animation, "idle", false);
                        }
                    }
                    else if (running)
                    {
                        Sprite.PlayNew(this.Animation, "run", false);
                    }
                    else
                    {
                        Sprite.PlayNew(this.Animation, "walk", false);
                    }
                }
                else if (jumpAttack)
                {
                    Sprite.PlayNew(this.Animation, "kick", false);
                }
                else if (velocity.Y < 0)
                {
                    Sprite.PlayNew(this.Animation, (doubleJump && !doubleJumpSlash) ? "double_jump" : "jump", false);
                }
                else if (velocity.Y > 0)
                {
                    Sprite.PlayNew(this.Animation, "drop", false);
                }
            }

            if (!Dead && attack == 0 && Parent.Input.ButtonPressed(Buttons.A))
            {
                // A jump is a normal jump on the ground or within the late-jump window; the first
                // press in the air is a double jump, and the next starts the jump kick, which
                // forces downward speed to at least 375. Nothing happens during an attack.
                if (groundCollide || jumpFudge > 0)
                {
                    doubleJump = false;
                    jumpFudge = 0;
                    velocity.Y = jumpForce;
                }
                else if (!doubleJump)
                {
                    doubleJump = true;
                    velocity.Y = jumpForce;
                }
                else if (!jumpAttack)
                {
                    if (velocity.Y < 375f)
                    {
                        velocity.Y = 375;
                    }
                    jumpAttack = true;
                }
            }

            // Falling below the bottom of the level kills the player at once.
            if (Position.Y > (colLayer.Height * Collision.TileHeight))
            {
                Health = 0;
                Dead = true;
            }

            base.Update(gameTime, colLayer);
        }
        #endregion
        #region Hurt
        public override void Hurt(int Amount)
        {
            // Non-positive damage and hits during invulnerability are ignored.
            if (Amount <= 0 || aegis > 0)
            {
                return;
            }
            // The scaled amount is truncated: 5 spike damage * 1.96 = 9.8 becomes 9, after which
            // 0.3 s of invulnerability begins.
            base.Hurt((int)(Amount * this.DamageMultiplier));
            this.aegis = maxAegis;
        }
        #endregion

        
        /// <summary>
        /// Drawing adds nothing to the base entity's drawing.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, int CameraX, int CameraY)
        {
            base.Draw(spriteBatch, CameraX, CameraY);
        }


    }
}
