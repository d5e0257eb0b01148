/*
 * A ground enemy that stands still until the player comes within reach, then lunges toward them
 * for a set time while gravity and tile collision shape its motion. Each Update handles death
 * first, then the chase, the move through Collision.TryMove, the ground and wall checks, a new
 * look for the player, contact damage and finally the animation. Facing is kept in movingDirection
 * and copied to Flipped every frame, and Hurt can turn it toward PlayerHurtDirection. A hit starts
 * a short window in which further hits are ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using cog.States;

namespace cog.Gameplay.Enemy
{
   class Ghoul : Entity
   {
      #region Constants
      private const float gravity = 1200f;
      /// <summary>
      /// In units per second; at 60 updates a second the lunge covers about 5.2 units a frame.
      /// </summary>
      private const float moveSpeed = 312.5f;
      /// <summary>
      /// Seconds a lunge lasts after the player was last seen in an attack rectangle; each new
      /// sighting resets it to this full value.
      /// </summary>
      private const float lashingOutTimeMax = 1f;
      private const float hurtTimeMax = 0.3f;

      private const int damageDealt = 5;
      private const int spikeDamage = 25;
      #endregion

      #region Fields
      private Rectangle hitbox;
      private Rectangle closeEnoughL;
      private Rectangle closeEnoughR;
      private Rectangle attackTestL;
      private Rectangle attackTestR;

      private bool movingDirection;
      private Vector2 velocity;
      private float lashingOutTime;
      private float hurtTime;

      private bool initialized;
      #endregion

      #region Constructors
      public Ghoul (PlayState Play, string anim = "_1")
         : base (Play)
      {
         Sprite = Play.LoadSprite("animations\\game\\mob_ghoul" + anim);
         Sprite.PlayNew (Animation, "idle", false);
         
         Health = 1;
         Experience = 1;

         boundingBox = new Rectangle(43, 27, 36, 100);
         hitbox = new Rectangle(43, 27, 36, 100);

         // The attack rectangles sit side by side, relative to the position passed to the test:
         // the left spans X -64 to 64 and the right 64 to 192, so a player overlapping both counts
         // as on the left because that test runs first.
         attackTestL = new Rectangle(-64, 27, 128, 100);
         attackTestR = new Rectangle(64, 27, 128, 100);
         closeEnoughL = new Rectangle(43, 27, 36, 100);
         closeEnoughR = new Rectangle(43, 27, 36, 100);
         movingDirection = false;
         velocity = Vector2.Zero;
      }
      #endregion
      public override Rectangle GetBoundingBox ()
      {
         return hitbox;
      }
      public override void Update (GameTime gameTime, LevelLayer colLayer)
      {
         float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

         // Initialization - Important
         if (!initialized)
         {
            // Flipped is read on the first Update rather than in the constructor, so a facing set
            // after construction becomes the starting direction.
            initialized = true;
            movingDirection = Flipped;
         }

         velocity.X = 0f;

         // If we're dead, that's it.
         if (Dead)
         {
            // While dead, only the death animation plays; base.Update still runs so it advances,
            // and removal is requested once it reaches a frame whose FrameLength is 0.
            Sprite.PlayNew (Animation, "dead", false);
            base.Update (gameTime, colLayer);
            if (Sprite.animations[Animation.Animation].Frames[Animation.Frame].FrameLength == 0)
            {
               this.DeleteMe = true;
            }
            return;
         }

         velocity.X = 0f;

         if (hurtTime > 0f)
            hurtTime -= elapsedTime;

         Rectangle playerBB = Play.player.GetBoundingBox();

         bool collisionSpikes;
         
         //Are we in a killmode yet?
         if (lashingOutTime > 0)
         {
            lashingOutTime -= elapsedTime;
            // During a lunge it walks toward the player's side unless the closeEnough rectangle
            // already overlaps the player, so it stops on contact instead of pushing into them.
            if (movingDirection && !Collision.rectangleOffsetTest(closeEnoughR, this.Position, playerBB, Play.player.Position))
            {
               velocity.X = moveSpeed;
            }
            else
            {
               if (!Collision.rectangleOffsetTest(closeEnoughL, this.Position, playerBB, Play.player.Position))
                  velocity.X = -moveSpeed;
            }
         }

         Vector2 originalPos = this.Position;

         //Move the real checking manually while having collision effects
         velocity.Y += gravity * elapsedTime / 2f;
         // Gravity is added in two halves around the move, so the step uses the average of the
         // start and end speeds; at 60 updates a second each half adds 10 units per second.
         this.Position = Collision.TryMove(boundingBox, this.Position, velocity * elapsedTime, colLayer, null, out collisionSpikes);
         velocity.Y += gravity * elapsedTime / 2f;
         // Spikes touched during the move deal spikeDamage through Hurt, which drops it if the
         // hurt window is running.
         if (collisionSpikes)
            Hurt(spikeDamage);
         Vector2 checkGround = new Vector2(0, 1);
         // Probes one unit downward: if TryMove returns the same Y, something is underneath, and
         // vertical speed is cleared so gravity does not build up while standing.
         bool onGround = Collision.TryMove(boundingBox, this.Position, checkGround, colLayer, null, out collisionSpikes).Y == this.Position.Y;

         //Snap to ground
         if (onGround)
            velocity.Y = 0f;

         //Reverse directions
         if (hurtTime <= 0 && originalPos.X == Position.X && velocity.X != 0f)
         {
            // Wanting to move but ending at the same X means something blocked it, so it turns
            // around; this is skipped while the hurt timer runs.
            movingDirection = !movingDirection;
         }

         this.Flipped = movingDirection;

         
         //Check if we're looking at the player, and attack if we are
         if (!Play.player.Dead)
         {
            // A sighting refreshes the lunge timer and faces the player; it runs after
            // movingDirection was copied to Flipped, so the new facing shows from the next frame.
            if (Collision.rectangleOffsetTest(attackTestL, this.Position, playerBB, Play.player.Position))
            {
               lashingOutTime = lashingOutTimeMax;
               movingDirection = false; //We should be facing left
            }
            else if (Collision.rectangleOffsetTest(attackTestR, this.Position, playerBB, Play.player.Position))
            {
               lashingOutTime = lashingOutTimeMax;
               movingDirection = true; //We should be facing right
            }
         }

         // Player takes damage if it touches them
         if (Collision.rectangleOffsetTest(hitbox, this.Position, playerBB, Play.player.Position))
         { 
            // Contact is tested every frame while overlapping; any limit on how often this lands
            // lies in the player's Hurt.
            Play.player.Hurt(damageDealt);
         }

         if (hurtTime > 0f)
         {
            // Animation priority: hurt, then bite during a lunge, idle when X did not change, and
            // bite for any other horizontal motion.
            Sprite.PlayNew (Animation, "hurt", false);
         }
         else if (lashingOutTime > 0)
         {
            Sprite.PlayNew (Animation, "bite", false);
         }
         else if (originalPos.X == Position.X)
         {
            Sprite.PlayNew (Animation, "idle", false);
         }
         else
         {
            Sprite.PlayNew (Animation, "bite", false);
         }
         //Animation updated

         base.Update (gameTime, colLayer);
      }
      
      public override void Hurt (int Amount)
      {
         // Hits during the hurt window are dropped so one attack cannot stack damage over several
         // frames; hurtTime counts down in Update.
         if (hurtTime > 0f)
            return;
         if (PlayerHurt)
         {
            // When the player dealt the hit, both movement and sprite turn to PlayerHurtDirection.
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
