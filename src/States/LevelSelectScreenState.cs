/*
 * Runs the world-map level picker. Load reads icon positions and boss flags from a text file.
 * Update moves the selection among unlocked levels and opens an intro overlay before starting a
 * PlayState. Draw renders the map and the selected level's collectible checklist, name and
 * completion percentage. CurSelection is the one shared index into the map lists, the save data's
 * per-level unlock arrays and the LevelIntros tables; it is bounded by both
 * Parent.Save.Data.LevelsUnlocked and the number of entries read from the file.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.IO;

namespace cog.States
{
    class LevelSelectScreenState : State
    {
        private Texture2D backgroundTexture;

        /// <summary>
        /// Icon sprites for normal levels, boss levels and the player's marker.
        /// </summary>
        private AnimatedSprite levelDot;
        private AnimatedSprite bossDot;
        private AnimatedSprite player;

        /// <summary>
        /// One animation instance per icon state, so selected, normal and disabled dots can play
        /// different animations from the same sprite.
        /// </summary>
        private AnimationInstance playerInst;
        private AnimationInstance levelInst;
        private AnimationInstance bossInst;
        private AnimationInstance selectedLevelInst;
        private AnimationInstance selectedBossInst;
        private AnimationInstance disabledLevelInst;
        private AnimationInstance disabledBossInst;

        /// <summary>
        /// Parallel lists filled by Load with one entry per file line: the icon position and
        /// whether that level is a boss level.
        /// </summary>
        private List<Vector2> levelLocations;
        private List<bool> levelBoss;

        /// <summary>
        /// Index into the level lists; -1 from the constructor means start at the latest unlocked
        /// level.
        /// </summary>
        private int CurSelection;

        private Texture2D statusBarTexture;

        /// <summary>
        /// Switches Update between map navigation and the intro overlay, and tells Draw to render
        /// the overlay.
        /// </summary>
        private bool ShowingIntro;

        /// <summary>
        /// Indexed by Parent.Input.Index when the overlay is drawn.
        /// </summary>
        private Texture2D[] introTexture;

        private string levelName;

        private int world;

        /// <summary>
        /// Item type shown in each of the five collectible slots; Draw replaces slot 4 per level.
        /// </summary>
        CogGame.ItemType[] itemTypes = new CogGame.ItemType[]
        {
            CogGame.ItemType.DarkenedLight,
            CogGame.ItemType.HeroMedal,
            CogGame.ItemType.CrimsonHeart,
            CogGame.ItemType.FamilyCrest,
            CogGame.ItemType.GlennCape
        };

        public LevelSelectScreenState(int Index)
            : base()
        {
            CurSelection = Index;
        }

        public override void Load(ContentManager Content)
        {
            LevelIntros.Init();

            // Must run before the clamp at the end of Load, which limits an unlocked index larger
            // than the map to its last entry.
            if (CurSelection == -1)
                CurSelection = Parent.Save.Data.LevelsUnlocked;

            backgroundTexture = Content.Load<Texture2D>("start\\stage_select");
            levelDot = new AnimatedSprite(Content, @"animations\level_select\icon");
            bossDot = new AnimatedSprite(Content, @"animations\level_select\boss_icon");
            player = new AnimatedSprite(Content, @"animations\level_select\player");

            introTexture = CogGame.LoadPlatformTexture(Content, @"menu\intro");

            statusBarTexture = Content.Load<Texture2D>("start\\stage_ui");

            playerInst = new AnimationInstance();
            levelInst = new AnimationInstance();
            selectedLevelInst = new AnimationInstance();
            disabledLevelInst = new AnimationInstance();
            bossInst = new AnimationInstance();
            selectedBossInst = new AnimationInstance();
            disabledBossInst = new AnimationInstance();


            player.PlayNew(playerInst, "normal", false);
            levelDot.PlayNew(levelInst, "normal", false);
            levelDot.PlayNew(selectedLevelInst, "selected", false);
            levelDot.PlayNew(disabledLevelInst, "disabled", false);
            bossDot.PlayNew(bossInst, "normal", false);
            bossDot.PlayNew(selectedBossInst, "selected", false);
            bossDot.PlayNew(disabledBossInst, "disabled", false);

            levelLocations = new List<Vector2>();
            levelBoss = new List<bool>();

            using (StreamReader sr =
                new StreamReader(CogGame.NormPath(@"Content\data\level_select.txt")))
            {
                String content = sr.ReadToEnd();

                //This is disgusting.
                string[] levelLines = content.Split(new Char[] { '\r', '\n' },
                    StringSplitOptions.RemoveEmptyEntries);

                string[] parsedLine;

                // Each line holds x, y and a boss flag separated by spaces, for example "120 300
                // 0". A line whose first token is EOF ends parsing, and any later lines are
                // ignored.
                foreach (string s in levelLines)
                {
                    parsedLine = s.Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    if (parsedLine[0] == "EOF")
                        break;

                    levelLocations.Add(new Vector2(Int32.Parse(parsedLine[0]),
                        Int32.Parse(parsedLine[1])));

                    // Only the value 1 marks a boss icon; any other integer means a normal level.
                    levelBoss.Add(Int32.Parse(parsedLine[2]) == 1);
                }
            }

            if (CurSelection > levelLocations.Count - 1)
                CurSelection = levelLocations.Count - 1;
        }

        public override void Unload(ContentManager Content)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // Six entries per world, the sixth being the boss: CurSelection 5 gives "1-B", and 13
            // gives "3-2".
            world = (CurSelection / 6) + 1;
            int level = (CurSelection % 6) + 1;

            levelName = world + "-";
            if (level == 6)
                levelName += "B";
            else
                levelName += level;

            player.Update(gameTime, playerInst);
            levelDot.Update(gameTime, levelInst);
            levelDot.Update(gameTime, selectedLevelInst);
            bossDot.Update(gameTime, bossInst);
            bossDot.Update(gameTime, selectedBossInst);

            // While the intro is open, only confirm and cancel are read, so the map selection
            // cannot change underneath it.
            if (ShowingIntro)
            {
                if (Parent.Input.ButtonPressed(Buttons.A) ||
                    Parent.Input.ButtonPressed(Buttons.Start))
                {
                    Parent.SetState(new PlayState(levelName, this.CurSelection));
                    return;
                }
                else if (Parent.Input.ButtonPressed(Buttons.B) ||
                    Parent.Input.ButtonPressed(Buttons.X) ||
                    Parent.Input.ButtonPressed(Buttons.Back))
                {
                    ShowingIntro = false;
                    return;
                }
            }
            else
            {
                if (Parent.Input.ButtonPressed(Buttons.DPadRight) ||
                Parent.Input.ButtonPressed(Buttons.RightThumbstickRight))
                {
                    // Moving right wraps to 0 past the last unlocked level or the last map entry;
                    // with LevelsUnlocked = 3, moving right from 3 gives 0.
                    CurSelection++;

                    if (CurSelection > Parent.Save.Data.LevelsUnlocked)
                        CurSelection = 0;
                    else if (CurSelection >= levelLocations.Count)
                        CurSelection = 0;
                }

                if (Parent.Input.ButtonPressed(Buttons.DPadLeft) ||
                    Parent.Input.ButtonPressed(Buttons.RightThumbstickLeft))
                {
                    // Moving left from 0 wraps to LevelsUnlocked, then clamps to the map's last
                    // entry if more levels are unlocked than the file lists.
                    CurSelection--;

                    if (CurSelection < 0)
                        CurSelection = Parent.Save.Data.LevelsUnlocked;

                    if (CurSelection >= levelLocations.Count)
                        CurSelection = levelLocations.Count - 1;
                }

                //If escape is pressed, go back to the title screen.
                if (Parent.Input.ButtonPressed(Buttons.B) ||
                    Parent.Input.ButtonPressed(Buttons.X) ||
                    Parent.Input.ButtonPressed(Buttons.Back))
                {
                    Parent.SetState(new TitleScreenState(false, 0));
                    return;
                }

                if (Parent.Input.ButtonPressed(Buttons.A) ||
                    Parent.Input.ButtonPressed(Buttons.Start))
                {
                    // This only opens the intro; the level starts on a second confirm, handled in
                    // the overlay branch.
                    ShowingIntro = true;
                }
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(backgroundTexture, Vector2.Zero, Color.White);

            spriteBatch.Draw(statusBarTexture, Vector2.Zero, Color.White);

            int x = 38, y = 540;

            // Draws one icon for each collectible the level has, packed left to right 67 px apart
            // from x = 38. LevelIntros.Collectables holds five flags per level at CurSelection * 5
            // + i.
            for (int i = 0; i < 5; i++)
            {
                if (LevelIntros.Collectables[CurSelection * 5 + i])
                {
                    bool gotIt = false;
                    // Slots 0 to 3 read the matching per-level save array; slot 4 is handled
                    // below.
                    switch (i)
                    {
                        case 0:
                            if (Parent.Save.Data.UnlockDLFrags[CurSelection])
                                gotIt = true;
                            break;

                        case 1:
                            if (Parent.Save.Data.UnlockMedals[CurSelection])
                                gotIt = true;
                            break;

                        case 2:
                            if (Parent.Save.Data.UnlockHearts[CurSelection])
                                gotIt = true;
                            break;

                        case 3:
                            if (Parent.Save.Data.UnlockCrests[CurSelection])
                                gotIt = true;
                            break;
                    }

                    CogGame.ItemType type = itemTypes[i];

                    // Slot 4 varies by level: level 7 uses GlennCape, 14 uses GlennCape + 3, 18
                    // uses GlennCape + 2, and any other uses GlennCape + 1. ind is that offset (3
                    // for level 14) and indexes UnlockGlenn instead of the level number.
                    if (i == 4)
                    {
                        if (CurSelection == 7)
                            type = CogGame.ItemType.GlennCape;
                        else if (CurSelection == 14)
                            type = CogGame.ItemType.GlennCape + 3;
                        else if (CurSelection == 18)
                            type = CogGame.ItemType.GlennCape + 2;
                        else
                            type = CogGame.ItemType.GlennCape + 1;

                        int ind = (int)type - (int)itemTypes[i];

                        if (Parent.Save.Data.UnlockGlenn[ind])
                        {
                            gotIt = true;
                        }
                    }

                    // A collected item is drawn as a checked box in place of its icon.
                    if (gotIt)
                        type = CogGame.ItemType.CheckedBox;

                    CogGame.DrawItem(spriteBatch, type,
                        new Vector2(x, y));

                    x += 67;
                }
            }

            CogGame.DrawCenteredString(spriteBatch, levelName, 1162, 618, CogGame.LevelFont);
            spriteBatch.DrawString(CogGame.LevelFont, Parent.Save.Data.CompletionPercentage() + "%",
                new Vector2(39, 642), Color.White);

            // Dot state priority: selected first, then disabled for any index beyond
            // LevelsUnlocked, otherwise normal.
            for (int i = 0; i < levelLocations.Count; i++)
            {
                if (levelBoss[i])
                {
                    if (CurSelection == i)
                        bossDot.Draw(spriteBatch, selectedBossInst, levelLocations[i]);
                    else if (Parent.Save.Data.LevelsUnlocked < i)
                        bossDot.Draw(spriteBatch, disabledBossInst, levelLocations[i]);
                    else
                        bossDot.Draw(spriteBatch, bossInst, levelLocations[i]);
                }
                else
                {
                    if (CurSelection == i)
                        levelDot.Draw(spriteBatch, selectedLevelInst, levelLocations[i]);
                    else if (Parent.Save.Data.LevelsUnlocked < i)
                        levelDot.Draw(spriteBatch, disabledLevelInst, levelLocations[i]);
                    else
                        levelDot.Draw(spriteBatch, levelInst, levelLocations[i]);
                }
            }

            player.Draw(spriteBatch, playerInst, levelLocations[CurSelection]);

            // The overlay is drawn last, over the map, with the selected level's title and intro
            // text from LevelIntros.
            if (ShowingIntro)
            {
                spriteBatch.Draw(introTexture[Parent.Input.Index], Vector2.Zero, Color.White);
                CogGame.DrawCenteredString(spriteBatch, LevelIntros.Titles[CurSelection],
                    640, 120, CogGame.Font);
                spriteBatch.DrawString(CogGame.IntroFont, LevelIntros.Intros[CurSelection],
                    new Vector2(255, 185), Color.White);
            }
        }
    }
}
