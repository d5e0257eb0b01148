/*
 * Defines a solid, immortal door entity that stays active off screen and shows its open or closed
 * animation according to the public Open flag, which other code sets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;

namespace cog.Gameplay.Environment
{
    class MoveDoor : Entity
    {
        public int Channel;
        public bool Open;

        public MoveDoor(States.PlayState Play)
            : base(Play)
        {
            boundingBox = new Rectangle(0, 0, 42, 192);

            Sprite = Play.LoadSprite("animations\\game\\mdoor");

            Sprite.PlayNew(Animation, "default", false);

            Immortal = true;
            DespawnsOffScreen = false;
            Solid = true;
        }

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {

            // The animation is re-selected every frame, so a change to Open shows on the next
            // update; Solid remains true whatever Open is.
            if (Open)
            {
                Sprite.PlayNew(Animation, "open", false);
            }
            else
            {
                Sprite.PlayNew(Animation, "default", false);
            }

            base.Update(gameTime, colLayer);
        }
    }
}
