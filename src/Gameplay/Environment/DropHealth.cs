/*
 * A pickup that restores health in proportion to the player's level, then finishes the normal item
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
   class DropHealth : Item
   {
      public DropHealth (PlayState Play)
         : base (Play, "health")
      {
      }
      #region Types
      protected override void Collect ()
      {
			// Adds Level × 20 and then clamps; at level 3 with 90 of 100 health, the 60 added is
			// cut back to 100.
			Play.player.Health += Play.player.Level * 20;
			if (Play.player.Health	> Play.player.MaxHealth)
				Play.player.Health = Play.player.MaxHealth;
         base.Collect();
      }
		#endregion
   }
}
