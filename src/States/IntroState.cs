/*
 * A placeholder first state that loads nothing, draws nothing and hands over to play straight
 * away.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace cog.States
{
    class IntroState : State
    {
        public override void Load(ContentManager Content)
        {
            
        }

        public override void Unload(ContentManager Content)
        {
            
        }

        public override void Update(GameTime gameTime)
        {
            // Runs on the first Update and replaces this state with play on level "1-1".
            Parent.SetState(new PlayState("1-1", 0));
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }
    }
}
