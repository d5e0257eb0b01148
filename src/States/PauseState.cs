using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace cog.States
{
    class PauseState : State
    {
        public PlayState Play;
        const float maxCursorTimer = 0.5f;

        Texture2D screenTexture;    //The texture of the pause screen
        Texture2D[] selectTexture;
        Texture2D cursorTexture;    //The texture of the cursor
        Texture2D[] controlTexture; //The pause screen when the player views the controls

        bool doDrawCursor;          //Whether the pause cursor will be drawn or not
        float cursorTimer;          //The time until the texture cursor is drawn again

        AnimatedSprite cursorSprite;//The animated sprite of the cursor
        AnimationInstance cursorAnimation;//The animation instance of the cursor's sprite

        public int CurSelection, CurPos;  //Integer values storing the currently selected options
        public bool controls;             //Whether the player is viewing the controls
        public bool quitting;             //Whether the player is attempting to quit the game

        public override void Load(ContentManager Content)
        {
            screenTexture = Content.Load<Texture2D>(@"game\menuscreen");
            selectTexture = CogGame.LoadPlatformTexture(Content, @"menu\menu_select");
            cursorTexture = Content.Load<Texture2D>(@"menu\cursor");
            controlTexture = CogGame.LoadPlatformTexture(Content, @"start\control_screen");

            // Blink starts visible with a full half-second period; any cursor move also forces it
            // visible again.
            cursorTimer = maxCursorTimer;
            doDrawCursor = true;

            cursorSprite = Play.LoadSprite(@"animations\menu\cursor");
            cursorAnimation = new AnimationInstance();
            cursorSprite.PlayNew(cursorAnimation, "blink", false);
        }
        public override void Unload(ContentManager Content) { }

        public override void Update(GameTime gameTime)
        {
            cursorSprite.Update(gameTime, cursorAnimation);
            //This whole section is dedicated to updating the player's inputs and responding accordingly

            if (quitting)//If the player is attempting to quit the game
            {
                // While the quit dialog is open no other input is handled, and B or X only closes
                // the dialog, not the whole menu.
                if (Parent.Input.ButtonPressed(Buttons.B) || Parent.Input.ButtonPressed(Buttons.X))
                {
                    quitting = false;
                }
                else if (Parent.Input.ButtonPressed(Buttons.A))
                {
                    Play.QuitGame();
                }
                // Returning here also freezes the cursor blink timer while the dialog is shown.
                return;
            }

            // While viewing controls the rows stop at 2, so only rows 0-2 are reachable; otherwise
            // rows 3-6 are the four inventory grid rows (spells, items, collectables, armour).
            int MaxSelection = (controls ? 2 : 6);
            //Move down
            if (Parent.Input.ButtonPressed(Buttons.DPadDown) || Parent.Input.ButtonPressed(Buttons.LeftThumbstickDown))
            {
                CurSelection++;
                if (CurSelection > MaxSelection)
                    CurSelection = 0;

                doDrawCursor = true;
            }
            //Move up
            if (Parent.Input.ButtonPressed(Buttons.DPadUp) || Parent.Input.ButtonPressed(Buttons.LeftThumbstickUp))
            {
                CurSelection--;
                if (CurSelection < 0)
                    CurSelection = MaxSelection;

                doDrawCursor = true;
            }

            //Horizontal movement over the magic selection/item selections
            if (CurSelection >= 3)
            {
                // Column wraps over 0-3 to match the four boxes per inventory row; it is kept
                // across rows, so moving up or down stays in the same column.
                int nextPos = CurPos;
                if (Parent.Input.ButtonPressed(Buttons.DPadRight) || Parent.Input.ButtonPressed(Buttons.LeftThumbstickRight))
                {
                    nextPos++;
                    if (nextPos > 3)
                        nextPos = 0;

                    doDrawCursor = true;
                }
                if (Parent.Input.ButtonPressed(Buttons.DPadLeft) || Parent.Input.ButtonPressed(Buttons.LeftThumbstickLeft))
                {
                    nextPos--;
                    if (nextPos < 0)
                        nextPos = 3;

                    doDrawCursor = true;
                }

                CurPos = nextPos;
            }

            //Update the cursor flashing
            cursorTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            // A while rather than an if so a long frame that overshoots by more than one period
            // still flips the blink the right number of times; the timer stays in (0, 0.5].
            while (cursorTimer < 0)
            {
                doDrawCursor = !doDrawCursor;           //Inverse the boolean
                cursorTimer += maxCursorTimer;
            }

            // Checked after navigation and blinking, so unpausing still leaves this frame's cursor
            // changes applied; B and X close the menu here but cancel the dialog while quitting.
            if (Parent.Input.ButtonPressed(Buttons.Start) || Parent.Input.ButtonPressed(Buttons.B) || Parent.Input.ButtonPressed(Buttons.X))
            {
                Play.paused = false;
                return;
            }
            //Select
            if (Parent.Input.ButtonPressed(Buttons.A))
            {
                // Row 0 toggles back from the controls page, or on the main page jumps straight
                // into the spell row of the grid.
                if (CurSelection == 0)
                {
                    if (controls)//If controls are being viewed, back to normal
                        controls = false;
                    else//If normal, move to magic selection
                        CurSelection = 3;
                }
                else if (CurSelection == 1)
                {
                    controls = true;
                }
                else if (CurSelection == 2)//Quit
                {
                    quitting = true;
                }
                else//Selected magic or item
                {
                    //Make it selected in the game
                    if (CurSelection == 3)//Magic
                    {
                        // CurPos is 0-3, the same column index used by drawItems, so the spell in
                        // that box becomes active even if it has not been collected.
                        Play.SelectedMagic = CurPos;
                    }
                    else if (CurSelection == 4)//Item
                    {
                        Play.SelectedItem = CurPos;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (controls)//If controls are being viewed, draw controls
                drawControls(spriteBatch);
            else//If normal, draw inventory
                drawInventory(spriteBatch);

            if (quitting)
                CogGame.DrawDialogWindow(spriteBatch, "Are you sure you want to quit?\n" +
                                                      "You will lose any progress in\n" +
                                                      "this level. Collectables, items,\n" +
                                                      "and stats will be saved.", CogGame.DialogType.Quit);
        }

        // This is the big one.  This is what enforces the inventory and cursor on the inventory screen
        private void drawCursors(SpriteBatch spriteBatch)
        {
            if (CurSelection < 3)
            {
                //Draw cursor outside the inventory
                Vector2 Position;
                if (CurSelection == 0)
                    Position = new Vector2(700, 115);
                else if (CurSelection == 1)
                    Position = new Vector2(700, 180);
                else
                    Position = new Vector2(700, 244);

                if (doDrawCursor)
                    spriteBatch.Draw(cursorTexture, Position, Color.White);
            }

            //Draw the selector cursors
            if (!controls)//If not controls, not visible
            {
                int xOffset = 273;
                int yOffset = 358;
                // The "- 1" shifts the spell marker one pixel left relative to the item marker;
                // for SelectedMagic 2, X = 273 + floor(141.0) - 1 = 413.
                drawCursor(spriteBatch, 0, xOffset + (int)Math.Floor(70.5f * Play.SelectedMagic) - 1, yOffset);
                yOffset += 69;
                drawCursor(spriteBatch, 1, xOffset + (int)Math.Floor(70.5f * Play.SelectedItem), yOffset);
            }

            //Draw the cursor inside the inventory
            if (CurSelection >= 3)
            {
                int X = 272;                            //These are the X and Y coords for the top left box
                int Y = 358;
                // Columns are 70.5 pixels apart, floored per column: CurPos 0..3 gives X 272, 342,
                // 413, 483.
                X += (int)Math.Floor(70.5f * CurPos);
                // Rows are 69 pixels apart from the top box at Y 358, so row 3 is at 358 and row 6
                // at 565 before the adjustment below.
                Y += (int)Math.Floor(69f * (CurSelection - 3));       //Move cursor vertically
                // Subtracts 1 for row 5 and 2 for row 6 so the cursor follows the 68.5 pixel row
                // step drawItems uses, e.g. row 6: 358 + 207 - 2 = 563.
                if (CurSelection > 4)                   //Move 1 pixel upwards to line up with item icons
                    Y -= CurSelection - 4;

                //Yes, this was the easiest way to do it
                cursorSprite.Draw(spriteBatch, cursorAnimation, new Vector2(X, Y), false);
            }
        }

        private void drawCursor(SpriteBatch spriteBatch, int cursor, int X, int Y)
        {
            // The selector texture is a strip of 64x64 frames; frame 0 marks the active spell and
            // frame 1 the active item.
            Rectangle Source = new Rectangle(cursor * 64, 0, 64, 64);
            // Both this strip and the controls screen come in one texture per input layout, picked
            // by Parent.Input.Index.
            spriteBatch.Draw(selectTexture[Parent.Input.Index], new Vector2(X, Y), Source, Color.White);
        }

        // This method handles drawing the logic for every possible item. It would be best to view the actual game to see how this functions in action.
        private void drawItems(SpriteBatch spriteBatch)
        {
            // The icon grid starts one pixel lower than the cursor grid at Y 358; rows step 68.5
            // and columns 70.5 pixels, kept as floats so the half pixels add up.
            Vector2 itemPos = new Vector2(273, 359);
            Vector2 incPos = itemPos;
            float horInc = 70.5f;
            float verInc = 68.5f;

            for (int i1 = 0; i1 < 4; i1++)//For spells
            {
                if (Play.HasSpell(i1))
                {
                    // Relies on the four spell item types directly following ItemType value 1 in
                    // order, so spell index i maps to ItemType 1 + i.
                    CogGame.DrawItem(spriteBatch, (CogGame.ItemType)(1 + i1), itemPos);   //Whichever spell type it is, it's the index plus one
                }

                itemPos.X += horInc;
            }
            itemPos.X = incPos.X;
            itemPos.Y += verInc;

            for (int i2 = 0; i2 < 4; i2++)//For items
            {
                // None is drawn for empty slots so every box is still passed to DrawItem; the
                // column step below runs regardless.
                CogGame.ItemType itemType = CogGame.ItemType.None;
                switch (i2)
                {
                    case 0:
                        if (Parent.Save.Data.HealthPotions > 0)
                            itemType = CogGame.ItemType.HealthPotion;
                        break;
                    case 1:
                        if (Parent.Save.Data.ManaPotions > 0)
                            itemType = CogGame.ItemType.ManaPotion;
                        break;
                    case 2:
                        if (Play.HasBombs())
                            itemType = CogGame.ItemType.Bomb;
                        break;
                    case 3:
                        if (Parent.Save.Data.HasGlove)
                            itemType = CogGame.ItemType.Glove;
                        break;
                }

                CogGame.DrawItem(spriteBatch, itemType, itemPos);

                // The glove has no count, so only bombs and potions get a number.
                if (itemType == CogGame.ItemType.Bomb)//Get amount
                    CogGame.DrawItemCount(spriteBatch, itemPos, Parent.Save.Data.Bombs);
                else if (itemType == CogGame.ItemType.HealthPotion)
                    CogGame.DrawItemCount(spriteBatch, itemPos, Parent.Save.Data.HealthPotions);
                else if (itemType == CogGame.ItemType.ManaPotion)
                    CogGame.DrawItemCount(spriteBatch, itemPos, Parent.Save.Data.ManaPotions);

                itemPos.X += horInc;
            }
            itemPos.X = incPos.X;
            itemPos.Y += verInc;

            for (int i3 = 0; i3 < 4; i3++)//For collectables
            {
                CogGame.ItemType collType = CogGame.ItemType.None;
                switch (i3)
                {
                    case 0:
                        if (Play.CollLight > 0)
                            collType = CogGame.ItemType.DarkenedLight;
                        break;
                    case 1:
                        if (Play.CollCrest > 0)
                            collType = CogGame.ItemType.FamilyCrest;
                        break;
                    case 2:
                        if (Play.CollHeart > 0)
                            collType = CogGame.ItemType.CrimsonHeart;
                        break;
                    case 3:
                        if (Play.CollMedal > 0)
                            collType = CogGame.ItemType.HeroMedal;
                        break;
                }

                CogGame.DrawItem(spriteBatch, collType, itemPos);

                // -1 marks an empty slot so no count is drawn; any collected type always has a
                // count above 0.
                int count = -1;
                switch (collType)
                {
                    case CogGame.ItemType.DarkenedLight:
                        count = Play.CollLight;
                        break;
                    case CogGame.ItemType.FamilyCrest:
                        count = Play.CollCrest;
                        break;
                    case CogGame.ItemType.CrimsonHeart:
                        count = Play.CollHeart;
                        break;
                    case CogGame.ItemType.HeroMedal:
                        count = Play.CollMedal;
                        break;
                }
                if (count != -1)//Get amount
                    CogGame.DrawItemCount(spriteBatch, itemPos, count);

                itemPos.X += horInc;
            }
            itemPos.X = incPos.X;
            itemPos.Y += verInc;

            for (int i4 = 0; i4 < 4; i4++)//For armor
            {
                CogGame.ItemType armorType = CogGame.ItemType.None;
                switch (i4)
                {
                    case 0:
                        if (Play.CollGlenn0) { armorType = CogGame.ItemType.GlennArmor; }
                        break;
                    case 1:
                        if (Play.CollGlenn1) { armorType = CogGame.ItemType.GlennCape; }
                        break;
                    case 2:
                        if (Play.CollGlenn2) { armorType = CogGame.ItemType.Boots; }
                        break;
                    case 3:
                        if (Play.CollGlenn3) { armorType = CogGame.ItemType.GlennSword; }
                        break;
                }

                CogGame.DrawItem(spriteBatch, armorType, itemPos);

                itemPos.X += horInc;
            }
        }

        // This draws the 'main page' of the pause menu
        private void drawInventory(SpriteBatch spriteBatch)
        {
            // Background first, then icons, then cursors, so the cursors draw on top of the icons.
            spriteBatch.Draw(screenTexture, Vector2.Zero, Color.White);
            drawItems(spriteBatch);
            drawCursors(spriteBatch);

            SpriteFont font = CogGame.IntroFont;
            Vector2 pos = new Vector2(340, 109);    //Position of the stats
            // Lifts text by half the font's line height so the given Y is the text's vertical
            // centre.
            pos.Y -= (font.MeasureString("X").Y) / 2;
            spriteBatch.DrawString(font, Play.player.Level.ToString(), pos, Color.White);
            pos.Y += 50;
            spriteBatch.DrawString(font, Play.player.Health.ToString() + "/" + Play.player.MaxHealth.ToString(), pos, Color.White);
            pos.Y += 50;
            spriteBatch.DrawString(font, Play.player.Magic.ToString() + "/" + Play.player.MaxMagic.ToString(), pos, Color.White);
            pos.Y += 50;
            // Level 20 is treated as the cap, where the experience fraction is replaced by "MAX".
            if (Play.player.Level < 20)
                spriteBatch.DrawString(font, Play.player.XPThisLevel().ToString() + "/" + Play.player.XPForNextLevelOnly().ToString(), pos, Color.White);
            else
                spriteBatch.DrawString(font, "MAX", pos, Color.White);


            font = CogGame.MicroFont;
            pos = new Vector2(640, 171);            //Position of the stats
            pos.Y -= (font.MeasureString("X").Y) / 2;
            // The "00" format pads core stats to two digits so they line up, e.g. 7 shows as "07".
            spriteBatch.DrawString(font, Play.player.STR.ToString("00"), pos, Color.White);
            pos.Y += 22;
            spriteBatch.DrawString(font, Play.player.DEF.ToString("00"), pos, Color.White);
            pos.Y += 22;
            spriteBatch.DrawString(font, Play.player.VIT.ToString("00"), pos, Color.White);
            pos.Y += 22;
            spriteBatch.DrawString(font, Play.player.MAG.ToString("00"), pos, Color.White);
        }

        // This draws the controls menu
        private void drawControls(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(controlTexture[Parent.Input.Index], Vector2.Zero, Color.White);
            drawCursors(spriteBatch);
        }
    }
}
