/*
 * Shows a splash image for up to five seconds, then moves to the title screen. A new press of
 * Start or A on any of the four gamepads or on the keyboard skips the wait.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace cog.States
{
    class SplashScreenState : State
    {
        Texture2D splashTexture;

        /// <summary>
        /// Remaining display time, reduced by each frame's elapsed time.
        /// </summary>
        System.TimeSpan DisplayTime = System.TimeSpan.FromSeconds(5);

        public override void Load(ContentManager Content)
        {
            splashTexture = Content.Load<Texture2D>("start\\garrevik_splash");
        }

        public override void Unload(ContentManager Content)
        {
            splashTexture.Dispose();
        }

        public override void Update(GameTime gameTime)
        {
            DisplayTime -= gameTime.ElapsedGameTime;

            //Just a precaution.
            bool keyDown = false;
            
            // A press counts only when the button is down in gamePads[i] but up in gamePads[i +
            // 4], or reported by keyboard(..., false) but not keyboard(..., true). A button held
            // in both snapshots therefore does not skip the splash.
            for (int i = 0; i < 4; i++)
            {
                if ((Parent.Input.gamePads[i].IsButtonDown(Buttons.Start) &&
                     Parent.Input.gamePads[i + 4].IsButtonUp(Buttons.Start)) ||
                    (Parent.Input.gamePads[i].IsButtonDown(Buttons.A) &&
                     Parent.Input.gamePads[i + 4].IsButtonUp(Buttons.A)) ||
                    (Parent.Input.keyboard(Buttons.Start, false) &&
                     !Parent.Input.keyboard(Buttons.Start, true)) ||
                    (Parent.Input.keyboard(Buttons.A, false) &&
                     !Parent.Input.keyboard(Buttons.A, true)))
                {
                    keyDown = true;
                }
            }

            if (keyDown || DisplayTime <= System.TimeSpan.Zero)
            {
                // The title screen is created with true here, whereas the level select's back
                // action passes false.
                Parent.SetState(new TitleScreenState(true, 0));
                return;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(splashTexture, Vector2.Zero, Color.White);
        }
    }
}
