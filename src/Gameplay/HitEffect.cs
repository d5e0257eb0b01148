/*
 * A short-lived visual entity that loads the named sprite, plays its "default" animation and
 * removes itself once TimeToLive seconds of update time have passed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using cog.States;

namespace cog.Gameplay
{
	class HitEffect : Entity
   {
		float timeRemain;
		
		public HitEffect (PlayState Play, string Sprite, float TimeToLive)
			: base (Play)
		{
         Layer = 2; //air force
			Immortal = true;
			// The parameter named Sprite hides the inherited member, so this. is needed to assign
			// the loaded sprite.
			this.Sprite = Play.LoadSprite(Sprite);
			this.Sprite.PlayNew (Animation, "default", false);
			timeRemain = TimeToLive;
		}
		
		public override void Update (GameTime gameTime, LevelLayer colLayer)
      {
			timeRemain -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			// With TimeToLive 0.5 at 60 updates a second, removal is requested on about the 30th
			// update; base.Update still runs on that frame.
			if (timeRemain <= 0f) {
				this.DeleteMe = true;
			}
			
			base.Update (gameTime, colLayer);
		}
	}
}
