/*
 * Runs the game: the constructor and Initialize set up a 1280x720 back buffer, add an input
 * manager and a state manager as game components, then load shared fonts and textures into static
 * fields and start on the splash screen state. Each frame, Update caps the elapsed time before the
 * components update, and Draw clears to black and wraps all component drawing in one SpriteBatch
 * Begin/End pair. The static helpers draw buttons, centered text, item icons and dialog windows
 * for states to call inside that batch, so they rely on the statics loaded here and on stateMan's
 * input.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace cog
{
    public class CogGame : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        private static StateManager stateMan;
        private InputManager inputMan;

        public static SpriteFont Font;
        public static SpriteFont PSFont;
        public static SpriteFont LevelFont;
        public static SpriteFont IntroFont;
        public static SpriteFont MicroFont;
        public static Texture2D[] ButtonTexture;
        public static Texture2D DialogTexture;
        public static Texture2D ItemTexture;

        // The back buffer, and that screen in level tiles rounded up.
        public const int RESW = 1280, RESH = 720;
        /// <summary>
        /// Ceiling division: for a tile width of 48, (1280 + 47) / 48 = 27, so a partly covered
        /// tile at the screen edge still counts.
        /// </summary>
        public const int MAX_WIDTH_TILES = (RESW + Gameplay.Collision.TileWidth - 1) / Gameplay.Collision.TileWidth,
            MAX_HEIGHT_TILES = (RESH + Gameplay.Collision.TileHeight - 1) / Gameplay.Collision.TileHeight;

        public CogGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // With a variable time step Update runs once per frame with the real elapsed time, and
            // vertical sync paces the frames; movement code scales by ElapsedGameTime for this
            // reason.
            IsFixedTimeStep = false;
            graphics.SynchronizeWithVerticalRetrace = true;
        }

        protected override void Initialize()
        {
            graphics.PreferredBackBufferWidth = RESW;
            graphics.PreferredBackBufferHeight = RESH;
            graphics.ApplyChanges();


            // The graphics device exists only after base.Initialize, so the SpriteBatch is created
            // after it.
            base.Initialize();
            spriteBatch = new SpriteBatch(GraphicsDevice);
            inputMan = new InputManager(this);
            this.Components.Add(inputMan);
            stateMan = new StateManager(this, inputMan, Content, spriteBatch);
            this.Components.Add(stateMan);
            // This must run after stateMan is assigned, because it ends by calling SetState on it.
            HackyLoadContent();
        }

        protected void HackyLoadContent()
        {
            Font = Content.Load<SpriteFont>("font\\game");
            PSFont = Content.Load<SpriteFont>("font\\press_start");
            LevelFont = Content.Load<SpriteFont>("font\\level");
            IntroFont = Content.Load<SpriteFont>("font\\intro");
            MicroFont = Content.Load<SpriteFont>("font\\micro");

            ItemTexture = Content.Load<Texture2D>("game\\items");
            ButtonTexture = LoadPlatformTexture(Content, "menu\\buttons");
            DialogTexture = Content.Load<Texture2D>("menu\\window");
            Texture2D tileset = Content.Load<Texture2D>("game\\tileset");
            // The collision helpers are given the tileset texture's pixel size.
            Gameplay.Collision.Initialize(tileset.Width, tileset.Height);
            LevelIntros.Init();

            // Setup the state manager
            stateMan.SetState(new States.SplashScreenState());
        }


        protected override void UnloadContent()
        {

        }

        protected override void Update(GameTime gameTime)
        {
            // A long stall is cut to a single 0.5 s step: after a 2 s pause a platform moving at
            // 230 px/s advances at most 115 px instead of 460.
            if (gameTime.ElapsedGameTime.TotalSeconds > 0.5)
                gameTime = new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(0.5));
            base.Update(gameTime);
        }


        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // Every drawable component, including the state manager, draws inside this one
            // Begin/End pair, so the static draw helpers below work on an already begun batch.
            spriteBatch.Begin();
            base.Draw(gameTime);
            spriteBatch.End();
        }

        /// <summary>
        /// Content names are written with backslashes; this swaps them for the platform's
        /// separator, so "font\\game" becomes "font/game" where the separator is a slash.
        /// </summary>
        public static string NormPath(string Path)
        {
            return Path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Element 0 holds the texture under the plain name and element 1 the one with "_pc"
        /// appended; DrawButton picks between them with the input manager's Index.
        /// </summary>
        public static Texture2D[] LoadPlatformTexture(ContentManager Content, string Name)
        {
            Texture2D[] array = new Texture2D[2];
            array[0] = Content.Load<Texture2D>(Name);
            array[1] = Content.Load<Texture2D>(Name + "_pc");
            return array;
        }

        public static void DrawButton(SpriteBatch spriteBatch, int index, int X, int Y)
        {
            // index selects a source rectangle from buttonSrc, so it must be 0 to 3.
            spriteBatch.Draw(ButtonTexture[stateMan.Input.Index], new Vector2(X, Y), buttonSrc[index], Color.White);
        }

        /// <summary>
        /// X and Y are the centre of the text: a string measuring 200x20 drawn at (640, 480) starts
        /// at (540, 470).
        /// </summary>
        public static void DrawCenteredString(SpriteBatch spriteBatch, string Text, int X, int Y, SpriteFont font = null)
        {
            if(font == null)
                font = PSFont;
            Vector2 loc = new Vector2(X, Y);
            loc -= font.MeasureString(Text) / 2;
            spriteBatch.DrawString(font, Text, loc, Color.White);
        }

        public static void DrawItemCount(SpriteBatch spriteBatch, Vector2 ItemPosition, int Count)
        {
            // The count is centred 50 px right and down from the icon's top-left corner, inside
            // the lower right of its 64x64 cell.
            DrawCenteredString(spriteBatch, Count.ToString(), (int)ItemPosition.X + 50, (int)ItemPosition.Y + 50, MicroFont);
        }

        /// <summary>
        /// DrawItem uses each value's number as its cell index in the item texture, so the order of
        /// these members matches that sheet's layout.
        /// </summary>
        public enum ItemType
        {
            None = 0,
            SwordMagic,
            FireMagic,
            IceMagic,
            Boomerang,
            Glove,
            Bomb,
            ManaPotion,
            HealthPotion,
            CrimsonHeart,
            HeroMedal,
            FamilyCrest,
            DarkenedLight,
            GlennCape,
            GlennArmor,
            GlennSword,
            Boots,
            EmptyBox,
            CheckedBox,
        };

        public enum DialogType
        {
            YesNo,
            ContinueBack,
            Quit,
            Continue,
        };

        private static Rectangle[] buttonSrc = {
                new Rectangle(1, 0, 46, 45),  
                new Rectangle(2, 68, 46, 45), 
                new Rectangle(1, 140, 46, 45),
                new Rectangle(1, 212, 46, 45),
            };

        public static void DrawItem(SpriteBatch spriteBatch, ItemType Item, Vector2 Position)
        {
            // The item sheet is a grid four cells wide of 64x64 cells: Bomb (6) gives x = (6 % 4)
            // * 64 = 128 and y = (6 / 4) * 64 = 64.
            int index = (int)Item;
            // Flooring snaps the icon to whole pixels.
            Position.X = (float)Math.Floor(Position.X);
            Position.Y = (float)Math.Floor(Position.Y);
            int x = (index % 4) * 64;
            int y = (index / 4) * 64;
            spriteBatch.Draw(ItemTexture, Position, new Rectangle(x, y, 64, 64), Color.White);
        }

        public static void DrawDialogWindow(SpriteBatch spriteBatch, string Text, DialogType Buttons)
        {
            // The other offsets are relative to this window corner: button 0 lands at (481, 585),
            // button 1 at (791, 585), and their labels 50 px right and 5 px down from each.
            Vector2 Position = new Vector2(235, 400);
            Vector2 TextPosition = new Vector2(43, 25);
            Vector2 yPos = new Vector2(246, 185);
            Vector2 nPos = new Vector2(556, 185);
            Vector2 yStrPos = new Vector2(296, 190);
            Vector2 nStrPos = new Vector2(606, 190);
            spriteBatch.Draw(DialogTexture, Position, Color.White);
            // Continue dialogs centre their text; the other types draw it left-aligned from the
            // window's text offset, keeping any line breaks in the string.
            if (Buttons != DialogType.Continue)
            {
                spriteBatch.DrawString(PSFont, Text, Position + TextPosition, Color.White);
            }
            else
            {
                // The height of "X" serves as the line step; each line is centred on x = 235 + 405
                // = 640, the first at y = 400 + 64 + one line height.
                int lineHeight = (int)PSFont.MeasureString(@"X").Y;
                Vector2 linePos = Position;
                linePos.X += 405;
                linePos.Y += 64 + lineHeight;
                foreach (string line in Text.Split('\n'))
                {
                    DrawCenteredString(spriteBatch, line, (int)linePos.X, (int)linePos.Y, PSFont);
                    linePos.Y += lineHeight;
                }
            }
            DrawButton(spriteBatch, 0, (int)Position.X + (int)yPos.X, (int)Position.Y + (int)yPos.Y);
            // Continue dialogs show only the first button.
            if (Buttons != DialogType.Continue)
            {
                DrawButton(spriteBatch, 1, (int)Position.X + (int)nPos.X, (int)Position.Y + (int)nPos.Y);
            }
            if (Buttons == DialogType.YesNo)
            {
                spriteBatch.DrawString(PSFont, "Yes", Position + yStrPos, Color.White);
                spriteBatch.DrawString(PSFont, "No", Position + nStrPos, Color.White);
            }
            else if (Buttons == DialogType.ContinueBack)
            {
                spriteBatch.DrawString(PSFont, "Continue", Position + yStrPos, Color.White);
                spriteBatch.DrawString(PSFont, "Back", Position + nStrPos, Color.White);
            }
            else if (Buttons == DialogType.Quit)
            {
                spriteBatch.DrawString(PSFont, "Quit", Position + yStrPos, Color.White);
                spriteBatch.DrawString(PSFont, "Back", Position + nStrPos, Color.White);
            }
            else if (Buttons == DialogType.Continue)
            {
                spriteBatch.DrawString(PSFont, "Continue", Position + yStrPos, Color.White);
            }
        }
    }
}
