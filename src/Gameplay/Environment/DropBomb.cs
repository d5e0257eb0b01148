/*
 * A pickup that adds one bomb to the saved count, up to 10, then finishes the normal item
 * collection.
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
   class DropBomb : Item
   {
      public DropBomb (PlayState Play)
         : base (Play, "bomb")
      {
      }
      #region Types
      protected override void Collect ()
      {
         // At 10 bombs the drop is still collected but adds nothing.
         if (Parent.Save.Data.Bombs < 10)
            Parent.Save.Data.Bombs += 1;
         base.Collect();
      }
		#endregion
   }
}
