/*
 * Runs one level of play. Load builds it from the level folder and the save: backgrounds from
 * level.txt, tiles and sprites through LevelLoader, and a player whose stats include collectables
 * already found. Non-player level sprites become templates; SpawnEntities turns them into entities
 * near the camera, and DespawnEntity hands them back. Update runs one mode per call in priority
 * order (stage complete, pause, item-get dialog, then play), and play ends by recentring the
 * camera that Draw uses.
 */
using cog.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
namespace cog.States
{
    class PlayState : State
    {
        /// <summary>
        /// Pause menu; while paused, it receives Update instead of gameplay, and Draw shows it over
        /// the frozen level.
        /// </summary>
        private PauseState pause;
        public bool paused;
        /// <summary>
        /// Level number (for the level intro)
        /// </summary>
        public int levelNumber;
        /// <summary>
        /// Holds levels\&lt;folder&gt;\ with a trailing backslash, so level.txt and LevelLoader
        /// paths append to it directly.
        /// </summary>
        string assetPath;
        /// <summary>
        /// All entities currently on the level
        /// </summary>
        public List<Entity> entities;
        /// <summary>
        /// Dormant entities, used for Templates. returned to an entity upon death
        /// </summary>
        public List<LevelSprite> entTemplates;
        /// <summary>
        /// The player (this doesnt need to be added to the normal Entity list)
        /// </summary>
        public PlayerEntity player;
        /// <summary>
        /// Backgrounds, one level only, and such
        /// </summary>
        private cog.Gameplay.LevelData data;
        /// <summary>
        /// Parallel with backgroundScrollSpeed and backgroundX, with one slot per texture/speed
        /// pair in level.txt.
        /// </summary>
        private Texture2D[] levelBackground;
        private Texture2D tileTexture;
		private Texture2D[] stageComplete;
		private Texture2D stageTex;
		private Texture2D completeTex;
		private bool isStageComplete;
		private Texture2D DEMOstageComplete;
		/// <summary>
		/// Applied once per Update call and not scaled by time: 700 / 50 means the stage-complete
		/// text settles after 14 updates.
		/// </summary>
		private const float stageCompleteSpeed = 50f;
		private float stageCompleteDistance = 700f;
        /// <summary>
        /// UI
        /// </summary>
        Texture2D playerStatsTexture, backStatsTexture, hpBarTexture, mpBarTexture, xpBarTexture;
        Texture2D bossBox;
        Texture2D[] playerItemOverlay;
        public Texture2D HitEffectTexture, PixelTexture;
        int[] backgroundScrollSpeed;
        /// <summary>
        /// Horizontal draw offset per background. It moves left and wraps by the texture width, so
        /// for non-negative speeds it stays between -Width and 0.
        /// </summary>
        float[] backgroundX;
        int CameraX;
        int CameraY;
        /// <summary>
        /// Collectable light fragments, and crests and such
        /// </summary>
        public int CollHeart, CollMedal, CollCrest, CollLight;
        public bool CollGlenn0, CollGlenn1, CollGlenn2, CollGlenn3;
        /// <summary>
        /// Both cycle from 0 to 3 on the shoulder buttons; drawHUD maps them to the spell and item
        /// shown.
        /// </summary>
        public int SelectedMagic, SelectedItem;
        /// <summary>
        /// Spell Get From Save:
        /// </summary>
        public bool HasSpell(int i)
        {
            // Spell 0 is always available, and spells 3, 2 and 1 unlock at 12, 18 and 24 levels
            // unlocked. Any other index returns false.
            switch (i)
            {
                case 0:
                    return true;
                case 1:
                    return Parent.Save.Data.LevelsUnlocked >= 24;
                case 2:
                    return Parent.Save.Data.LevelsUnlocked >= 18;
                case 3:
                    return Parent.Save.Data.LevelsUnlocked >= 12;
            }
            return false;
        }
        /// <summary>
        /// Loaded sprites keyed by asset name and handed out as Ref wrappers by LoadSprite and
        /// UnloadSprite.
        /// </summary>
        Dictionary<string, Ref<AnimatedSprite>> sprites;
        public System.Random dropRandom = new System.Random();
        /// <summary>
        /// Item Get Text:
        /// </summary>
        string itemGetText;
        /// <summary>
        /// While this is set, Update returns before gameplay, so the level stays frozen behind the
        /// dialog.
        /// </summary>
        bool showingItemGet;
        float itemGetTime;
        /// <summary>
        /// A source rectangle, not a screen position: a 64x64 cell of itemGetTexture.
        /// </summary>
        Rectangle itemGetBox;
        Texture2D itemGetTexture;
        private float gameOverTime = 2;
        public string BossName = "";
        /// <summary>
        /// Drawn as a fraction of the HP bar, only on levels where levelNumber + 1 is a multiple of
        /// 6.
        /// </summary>
        public float BossPercent = 1;
        public PlayState(string folder, int level)
        {
            assetPath = "levels\\" + folder + "\\";
            levelNumber = level;
        }
        /// <summary>
        /// Opens the item-get dialog; x and y pick the 64x64 cell of tex to show, and A can dismiss
        /// it after 0.5 seconds.
        /// </summary>
        public void ItemGet(Texture2D tex, int x, int y, string Text)
        {
            itemGetText = Text;
            showingItemGet = true;
            itemGetTime = 0.5f;
            itemGetBox = new Rectangle(x, y, 64, 64);
            itemGetTexture = tex;
        }
        /// <summary>
        /// Returns the cached Ref for Name, or creates one by parsing Content\&lt;Name&gt;.txt
        /// through AnimatedSprite. UnloadSprite removes the entry under the Ref's Tag once
        /// Dereference reports zero.
        /// </summary>
        public Ref<AnimatedSprite> LoadSprite(string Name)
        {
            Ref<AnimatedSprite> sprite;
            if (sprites.ContainsKey(Name))
                sprite = sprites[Name];
            else
            {
                sprite = new Ref<AnimatedSprite>(new AnimatedSprite(Parent.Game.Content, Name));
                sprites.Add(Name, sprite);
            }
            return sprite;
        }
        public void UnloadSprite(Ref<AnimatedSprite> Sprite)
        {
            if (Sprite.Dereference() == 0)
                sprites.Remove(Sprite.Tag);
        }
        /// <summary>
        /// level.txt holds whitespace-separated pairs of a background asset name and a scroll
        /// speed. An odd trailing token is dropped by the integer division, so 5 tokens give 2
        /// backgrounds.
        /// </summary>
        private void LoadLevelData(ContentManager Content)
        {
            //find out how many backgrounds we need
            string[] backgrounds;
            using (StreamReader reader = new StreamReader(CogGame.NormPath("Content\\" + assetPath + "level.txt")))
			{
                backgrounds = reader.ReadToEnd().Split(new char[] { ' ', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			}

            //make all the arrays for the amount of backgrounds we need
            levelBackground = new Texture2D[backgrounds.Length / 2];
            backgroundScrollSpeed = new int[backgrounds.Length / 2];
            backgroundX = new float[backgrounds.Length / 2];

            //load textures and speeds
            for (int i = 0; i < backgrounds.Length / 2; i++)
            {
                levelBackground[i] = Content.Load<Texture2D>(backgrounds[i * 2]);
                // The speed is scaled by 64 and truncated, so 0.25 becomes 16 pixels per second of
                // leftward scroll in Update.
                backgroundScrollSpeed[i] = (int)(float.Parse(backgrounds[i * 2 + 1], CultureInfo.InvariantCulture) * 64);
            }
        }
        /// <summary>
        /// Totals collectables across all levels using five slots per level: light fragment, medal,
        /// heart, crest, Glenn. A piece counts only if both its LevelIntros.Collectables slot and
        /// the matching save flag for level i / 5 are set; at i = 35 the loop reads level 7.
        /// </summary>
        private void loadCollectables()
        {
            CollLight = 0;
            CollMedal = 0;
            CollHeart = 0;
            CollCrest = 0;
            CollGlenn0 = CollGlenn1 = CollGlenn2 = CollGlenn3 = false;
            for (int i = 0; i < SavedData.LevelCount * 5; i += 5)
            {
                if (LevelIntros.Collectables[i] && Parent.Save.Data.UnlockDLFrags[i / 5]) CollLight++;
                if (LevelIntros.Collectables[i + 1] && Parent.Save.Data.UnlockMedals[i / 5]) CollMedal++;
                if (LevelIntros.Collectables[i + 2] && Parent.Save.Data.UnlockHearts[i / 5]) CollHeart++;
                if (LevelIntros.Collectables[i + 3] && Parent.Save.Data.UnlockCrests[i / 5]) CollCrest++;
                if (LevelIntros.Collectables[i + 4])
                {
                    // EntityFactory's numbering: level 7 gives Glenn flag 0, 14 gives 3, 18 gives
                    // 2, and every other level's Glenn slot gives flag 1.
                    if (i == 5 * 7 && Parent.Save.Data.UnlockGlenn[0]) CollGlenn0 = true;
                    else if (i == 5 * 14 && Parent.Save.Data.UnlockGlenn[3]) CollGlenn3 = true;
                    else if (i == 5 * 18 && Parent.Save.Data.UnlockGlenn[2]) CollGlenn2 = true;
                    else if (Parent.Save.Data.UnlockGlenn[1]) CollGlenn1 = true;
                }
            }
        }
        /// <summary>
        /// Order matters here. Collectables are counted before the player is built, so medals,
        /// crests and hearts raise STR, DEF and VIT before PopulateStats. The camera is placed
        /// before the first SpawnEntities, so its screen checks use the starting view.
        /// </summary>
        public override void Load(ContentManager Content)
        {
			loadCollectables();
			this.isStageComplete = false;
            paused = false;
            // A 1x1 opaque white texture made with new rather than Content.Load; Unload disposes
            // it.
            PixelTexture = new Texture2D(Parent.Game.GraphicsDevice, 1, 1);
            PixelTexture.SetData(new uint[] { 0xFFFFFFFF });
            LoadLevelData(Content);
            data = LevelLoader.Load(assetPath);
            sprites = new Dictionary<string, Ref<AnimatedSprite>>();
            // The pause state is wired up by hand: Play points back here, Parent is shared, and
            // Loaded is set directly.
            pause = new PauseState();
            pause.Play = this;
            pause.Load(Content);
            pause.Loaded = true;
            pause.Parent = this.Parent;
            tileTexture = Content.Load<Texture2D>("game\\tileset");
            playerStatsTexture = Content.Load<Texture2D>("game\\ui\\player_stats");
            backStatsTexture = Content.Load<Texture2D>("game\\ui\\player_stats_back");
            hpBarTexture = Content.Load<Texture2D>("game\\ui\\bar_hp");
            mpBarTexture = Content.Load<Texture2D>("game\\ui\\bar_mp");
            xpBarTexture = Content.Load<Texture2D>("game\\ui\\bar_xp");
            bossBox = Content.Load<Texture2D>("game\\ui\\boss");
            playerItemOverlay = CogGame.LoadPlatformTexture(Content, "game\\ui\\hud_overlay");
            stageComplete = CogGame.LoadPlatformTexture(Content, "game\\stage_complete");
			//for demo only
            DEMOstageComplete = Content.Load<Texture2D>("menu\\thanks");
			stageTex = Content.Load<Texture2D>("game\\stage");
			completeTex = Content.Load<Texture2D>("game\\complete");
            HitEffectTexture = Content.Load<Texture2D>("game\\mob\\hit_effect");

            entities = new List<Entity>();
            player = new PlayerEntity(this);
            player.STR += CollMedal;
            player.DEF += CollCrest;
            player.VIT += CollHeart;
            player.PopulateStats();
            player.AddXp(Parent.Save.Data.PlayerXP, null);
            player.Health = Parent.Save.Data.PlayerHealth;
            player.Magic = Parent.Save.Data.PlayerMagic;
            // A saved health of zero or less refills both magic and health to their maxima. Values
            // above the maxima are also reset to them.
            if (player.Magic > player.MaxMagic || player.Health <= 0)
                player.Magic = player.MaxMagic;
            if (player.Health > player.MaxHealth || player.Health <= 0)
                player.Health = player.MaxHealth;

            entTemplates = new List<LevelSprite>();
            // The sprite named Player only sets the start position, and every other sprite becomes
            // a template. The CreateEnemy call here keeps no result, so entities enter the list
            // only through SpawnTemplate.
            foreach (LevelSprite sprite in data.Sprites)
            {
                if (sprite.Name == "Player")
                    player.Position = new Vector2(sprite.X, sprite.Y);
                else
                {
                    entTemplates.Add(sprite);
                    EntityFactory.CreateEnemy(this, sprite.Properties, sprite.Name, Vector2.Zero, false);
                }
            }
            // Passing true with zero delta lets templates already in view spawn at once on the
            // first frame.
            PlaceCamera();
            SpawnEntities(true, 0);
        }
        public bool HasBombs()
        {
            return Parent.Save.Data.LevelsUnlocked > 5;
        }
        /// <summary>
        /// Centres the view on the player, nudged 6 pixels left when flipped, then clamps it to the
        /// level size in pixels (tiles times tile size). With gutter 0, the lower bounds are 0.
        /// </summary>
        private void PlaceCamera()
        {
            CameraX = (int)(player.Position.X - CogGame.RESW / 2);
            CameraY = (int)(player.Position.Y - CogGame.RESH / 2);
            if (player.Flipped)
                CameraX -= 6;
            int gutter = 0;

            if (CameraX < gutter)
                CameraX = gutter;
            else if (CameraX > data.Width * Collision.TileWidth - gutter - CogGame.RESW)
                CameraX = data.Width * Collision.TileWidth - gutter - CogGame.RESW;
            if (CameraY < gutter)
                CameraY = gutter;
            else if (CameraY > data.Height * Collision.TileHeight - gutter - CogGame.RESH)
                CameraY = data.Height * Collision.TileHeight - gutter - CogGame.RESH;
        }
        /// <summary>
        /// A template spawns at most once until its entity despawns.
        /// </summary>
        private void SpawnTemplate(int index)
        {
            LevelSprite sprite = entTemplates[index];
            if (sprite.Spawned) return;
            Entity ent = EntityFactory.CreateEnemy(this, sprite.Properties, sprite.Name, new Vector2(sprite.X, sprite.Y), sprite.Flipped);
            // A null from the factory leaves Spawned false, so the template is tried again on the
            // next SpawnEntities pass.
            if (ent == null) return;
            ent.TemplateIndex = index;
            if (sprite.PathId != -1)
                ent.Path = data.Paths[sprite.PathId];
            sprite.Spawned = true;
            entTemplates[index] = sprite;
            entities.Add(ent);
        }
        /// <summary>
        /// Each unspawned template first runs down its SpawnDelay by delta seconds, then spawns
        /// only within 256 pixels of the screen edges. During normal updates it must also lie
        /// outside the inner 128-pixel band, so enemies appear just off screen rather than in view;
        /// ShouldCreateOffscreen names skip both checks. At x = -200 a template spawns, while at x
        /// = -100 it waits.
        /// </summary>
        private void SpawnEntities(bool IgnoreScreenPlacement, float delta)
        {
            for (int i = 0; i < entTemplates.Count; i++)
            {
                LevelSprite sprite = entTemplates[i];
                if (sprite.Spawned) continue;
                if (sprite.SpawnDelay > 0)
                {
                    // LevelSprite is a class, so the delay counts down on the template itself.
                    sprite.SpawnDelay -= delta;
                    continue;
                }
                int offset = 256;
                int offset2 = 128;
                int x = sprite.X - CameraX;
                int y = sprite.Y - CameraY;
                if (!EntityFactory.ShouldCreateOffscreen(sprite.Name))
                {
                    if (x < -offset) continue;
                    if (y < -offset) continue;
                    if (x > CogGame.RESW + offset) continue;
                    if (y > CogGame.RESH + offset) continue;
                    if (!IgnoreScreenPlacement)
                    {
                        if (x >= -offset2 && y >= -offset2 && x <= CogGame.RESW + offset2 && y <= CogGame.RESH + offset2)
                            continue;
                    }
                }
                SpawnTemplate(i);
            }
        }
        /// <summary>
        /// Removes the entity. If it came from a template, the template is marked unspawned with a
        /// one-second SpawnDelay before SpawnEntities may recreate it. TemplateIndex -1 marks an
        /// entity with no template.
        /// </summary>
        private void DespawnEntity(int index)
        {
            Entity ent = entities[index];
            entities.RemoveAt(index);
            if (ent.TemplateIndex == -1) return;
            LevelSprite sprite = entTemplates[ent.TemplateIndex];
            // LevelSprite is a class, so this resets the template itself for a later respawn.
            sprite.Spawned = false;
            sprite.SpawnDelay = 1;
        }
        /// <summary>
        /// Flags entities that allow it once they are more than 320 pixels outside the view, then
        /// removes every flagged entity. Since 320 exceeds the 256-pixel spawn margin, an entity
        /// still at its template position just after spawning is not removed.
        /// </summary>
        private void DespawnEntities()
        {
            for (int i = 0; i < entities.Count; i++)
            {
                Entity ent = entities[i];
                if (!ent.DeleteMe && ent.DespawnsOffScreen)
                {
                    int offset = 320;
                    int x = (int)ent.Position.X - CameraX;
                    int y = (int)ent.Position.Y - CameraY;
                    if (x < -offset || y < -offset)
                        ent.DeleteMe = true;
                    else if (x > CogGame.RESW + offset || y > CogGame.RESH + offset)
                        ent.DeleteMe = true;
                }
                if (ent.DeleteMe)
                {
                    DespawnEntity(i);
                    i--;
                }
            }

        }
        public override void Unload(ContentManager Content)
        {
            pause.Unload(Content);
            PixelTexture.Dispose();
        }
        private void SaveGame()
        {
            Parent.Save.Data.PlayerXP = player.XP;
            Parent.Save.Data.PlayerHealth = player.Health;
            Parent.Save.Data.PlayerMagic = player.Magic;
            Parent.Save.SaveGame();
        }
        /// <summary>
        /// Saves first, then goes to the title screen if no level is unlocked, or otherwise to
        /// level select at levelNumber.
        /// </summary>
        public void QuitGame()
        {
            SaveGame();
            //return to nearest state which is either the title or level select
            if (Parent.Save.Data.LevelsUnlocked == 0)
                Parent.SetState(new TitleScreenState(false, 0));
            else
                Parent.SetState(new LevelSelectScreenState(levelNumber));
        }
        /// <summary>
        /// Runs once per stage: it raises LevelsUnlocked to levelNumber + 1 if lower and advances
        /// levelNumber. Afterwards levelNumber names the next level for QuitGame and the
        /// stage-complete Draw. Clearing level 2 with 2 levels unlocked sets both values to 3.
        /// </summary>
        public void Victory()
        {
			if (!this.isStageComplete)
			{
				if (Parent.Save.Data.LevelsUnlocked < levelNumber + 1)
					Parent.Save.Data.LevelsUnlocked = levelNumber + 1;
				levelNumber++;
				isStageComplete = true;
			}
            
        }
        public void GameOver()
        {
            QuitGame();
        }
        public override void Update(GameTime gameTime)
        {

			if (isStageComplete)
			{
				// Slides the stage-complete text in; only once it has settled does A quit, which
				// saves and leaves the level.
				if (stageCompleteDistance > 0)
				{
					stageCompleteDistance-=stageCompleteSpeed;
				}
				if (stageCompleteDistance <= 0)
				{
					stageCompleteDistance = 0;
					if (Parent.Input.ButtonPressed(Buttons.A))
						QuitGame();
				}
				return;
			}

            if (paused)
            {
                pause.Update(gameTime);
                return;
            }
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (showingItemGet)
            {
                if (itemGetTime > 0)
                { itemGetTime -= delta; }
                else
                {
                    if (Parent.Input.ButtonPressed(Buttons.A))
                        showingItemGet = false;
                }
                return;
            }
            // There is no return here: the world keeps updating during the two-second death
            // countdown.
            if (player.Dead)
            {
                gameOverTime -= delta;
                if (gameOverTime <= 0)
                {
                    GameOver();
                }
            }
            if (Parent.Input.ButtonPressed(Buttons.LeftShoulder))
            {
                SelectedMagic++;
                if (SelectedMagic > 3)
                    SelectedMagic = 0;
            }
            if (Parent.Input.ButtonPressed(Buttons.RightShoulder))
            {
                SelectedItem++;
                if (SelectedItem > 3)
                    SelectedItem = 0;
            }
            // Scrolls each background left by speed × delta and wraps it by its width. Draw paints
            // a second copy one width to the right to fill the gap, so a width-800 background at x
            // = -805 becomes -5.
            for (int i = 0; i < backgroundX.Length; i++)
            {
                backgroundX[i] -= delta * backgroundScrollSpeed[i];
                while (backgroundX[i] < -levelBackground[i].Width)
                    backgroundX[i] += levelBackground[i].Width;
            }
            // Spawning and despawning use the camera from the previous Update. PlaceCamera runs
            // last, so Draw sees the view for the player's new position.
            SpawnEntities(false, delta);
            for (int i = 0; i < entities.Count; i++)
            {
                Entity ent = entities[i];
                // Layers[2] is the tile layer handed to every entity and to the player in Update,
                // and Draw paints it between entity layers 0 and 1.
                ent.Update(gameTime, data.Layers[2]);
            }
            DespawnEntities();
            player.Update(gameTime, data.Layers[2]);
            if (Parent.Input.ButtonPressed(Buttons.Start))
            {
                //pause game
                paused = true;
                pause.CurSelection = 0;
                pause.controls = false;
            }
            else if (Parent.Input.ButtonPressed(Buttons.Back))
            {
                //pause game
                paused = true;
                pause.CurSelection = 0;
                pause.controls=false;
                pause.quitting = true;
            }
            PlaceCamera();
        }
        /// <summary>
        /// Visits every tile of a row-major w × h layer but draws only those inside the camera's
        /// tile window, which includes one extra column and row. Tile t picks a row-major tileset
        /// cell: with a tileset N tiles wide, t = N + 2 is column 2 of row 1.
        /// </summary>
        private void DrawLayer(SpriteBatch spriteBatch, LevelLayer layer, int w, int h)
        {
            Rectangle src = new Rectangle(0, 0, Collision.TileWidth, Collision.TileHeight);
            Rectangle dest = new Rectangle(0, 0, Collision.TileWidth, Collision.TileHeight);
            int minX = CameraX / Collision.TileWidth;
            int minY = CameraY / Collision.TileHeight;
            int maxX = minX + CogGame.MAX_WIDTH_TILES + 1;
            int maxY = minY + CogGame.MAX_HEIGHT_TILES + 1;
            for (int x = 0; x < w; x++)
            {
                dest.Y = 0;
                for (int y = 0; y < h; y++)
                {
                    if (x >= minX && x <= maxX && y >= minY && y <= maxY)
                    {
                        int t = layer.Tiles[x + y * w];
                        src.X = t % Collision.tilesetWidth * Collision.TileWidth;
                        src.Y = t / Collision.tilesetWidth * Collision.TileHeight;
                        Rectangle cameraDest = dest;
                        cameraDest.X -= CameraX;
                        cameraDest.Y -= CameraY;
                        spriteBatch.Draw(tileTexture, cameraDest, src, Color.White);
                    }
                    dest.Y += Collision.TileHeight;
                }
                dest.X += Collision.TileWidth;
            }
        }

        /// <summary>
        /// The draw order sets depth: backgrounds, tile layers 0 and 1, entities on layer 0, tile
        /// layer 2, entities on layer 1, the player, tile layer 3, entities on layer 2, then the
        /// HUD and the pause menu.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
			if (isStageComplete)
			{
				// Victory has already advanced levelNumber, so this is 3 or more after clearing
				// level 2 or any later level.
				if (levelNumber >= 3)
					spriteBatch.Draw(DEMOstageComplete, Vector2.Zero, Color.White);
				else
				{
					if (stageCompleteDistance <= 0)
						spriteBatch.Draw(stageComplete[Parent.Input.Index], Vector2.Zero, Color.White);
					else
					{
						// The two words slide in from opposite sides and reach (334, 171) and
						// (202, 363) when the distance hits 0.
						spriteBatch.Draw(stageTex, new Vector2(334 - stageCompleteDistance, 171), Color.White);
						spriteBatch.Draw(completeTex, new Vector2(202 + stageCompleteDistance, 363), Color.White);
					}
				}
				return;
			}
            Vector2 pos = Vector2.Zero;
            for (int i = 0; i < backgroundX.Length; i++)
            {
                pos.X = backgroundX[i];
                spriteBatch.Draw(levelBackground[i], pos, Color.White);
                pos.X += levelBackground[i].Width;
                spriteBatch.Draw(levelBackground[i], pos, Color.White);
            }
            DrawLayer(spriteBatch, data.Layers[0], data.Width, data.Height);
            DrawLayer(spriteBatch, data.Layers[1], data.Width, data.Height);
            foreach (Entity ent in entities)
            {
                if (ent.Layer == 0)
                    ent.Draw(spriteBatch, CameraX, CameraY);
            }
            DrawLayer(spriteBatch, data.Layers[2], data.Width, data.Height);
            foreach (Entity ent in entities)
            {
                if (ent.Layer == 1)
                    ent.Draw(spriteBatch, CameraX, CameraY);
            }
            player.Draw(spriteBatch, CameraX, CameraY);
            DrawLayer(spriteBatch, data.Layers[3], data.Width, data.Height);

            foreach (Entity ent in entities)
            {
                if (ent.Layer == 2)
                    ent.Draw(spriteBatch, CameraX, CameraY);
            }
            drawHUD(spriteBatch);
            if (paused)
            {
                pause.Draw(gameTime, spriteBatch);
                return;
            }
        }
        #region Draw Bars
        /// <summary>
        /// Crops rather than scales: the source and destination share the cropped size, so a
        /// 200-pixel bar at 0.37 shows its left 74 pixels. Values above 1 are clamped, and the HP
        /// and MP callers skip the bar when the value is zero or less.
        /// </summary>
        private void drawPercentBar(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, float percent)
        {
            if (percent > 1)
                percent = 1;
            Rectangle rect = new Rectangle((int)position.X, (int)position.Y, (int)(texture.Width * percent), texture.Height);
            Rectangle src = rect;
            src.X = 0;
            src.Y = 0;
            spriteBatch.Draw(texture, rect, src, Color.White);
        }
        #endregion
        /// <summary>
        /// Draws the stats backing, then the bars, then the stats frame over them; the XP bar is
        /// full at level 20. The spell slot shows ItemType 1 + SelectedMagic only once unlocked,
        /// items show only while available, and counts appear only for bombs and health potions.
        /// </summary>
        private void drawHUD(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(backStatsTexture, new Vector2(69, 55), Color.White);
            if (player.Health > 0)
                drawPercentBar(spriteBatch, hpBarTexture, new Vector2(137, 75), (float)player.Health / (float)player.MaxHealth);
            if(player.Magic>0)
                drawPercentBar(spriteBatch, mpBarTexture, new Vector2(137, 105), (float)player.Magic / (float)player.MaxMagic);
            drawPercentBar(spriteBatch, xpBarTexture, new Vector2(166, 131), player.Level == 20 ? 1 : (float)player.XPThisLevel() / (float)player.XPForNextLevelOnly());
            spriteBatch.Draw(playerStatsTexture, new Vector2(69, 55), Color.White);


            CogGame.DrawCenteredString(spriteBatch, player.Level.ToString(), 102, 110, CogGame.LevelFont);

            CogGame.ItemType item = CogGame.ItemType.None;
            if (HasSpell(SelectedMagic))
                item = (CogGame.ItemType)(1 + SelectedMagic);
            CogGame.DrawItem(spriteBatch, item, new Vector2(402, 53));
            item = CogGame.ItemType.None;
            switch (SelectedItem)
            {
                case 0:
                    if (Parent.Save.Data.HealthPotions > 0) item = CogGame.ItemType.HealthPotion;
                    break;
                case 1:
                    if (Parent.Save.Data.ManaPotions > 0) item = CogGame.ItemType.ManaPotion;
                    break;
                case 2:
                    if (HasBombs()) item = CogGame.ItemType.Bomb;
                    break;
                case 3:
                    if (Parent.Save.Data.HasGlove) item = CogGame.ItemType.Glove;
                    break;
            }

            Vector2 itemPos = new Vector2(476, 53);
            CogGame.DrawItem(spriteBatch, item, itemPos);
            if (item == CogGame.ItemType.Bomb)
                CogGame.DrawItemCount(spriteBatch, itemPos, Parent.Save.Data.Bombs);
            else if (item == CogGame.ItemType.HealthPotion)
                CogGame.DrawItemCount(spriteBatch, itemPos, Parent.Save.Data.HealthPotions);
            spriteBatch.Draw(playerItemOverlay[Parent.Input.Index], new Vector2(422, 47), Color.White);


            // True for levelNumber 5, 11, 17 and so on.
            if ((levelNumber + 1) % 6 == 0)
            {
                drawPercentBar(spriteBatch, hpBarTexture, new Vector2(935, 142), BossPercent);
                spriteBatch.Draw(bossBox, new Vector2(861, 45), Color.White);
                CogGame.DrawCenteredString(spriteBatch, BossName, 1048, 120, CogGame.MicroFont);
            }

            if (showingItemGet)
            {
                CogGame.DrawDialogWindow(spriteBatch, itemGetText, CogGame.DialogType.Continue);
                spriteBatch.Draw(itemGetTexture, new Vector2(608, 412), itemGetBox, Color.White);
            }

        }
    }
}
