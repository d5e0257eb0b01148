//Leecher
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using System;
using cog.States;

namespace cog.Gameplay.Enemy
{
   /// <summary>
   /// A flying enemy that hovers at its spawn point until the player enters a wide zone on either
   /// side, winds up briefly, then flies off horizontally along a sine path measured from where it
   /// started; it moves by changing Position directly, with no tile collision.
   /// </summary>
   class Leecher : Entity
   {
      #region Constants

      /// <summary>
      /// At 60 updates a second this is about 7.3 units per frame.
      /// </summary>
      private const float moveSpeed = 437.5f;
      private const float lashingOutTimeMax = 0.3f;
      private const float hurtTimeMax = 0.3f;

      private const int damageDealt = 5;
      private const int spikeDamage = 25;

      /// <summary>
      /// The path height is originY + sin(distance / wavelength) * amplitude, so the offset swings
      /// by up to 64 either way and repeats every 2π·128, about 804 units of horizontal travel.
      /// </summary>
      private const float amplitude = 64f;
      private const float wavelength = 128f;

      #endregion

      #region Fields
      private float originY;
      /// <summary>
      /// -999 marks the origin as not yet captured; the first Update stores the spawn position in
      /// originX and originY.
      /// </summary>
      private float originX = -999f;
      private Rectangle hitbox;
      private Rectangle attackTestL;
      private Rectangle attackTestR;

      private bool movingDirection;
      private Vector2 velocity;
      private float lashingOutTime;
      private float hurtTime;
      private bool moving;

      private bool initialized;
      #endregion

      #region Constructors
      public Leecher (PlayState Play, string anim = "mob_leecher")
         : base (Play)
      {
         Sprite = Play.LoadSprite("animations\\game\\" + anim);
         Sprite.PlayNew (Animation, "idle", false);
         Health = 1;
         Experience = 1;

         boundingBox = new Rectangle (9, 31, 42, 71);
         hitbox = new Rectangle (9, 31, 42, 71);

         // The sight zones are 320 wide: the left spans X -288 to 32 and the right 32 to 352,
         // relative to the position given to the test.
         attackTestL = new Rectangle (-288, 27, 320, 100);
         attackTestR = new Rectangle (32, 27, 320, 100);
         movingDirection = false;
         velocity = Vector2.Zero;

         Layer = 2; //air
      }
      #endregion
      public override Rectangle GetBoundingBox ()
      {
         return hitbox;
      }
      public override void Update (GameTime gameTime, LevelLayer colLayer)
      {
         float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

         if (originX < 0)
         {
            originX = Position.X;
            originY = this.Position.Y;
         }

         // Initialization - Important
         if (!initialized)
         {
            initialized = true;
            movingDirection = Flipped;
         }

         velocity.X = 0f;

         // If we're dead, that's it.
         if (Dead)
         {
            Sprite.PlayNew (Animation, "dead", false);
            base.Update (gameTime, colLayer);
            if (Sprite.animations[Animation.Animation].Frames[Animation.Frame].FrameLength == 0)
            {
               this.DeleteMe = true;
            }
            return;
         }

         velocity.X = 0f;
         // Velocity is rebuilt each frame and Y stays zero, because height comes only from the
         // sine formula below.
         velocity.Y = 0f;

         Rectangle playerBB = Play.player.GetBoundingBox();
         
         //Wind up, then take off
         if (lashingOutTime > 0f)
         {
            // A sighting starts a 0.3 second takeoff; when it runs out, moving is set and nothing
            // here clears it, so the leecher keeps flying.
            lashingOutTime -= elapsedTime;
            if (lashingOutTime <= 0)
            {
               moving = true;
            }
         }

         if (moving)
         {
            if (movingDirection)
            {
               velocity.X = moveSpeed;
            }
            else
            {
               velocity.X = -moveSpeed;
            }
         }

         Vector2 originalPos = this.Position;

         //Properly set variables for movement
         Position += velocity * elapsedTime;

         this.Flipped = movingDirection;

         
         //Check if we're looking at the player, and attack if we are
         if (!Play.player.Dead && lashingOutTime <= 0f && !moving)
         {
            // Sighting is only tested while idle, so the direction fixed at launch holds for the
            // whole flight unless Hurt changes it.
            if (Collision.rectangleOffsetTest(attackTestL, this.Position, playerBB, Play.player.Position))
            {
               lashingOutTime = lashingOutTimeMax;
               movingDirection = false;
            }
            else if (Collision.rectangleOffsetTest(attackTestR, this.Position, playerBB, Play.player.Position))
            {
               lashingOutTime = lashingOutTimeMax;
               movingDirection = true;
            }
         }

         // Player takes damage if it touches them
         if (Collision.rectangleOffsetTest(hitbox, this.Position, playerBB, Play.player.Position))
         { 
            Play.player.Hurt(damageDealt);
         }

         // Distance is absolute, so the path is the same whichever way it flies; for example 201
         // units out gives 201 / 128 ≈ 1.57, sin ≈ 1, so Y = originY + 64.
         float scaleX = Math.Abs(Position.X - originX) / wavelength;

         // Assigning Position.Y on its own compiles only because Position is a field rather than a
         // property.
         Position.Y = originY + (float)Math.Sin(scaleX) * amplitude;

         if (lashingOutTime > 0f)
         {
            Sprite.PlayNew (Animation, "takeoff", false);
         }
         else
         {
            // fly plays whenever this frame's step changed X, which only happens after takeoff.
            if (originalPos.X != Position.X)
            {
               Sprite.PlayNew (Animation, "fly", false);
            } else {
               Sprite.PlayNew (Animation, "idle", false);
            }
         }
         //Animation updated
         base.Update (gameTime, colLayer);
      }
      
      public override void Hurt (int Amount)
      {
         // A hit is ignored while hurtTime is positive.
         if (hurtTime > 0f)
            return;
         if (PlayerHurt)
         {
            // A hit from the player turns the leecher to PlayerHurtDirection, which also becomes
            // its flight direction.
            this.Flipped = movingDirection = PlayerHurtDirection;
         }
         hurtTime = hurtTimeMax;
         base.Hurt (Amount);
      }
      
      public override string GetHitEffect ()
      {
         return "animations\\game\\hit_blood";
      }

   }
}
