/*
 * Base type for game objects. It holds the position, health and flags that the play state reads,
 * plus a sprite with its own animation instance. Update only advances the animation and Draw only
 * offsets by the camera, so subclasses such as Stomper put their behaviour in Update and call the
 * base to keep animating. Hurt lowers Health and marks the entity dead at zero or below.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using cog.States;

namespace cog.Gameplay
{
    class Entity
    {
        #region variables
        public AnimatedSprite Sprite;
        public AnimationInstance Animation;
        public Vector2 Position;
        public bool Flipped;

        public PlayState Play;
        public StateManager Parent;
        public int Health;
        public bool Dead;
        public bool DeleteMe;
        public int AttackMagic;
        public int TemplateIndex;
        public bool DespawnsOffScreen;
        public bool PlayerHurt;
        public bool PlayerHurtDirection;
        public int Experience;
        public List<Point> Path;
        public int Layer;
        public bool Immortal;
        public bool Solid;
        public bool NoDrop;
        public Dictionary<string, string> Properties;

        /// <summary>
        /// Relative to Position; Collision places the box by adding Position when it tests for
        /// overlaps.
        /// </summary>
        protected Rectangle boundingBox;
        #endregion

        public Entity(PlayState Play)
        {
            this.Play = Play;
            Parent = Play.Parent;
            Animation = new AnimationInstance();
            Position = Vector2.Zero;
            // With one point of health, any Hurt of at least 1 kills a default entity.
            Health = 1;
            Dead = false;
            DeleteMe = false;
            AttackMagic = 0;
            TemplateIndex = 0;
            DespawnsOffScreen = true;
            PlayerHurt = false;
            Layer = 1;
            // TemplateIndex ends up at -1 after this second assignment.
            TemplateIndex = -1;
            Immortal = false;
            Solid = false;
            NoDrop = false;
        }

        public virtual void Update(GameTime gameTime, LevelLayer colLayer)
        {
            if (Sprite != null)
                Sprite.Update(gameTime, this.Animation);
        }

        public virtual void Draw(SpriteBatch spriteBatch, int CameraX, int CameraY)
        {
            // Camera coordinates are subtracted to turn world positions into screen positions.
            Vector2 CameraPos = new Vector2(-CameraX, -CameraY);
            if (Sprite != null)
                Sprite.Draw(spriteBatch, this.Animation, Position + CameraPos, Flipped);
        }

        public virtual void Hurt(int Amount)
        {
            // This method does not read Immortal.
            Health -= Amount;
            if (Health <= 0)
            {
                this.Dead = true;
            }
        }

        public virtual string GetHitEffect()
        {
            return "animations\\game\\hit_sparks";
        }

        public virtual Rectangle GetBoundingBox()
        {
            return boundingBox;
        }
    }
}
