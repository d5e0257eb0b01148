/*
 * A one-per-level heart pickup: if this level's heart is already unlocked in the save data, it
 * removes itself at creation. Collecting it shows a popup, records the unlock, adds to the level's
 * heart count and raises VIT by one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using System;
using cog.States;

namespace cog.Gameplay.Environment
{
   class ItemHeart : Item
   {
      /// <summary>
      /// Static because the base constructor call can only use static members.
      /// </summary>
      private static string animName = "heart";
      public ItemHeart (PlayState Play)
         : base (Play, ItemHeart.animName)
      {
         if (Play.Parent.Save.Data.UnlockHearts[Play.levelNumber])
         {
            this.DeleteMe = true;
         }
      }
      #region Types
      protected override void Collect ()
      {
            // The popup icon comes from the first frame of the current animation in the sprite's
            // texture.
            this.Play.ItemGet(Sprite.texture, Sprite.animations[Animation.Animation].Frames[0].Rect.X, Sprite.animations[Animation.Animation].Frames[0].Rect.Y, "You got a Crimson Heart!\nVIT is increased by one!");
            this.Play.Parent.Save.Data.UnlockHearts[Play.levelNumber] = true;
            this.Play.CollHeart += 1;
            this.Play.player.VIT += 1;
            // Recomputes derived stats after the VIT increase so it takes effect.
            this.Play.player.PopulateStats();
            base.Collect();
      }
      #endregion
   }
}
