/*
 * Tracks gamepad and keyboard state for the current and previous frame, and answers button queries
 * for one controlling pad. Update runs once per frame as a game component: it shifts the current
 * states into the previous slots, then reads fresh ones, so the pressed and released checks
 * compare these two frames. Keyboard keys are mapped onto gamepad Buttons values, so callers only
 * ever ask about Buttons. Thumbstick directions are read from the left stick with a 0.2 threshold
 * and ignore the keyboard.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace cog
{
    class InputManager : GameComponent
    {
        /*
         * Handles input!
         */

        public GamePadState[] gamePads;
        /// <summary>
        /// Slot 0 holds this frame's keyboard and slot 1 the previous frame's; gamePads likewise
        /// keeps pads 0 to 3 for now and 4 to 7 for one frame earlier.
        /// </summary>
        public KeyboardState[] debugKeys;

        private struct keyMapping
        {
            public Keys Keys;
            public Buttons Buttons;
        }
        /// <summary>
        /// Filled by the constructor; its length must match the number of addKeyMap calls, 13,
        /// since keyboard() walks every entry.
        /// </summary>
        private keyMapping[] keyMap;

        public int Index;
        /// <summary>
        /// Starts at -1 and must be set to a pad number from 0 to 3 before any Button query,
        /// because it indexes gamePads directly.
        /// </summary>
        public int ControllingPlayer;

        public InputManager(Game game)
            : base(game)
        {
            ControllingPlayer = -1;
            debugKeys = new KeyboardState[2];
            gamePads = new GamePadState[8];
            for (int i = 0; i < 2; i++)
                debugKeys[i] = new KeyboardState();

            for (int i = 0; i < 8; i++)
                gamePads[i] = new GamePadState();

            // configure keyboard mapping

            int keyIndex = 0;
            keyMap = new keyMapping[13];

            // direction keys
            addKeyMap(ref keyIndex, Keys.Up, Buttons.DPadUp);
            addKeyMap(ref keyIndex, Keys.Down, Buttons.DPadDown);
            addKeyMap(ref keyIndex, Keys.Left, Buttons.DPadLeft);
            addKeyMap(ref keyIndex, Keys.Right, Buttons.DPadRight);

            // Start, Back
            addKeyMap(ref keyIndex, Keys.Enter, Buttons.Start);
            addKeyMap(ref keyIndex, Keys.Tab, Buttons.Back);

            // LT, LB, RB
            addKeyMap(ref keyIndex, Keys.LeftControl, Buttons.LeftTrigger);
            addKeyMap(ref keyIndex, Keys.Q, Buttons.LeftShoulder);
            addKeyMap(ref keyIndex, Keys.W, Buttons.RightShoulder);

            //etc.
            addKeyMap(ref keyIndex, Keys.Z, Buttons.A   );
            addKeyMap(ref keyIndex, Keys.S, Buttons.B   );
            addKeyMap(ref keyIndex, Keys.A, Buttons.Y   );
            addKeyMap(ref keyIndex, Keys.X, Buttons.X   );

            Index = 0;
        }

        private void addKeyMap(ref int i, Keys key, Buttons button)
        {
            keyMap[i++] = new keyMapping() { Keys = key, Buttons = button };
        }

        public bool keyboard(Buttons button, bool old)
        {
            int olderKeys = old ? 1 : 0;
            for (int i = 0; i < keyMap.Length; i++)
            {
                // Buttons is a flags enum, so a mapping matches when it shares any bit with the
                // requested value; e.g. asking for A | B is true if Z or S is held.
                if ((keyMap[i].Buttons & button) != 0 && debugKeys[olderKeys].IsKeyDown(keyMap[i].Keys))
                    return true;
            }
            return false;
        }

        public override void Update(GameTime gameTime)
        {
            // Index ends as 0 when any pad is connected and as 1 otherwise.
            Index = 1;
            // The previous-frame copies must be taken before the new reads, or pressed and
            // released would compare a frame with itself.
            for (int i = 0; i < 4; i++)
            {
                gamePads[i + 4] = gamePads[i];
            }
            for (int i = 0; i < 1; i++)
            {
                debugKeys[i + 1] = debugKeys[i];
            }
            for (int i = 0; i < 4; i++)
            {
                gamePads[i] = GamePad.GetState((PlayerIndex)i, GamePadDeadZone.None);
                if (gamePads[i].IsConnected)
                    Index = 0;
            }
            debugKeys[0] = Keyboard.GetState();

            base.Update(gameTime);
        }

        public bool ThumbstickDown(Buttons Button, int index)
        {
            // Stick Y is positive when pushed up. Only one direction per call is recognised;
            // combined or non-stick buttons return false.
            float xMove = 0, yMove = 0, dead = 0.2f;
            if (Button == Buttons.LeftThumbstickLeft)
                xMove = -dead;
            else if (Button == Buttons.LeftThumbstickRight)
                xMove = dead;
            else if (Button == Buttons.LeftThumbstickUp)
                yMove = dead;
            else if (Button == Buttons.LeftThumbstickDown)
                yMove = -dead;
            else
                return false;

            if (xMove < 0)
                return gamePads[index].ThumbSticks.Left.X < xMove;
            else if (xMove > 0)
                return gamePads[index].ThumbSticks.Left.X > xMove;
            else if (yMove < 0)
                return gamePads[index].ThumbSticks.Left.Y < yMove;
            else if (yMove > 0)
                return gamePads[index].ThumbSticks.Left.Y > yMove;

            return false;
        }

        public bool ButtonUp(Buttons Button)
        {
            // Any left-stick direction bit routes the query to the stick alone, skipping the
            // keyboard and the pad buttons.
            if ((Button & (Buttons.LeftThumbstickDown | Buttons.LeftThumbstickLeft | Buttons.LeftThumbstickRight | Buttons.LeftThumbstickUp)) != 0)
                return !ThumbstickDown(Button, ControllingPlayer);

            return !keyboard(Button, false) && !gamePads[ControllingPlayer].IsButtonDown(Button);
        }

        public bool ButtonDown(Buttons Button)
        {
            if ((Button & (Buttons.LeftThumbstickDown | Buttons.LeftThumbstickLeft | Buttons.LeftThumbstickRight | Buttons.LeftThumbstickUp)) != 0)
                return ThumbstickDown(Button, ControllingPlayer);

            return keyboard(Button, false) || gamePads[ControllingPlayer].IsButtonDown(Button);
        }

        public bool ButtonPressed(Buttons Button)
        {
            // Pressed means down this frame and not down the frame before; the +4 slot holds the
            // same pad's previous state.
            if ((Button & (Buttons.LeftThumbstickDown | Buttons.LeftThumbstickLeft | Buttons.LeftThumbstickRight | Buttons.LeftThumbstickUp)) != 0)
                return ThumbstickDown(Button, ControllingPlayer) && !ThumbstickDown(Button, ControllingPlayer + 4);

            return (keyboard(Button, false) || gamePads[ControllingPlayer].IsButtonDown(Button)) &&
               (!(keyboard(Button, true) || gamePads[ControllingPlayer + 4].IsButtonDown(Button)));
        }

        public bool ButtonReleased(Buttons Button)
        {
            if ((Button & (Buttons.LeftThumbstickDown | Buttons.LeftThumbstickLeft | Buttons.LeftThumbstickRight | Buttons.LeftThumbstickUp)) != 0)
                return !ThumbstickDown(Button, ControllingPlayer) && ThumbstickDown(Button, ControllingPlayer + 4);

            // Released is the reverse: up now on both keyboard and pad, and down on either one
            // frame earlier.
            return (!keyboard(Button, false) && !gamePads[ControllingPlayer].IsButtonDown(Button)) && 
                (keyboard(Button, true) || gamePads[ControllingPlayer + 4].IsButtonDown(Button));
        }
    }
}
