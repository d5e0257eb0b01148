/*
 * A horizontal magic slash projectile: it moves at 1250 px/s, left when flipped, and each frame
 * tests the hit box for its current animation frame against every entity in the play state. Any
 * overlapped entity that is neither immortal nor dead takes the damage, and a kill gives its
 * experience to the player. The three boxes are mirrored within the 128-pixel frame for a flipped
 * slash and recentred on y = 64 for an air slash.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using cog.States;

namespace cog.Gameplay.Magic
{
    class MagicSwordSlash : Entity
    {
        const float speed = 1250f;
        Rectangle[] bb;
        int dmg;
        public MagicSwordSlash(PlayState Play, bool Flipped, bool Air, int Damage)
            : base(Play)
        {
            this.Flipped = Flipped;
            Sprite = Play.LoadSprite("animations\\game\\magic_slash");
            Sprite.PlayNew(Animation, Air ? "air" : "default", false);
            dmg = Damage;
            bb = new Rectangle[]{
                new Rectangle(75, 100, 52, 28),
                new Rectangle(34, 56, 92, 72),
                new Rectangle(56, 28, 72, 101),
            };
            if (Flipped)
            {
                for (int i = 0; i < bb.Length; i++)
                    bb[i].X = 128 - bb[i].X - bb[i].Width;
            }
            if (Air)
            {
                for (int i = 0; i < bb.Length; i++)
                    bb[i].Y = 64 - (bb[i].Height / 2);
            }
            Immortal = true;
            Layer = 0;
        }

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            float d = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Flipped)
                d = -d;
            Position.X += d;
            int i;
            // The box is chosen by Animation.Frame, so the animation may have at most three
            // frames.
            Rectangle cur = bb[Animation.Frame];
            Rectangle curSrc = GetBoundingBox();
            // A zero-size box would mean no hits on that frame.
            if (cur.Width != 0 && cur.Height != 0)
            {
                for (i = 0; i < Play.entities.Count; i++)
                {
                    Entity oth = Play.entities[i];
                    Rectangle othSrc = oth.GetBoundingBox();
                    if (!oth.Immortal && !oth.Dead &&
                        Collision.rectangleOffsetTest(cur, Position, othSrc, oth.Position))
                    {
                        oth.PlayerHurt = true;
                        // True when the target's centre is left of or level with the slash's
                        // centre.
                        oth.PlayerHurtDirection = oth.Position.X + othSrc.X + (othSrc.Width / 2) <=
                            Position.X + curSrc.X + (curSrc.Width / 2);
                        oth.Hurt(dmg);
                        // PlayerHurt is raised only for the span of the Hurt call.
                        oth.PlayerHurt = false;
                        // Dead entities are skipped above, so experience is awarded only on the
                        // hit that kills.
                        if (oth.Dead)
                            Play.player.AddXp(oth.Experience, oth);
                    }
                }
            }
            base.Update(gameTime, colLayer);
        }
    }
}
