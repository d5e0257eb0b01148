/*
 * Abstract base for game screens: each one implements content load and unload plus per-frame
 * Update and Draw, and Parent gives access to the StateManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace cog
{
    abstract class State
    {
        public StateManager Parent;
        public bool Loaded;
        public abstract void Load(ContentManager Content);
        public abstract void Unload(ContentManager Content);
        public abstract void Update(GameTime gameTime);
        public abstract void Draw(GameTime gameTime, SpriteBatch spriteBatch);
    }
}
