/*
 * A one-per-level medal pickup: if this level's medal is already unlocked in the save data, it
 * removes itself at creation. Collecting it shows a popup, records the unlock, adds to the level's
 * medal count and raises STR by one.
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
   class ItemMedal : Item
   {
      /// <summary>
      /// Static so the base constructor call can use it.
      /// </summary>
      private static string animName = "medal";
      #region Constructors
      public ItemMedal (PlayState Play)
         : base (Play, ItemMedal.animName)
      {
         if (Play.Parent.Save.Data.UnlockMedals[Play.levelNumber])
         {
            this.DeleteMe = true;
         }
      }
      #endregion
      #region Types
      protected override void Collect ()
      {
            // The popup icon is the first frame of the current animation, cut from the sprite's
            // texture.
            this.Play.ItemGet(Sprite.texture, Sprite.animations[Animation.Animation].Frames[0].Rect.X, Sprite.animations[Animation.Animation].Frames[0].Rect.Y, "You got a Hero Medal!\nSTR is increased by one!");
            this.Play.Parent.Save.Data.UnlockMedals[Play.levelNumber] = true;
            this.Play.CollMedal += 1;
            this.Play.player.STR += 1;
            // PopulateStats follows the STR increase so the derived stats reflect it.
            this.Play.player.PopulateStats();
            base.Collect();
      }
      #endregion
   }
}
