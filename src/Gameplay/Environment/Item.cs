/*
 * Collectible entities: an Item has a 64x64 box and a sprite from the items animation, and each
 * Update tests it against the player's box; on overlap it runs the Collect hook and marks itself
 * for deletion before the base entity update. ItemDarkenedLight deletes itself at construction
 * when this level's fragment is already in the save data, and on collection shows the item-get
 * message with its first frame's source position, sets the level's flag and increments CollLight.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using cog.States;

namespace cog.Gameplay.Environment
{
    class Item : Entity
    {
        protected virtual void Collect()
        { 
        }
        public Item(PlayState Play, string animName)
            : base(Play)
        {
            boundingBox = new Rectangle(0, 0, 64, 64);
            Sprite = Play.LoadSprite("animations\\game\\items");
            Sprite.PlayNew(Animation, animName, false);
            Immortal = true;
        }

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            if (Collision.rectangleOffsetTest(boundingBox, Position, Play.player.GetBoundingBox(), Play.player.Position))
            {
                Collect();
                DeleteMe = true;
            }
            base.Update(gameTime, colLayer);
        }
    }
    class ItemDarkenedLight : Item
    {
        static string animName = "dlight";
        public ItemDarkenedLight(PlayState Play)
            : base(Play, animName)
        {
            // UnlockDLFrags is indexed by the level number, so a fragment collected once never
            // reappears in that level.
            if (Play.Parent.Save.Data.UnlockDLFrags[Play.levelNumber])
                DeleteMe = true;
        }
        protected override void Collect()
        {
            // The first frame's source X and Y tell ItemGet where in Sprite.texture the item
            // picture lies.
            Play.ItemGet(Sprite.texture, Sprite.animations[Animation.Animation].Frames[0].Rect.X,
                Sprite.animations[Animation.Animation].Frames[0].Rect.Y,
                "You got a piece of Darkened Light!\nI wonder what this does...");
            Play.Parent.Save.Data.UnlockDLFrags[Play.levelNumber] = true;
            Play.CollLight++;
            base.Collect();
        }
    }
}
