/*
 * An immortal 64 by 64 pixel trigger that calls the play state's Victory on every update where its
 * box overlaps the player's current bounding box.
 */
using System;
using Microsoft.Xna.Framework;

namespace cog.Gameplay.Environment
{
    class ExitBlock : Entity
    {
        public ExitBlock(cog.States.PlayState Play) : base(Play)
        {
            boundingBox = new Rectangle(0, 0, 64, 64);
            Immortal = true;
        }

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            // Each box is paired with its owner's position, so the test compares the two boxes
            // where they sit in the level.
            if (Collision.rectangleOffsetTest(boundingBox, Position, Play.player.GetBoundingBox(), Play.player.Position))
            {
                Play.Victory();
            }
            base.Update(gameTime, colLayer);
        }
    }
}
