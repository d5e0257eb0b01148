/*
 * A pickup that restores magic in proportion to the player's level, then finishes the normal item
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
   class DropMagic : Item
   {
      public DropMagic (PlayState Play)
         : base (Play, "magic")
      {
      }
      #region Types
      protected override void Collect ()
      {
			// Adds Level × 20 and then clamps; at level 2 with 70 of 80 magic, the 40 added is cut
			// back to 80.
			Play.player.Magic += Play.player.Level * 20;
			if (Play.player.Magic > Play.player.MaxMagic)
				Play.player.Magic = Play.player.MaxMagic;
			
         base.Collect();
      }
		#endregion
   }
}
