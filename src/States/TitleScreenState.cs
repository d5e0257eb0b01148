/*
 * Title screen state. It first shows a blinking "-Press Start-" until A or Start comes from one of
 * four pads or the keyboard; that sets the controlling player and asks the save system for a
 * device. Once the save is Ready it runs a three-entry menu (New Game, Load Game, Quit Game) with
 * a wrapping cursor. New Game over an existing save first asks for confirmation, and B, X or Back
 * on the menu returns to the press-start screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace cog.States
{
    class TitleScreenState : State
    {
        private bool PressStart;
        /// <summary>
        /// True from the press-start input until the save becomes Ready; the cursor is hidden
        /// meanwhile, and the New/Load default is applied once when it ends.
        /// </summary>
        private bool Waiting;
        private Texture2D backgroundTexture;
        private Texture2D cursorTexture;
        /// <summary>
        /// The prompt stays visible for PSTimeD (2 s) and hidden for PSTimeA (1 s).
        /// </summary>
        private float PSTimeA = 1f;
        private float PSTimeD = 2f;
        private float pstime;
        private bool showPressStart;
        private int CursorSel;
        private int CursorMax = 3;
        private bool AreYouSure;

        public TitleScreenState(bool RequirePressStart = true, int MenuOption = 0)
        {
            PressStart = RequirePressStart;
            CursorSel = MenuOption;
            AreYouSure = false;
        }

        public override void Load(ContentManager Content)
        {
            // When the menu opens directly on New Game and a save exists, the cursor starts on
            // Load Game instead.
            if (!PressStart && CursorSel == 0 && Parent.Save.FileExists())
                CursorSel = 1;
            backgroundTexture = Content.Load<Texture2D>("start\\DL_title");
            cursorTexture = Content.Load<Texture2D>("menu\\cursor");
        }
        public override void Unload(ContentManager Content)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (PressStart)
            {
                pstime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (showPressStart && pstime > PSTimeD)
                {
                    showPressStart = !showPressStart;
                    pstime = 0;
                }
                else if (!showPressStart && pstime > PSTimeA)
                {
                    showPressStart = !showPressStart;
                    pstime = 0;
                }
                // gamePads[i + 4] is compared as the same pad's earlier state, so only a fresh
                // press counts; the keyboard test is the same on every pass, so a key press is
                // taken on the first pass and makes player 0 the controller.
                for (int i = 0; i < 4; i++)
                {
                    if ((Parent.Input.gamePads[i].IsButtonDown(Buttons.A) &&
                            Parent.Input.gamePads[i + 4].IsButtonUp(Buttons.A)) ||
                        (Parent.Input.gamePads[i].IsButtonDown(Buttons.Start) &&
                            Parent.Input.gamePads[i + 4].IsButtonUp(Buttons.Start)) ||
                        Parent.Input.keyboard(Buttons.A, false) && !Parent.Input.keyboard(Buttons.A, true) ||
                        Parent.Input.keyboard(Buttons.Start, false) && !Parent.Input.keyboard(Buttons.Start, true)
                        )
                    {
                        PressStart = false;
                        Waiting = true;
                        Parent.Input.ControllingPlayer = i;
                        // Menu input is ignored until Save.Ready reports the device is ready.
                        Parent.Save.ObtainDevice((PlayerIndex)i);
                        break;
                    }
                }
            }
            else
            {
                if (Parent.Save.Ready)
                {
                    if (Waiting)
                    {
                        if (CursorSel == 0 && Parent.Save.FileExists())
                            CursorSel = 1;
                        Waiting = false;
                    }
                    if (AreYouSure)
                    {
                        if (Parent.Input.ButtonPressed(Buttons.B) ||
                            Parent.Input.ButtonPressed(Buttons.X) ||
                            Parent.Input.ButtonPressed(Buttons.Back))
                        {
                            AreYouSure = false;
                        }
                        else if (Parent.Input.ButtonPressed(Buttons.A) ||
                                 Parent.Input.ButtonPressed(Buttons.Start))
                        {
                            // Confirming wipes the old save, writes the empty one and starts the
                            // intro.
                            Parent.Save.ClearData();
                            Parent.Save.SaveGame();
                            Parent.SetState(new IntroState());
                        }
                    }
                    else
                    {
                        if (Parent.Input.ButtonPressed(Buttons.DPadUp) ||
                            Parent.Input.ButtonPressed(Buttons.LeftThumbstickUp))
                        {
                            CursorSel--;
                            // Wraps upward: from 0 the cursor goes to 2.
                            if (CursorSel < 0)
                                CursorSel = CursorMax - 1;
                        }
                        if (Parent.Input.ButtonPressed(Buttons.DPadDown) ||
                            Parent.Input.ButtonPressed(Buttons.LeftThumbstickDown))
                        {
                            CursorSel++;
                            if (CursorSel >= CursorMax)
                                CursorSel = 0;
                        }
                        if (Parent.Input.ButtonPressed(Buttons.A) || Parent.Input.ButtonPressed(Buttons.Start))
                        {
                            switch (CursorSel)
                            {
                                case 0:
                                    if (Parent.Save.FileExists())
                                    {
                                        AreYouSure = true;
                                    }
                                    else
                                    {
                                        Parent.Save.ClearData();
                                        Parent.Save.SaveGame();
                                        Parent.SetState(new IntroState());
                                    }
                                    break;
                                case 1:
                                    // With no save file, Load Game does nothing.
                                    if (Parent.Save.FileExists())
                                    {
                                        Parent.Save.LoadGame();
                                        // A save with no levels unlocked goes straight to level
                                        // "1-1"; otherwise to the level select screen.
                                        if (Parent.Save.Data.LevelsUnlocked == 0)
                                            Parent.SetState(new PlayState("1-1", 0));
                                        else
                                            Parent.SetState(new LevelSelectScreenState(-1));
                                    }
                                    break;
                                case 2:
                                    Parent.Game.Exit();
                                    break;
                            }
                        }
                        else if (Parent.Input.ButtonPressed(Buttons.B) ||
                            Parent.Input.ButtonPressed(Buttons.X) ||
                            Parent.Input.ButtonPressed(Buttons.Back))
                        {
                            // Returns to press start with the prompt hidden and its timer reset,
                            // so it reappears after PSTimeA.
                            PressStart = true;
                            CursorSel = 0;
                            showPressStart = false;
                            pstime = 0;
                        }
                    }
                }
           }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            #region Drawing

            spriteBatch.Draw(backgroundTexture, Vector2.Zero, Color.White);

            if (PressStart)
            {
                if (showPressStart)
                {
                    string psstr = "-Press Start-";
                    Vector2 loc = new Vector2(640, 480);
                    loc -= CogGame.PSFont.MeasureString(psstr) / 2;
                    spriteBatch.DrawString(CogGame.PSFont, psstr, loc, Color.White);
                }

            }
            else
            {
                CogGame.DrawCenteredString(spriteBatch, "New Game", 640, 480);
                CogGame.DrawCenteredString(spriteBatch, "Load Game", 640, 510);
                CogGame.DrawCenteredString(spriteBatch, "Quit Game", 640, 540);
                // The cursor appears only once the save is ready and the first-entry adjustment
                // has run.
                if (Parent.Save.Ready && !Waiting)
                {
                    int x = 480;
                    // Rows are 30 px apart: Load Game (1) puts the cursor at y = 495, 15 px above
                    // the text's centre line at 510.
                    int y = 465 + (CursorSel * 30);
                    spriteBatch.Draw(cursorTexture, new Vector2(x, y), Color.White);
                }
                if (AreYouSure)
                {
                    // The confirmation is drawn over the menu while AreYouSure holds.
                    CogGame.DrawDialogWindow(spriteBatch, "This will delete your old save\ndata!\n\nContinue?", CogGame.DialogType.YesNo);
                }
            }
            #endregion
        }
    }
}
