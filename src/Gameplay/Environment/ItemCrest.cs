/*
 * A one-per-level crest pickup: if the save data already marks this level's crest as unlocked, it
 * removes itself at creation. Collecting it shows a popup, records the unlock, adds to the level's
 * crest count and raises DEF by one.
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
   class ItemCrest : Item
   {
      /// <summary>
      /// Static so it can be passed to the base constructor, where instance members cannot yet be
      /// used.
      /// </summary>
      private static string animName = "crest";
      #region Constructors
      public ItemCrest (PlayState Play)
         : base (Play, ItemCrest.animName)
      {
         if (Play.Parent.Save.Data.UnlockCrests[Play.levelNumber])
         {
            this.DeleteMe = true;
         }
      }
      #endregion
      #region Types
      protected override void Collect ()
      {
            // The popup icon is taken from the first frame of the current animation in the
            // sprite's texture.
            this.Play.ItemGet(Sprite.texture, Sprite.animations[Animation.Animation].Frames[0].Rect.X, Sprite.animations[Animation.Animation].Frames[0].Rect.Y, "You got a Family Crest!\nDEF is increased by one!");
            this.Play.Parent.Save.Data.UnlockCrests[Play.levelNumber] = true;
            this.Play.CollCrest += 1;
            // PopulateStats runs after the DEF increase so the derived stats include it.
            this.Play.player.DEF += 1;
            this.Play.player.PopulateStats();
            base.Collect();
      }
      #endregion
   }
}
