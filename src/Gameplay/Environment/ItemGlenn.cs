/*
 * A numbered collectible whose animation name is "glenn" plus its number, so 2 gives "glenn2".
 * Save data tracks each number separately, so one already unlocked removes itself at creation, and
 * collecting it records the unlock and sets the matching flag on Play.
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
   class ItemGlenn : Item
   {
      private static string animName = "glenn";
      private int number;
      #region Constructors
      public ItemGlenn (PlayState Play, int num)
         : base (Play, ItemGlenn.animName + num)
      {
         this.number = num;
         if (Play.Parent.Save.Data.UnlockGlenn[this.number])
         {
            this.DeleteMe = true;
         }
      }
      #endregion
      #region Types
      protected override void Collect ()
      {
         this.Play.Parent.Save.Data.UnlockGlenn[this.number] = true;
         // Only numbers 0 to 3 have a flag on Play; any other number changes only the save data.
         switch (this.number)
         {
            case (0):
            this.Play.CollGlenn0 = true;
            break;
            case (1):
            this.Play.CollGlenn1 = true;
            break;
            case (2):
            this.Play.CollGlenn2 = true;
            break;
            case (3):
            this.Play.CollGlenn3 = true;
            break;
         }

            base.Collect();
      }
      #endregion
   }
}
