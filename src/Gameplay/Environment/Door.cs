/*
 * A solid, immortal 64 by 192 pixel entity that loads the door sprite sheet and holds its "closed"
 * animation; its update only runs the base entity update.
 */
using System;
using Microsoft.Xna.Framework;

namespace cog.Gameplay.Environment
{
    class Door : Entity
    {
        public Door(cog.States.PlayState Play) : base(Play)
        {
            boundingBox = new Rectangle(0, 0, 64, 192);
            Immortal = true;
            Sprite = Play.LoadSprite("animations\\game\\door");
            Sprite.PlayNew(Animation, "closed", false);
            Solid = true;
        }

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            base.Update(gameTime, colLayer);
        }
    }
}
