using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace cog.Tests
{
    /// <summary>
    /// One real CogGame for the whole run: RunOneFrame runs Initialize, HackyLoadContent and the
    /// first update. Tests then drive the game's own state manager with keys set on its
    /// InputManager, one frame at a time.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public const double Frame = 1.0 / 60;
        public readonly CogGame Game;
        internal readonly StateManager States;
        internal readonly InputManager Input;
        public readonly string SaveRoot;
        private readonly SpriteBatch batch;
        private TimeSpan total;

        public GameFixture()
        {
            SaveRoot = Path.Combine(Path.GetTempPath(), "cog-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveRoot);
            Game = new CogGame();
            Game.RunOneFrame();
            States = Game.Components.OfType<StateManager>().Single();
            Input = Game.Components.OfType<InputManager>().Single();
            batch = new SpriteBatch(Game.GraphicsDevice);
        }

        /// <summary>Runs one update of the given length with exactly these keys held.</summary>
        public void Step(double seconds, params Keys[] keys)
        {
            Input.debugKeys[1] = Input.debugKeys[0];
            Input.debugKeys[0] = new KeyboardState(keys);
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            total += elapsed;
            States.Update(new GameTime(total, elapsed));
        }

        /// <summary>Holds the keys for the given time, frame by frame.</summary>
        public void Hold(double seconds, params Keys[] keys)
        {
            for (double t = 0; t < seconds; t += Frame)
                Step(Frame, keys);
        }

        /// <summary>A fresh press: one frame down, one frame up.</summary>
        public void Press(Keys key)
        {
            Step(Frame, key);
            Step(Frame);
        }

        internal T Current<T>() where T : State
        {
            return Assert.IsType<T>(States.GetState());
        }

        /// <summary>Switches to the state and loads it, as the state manager does.</summary>
        internal T Enter<T>(T state) where T : State
        {
            Input.ControllingPlayer = 0;
            States.SetState(state);
            Step(0);
            return state;
        }

        /// <summary>Draws the current state into the back buffer, as CogGame.Draw does.</summary>
        public void Draw()
        {
            batch.Begin();
            States.GetState().Draw(new GameTime(total, TimeSpan.FromSeconds(Frame)), batch);
            batch.End();
        }

        /// <summary>Draws the current state into a render target and reads one pixel of it.</summary>
        public Color PixelAt(int x, int y)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, CogGame.RESW, CogGame.RESH))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                Draw();
                device.SetRenderTarget(null);
                Color[] pixel = new Color[1];
                target.GetData(0, new Rectangle(x, y, 1, 1), pixel, 0, 1);
                return pixel[0];
            }
        }

        /// <summary>A save device obtained for pad 0, with fresh data, as the title screen leaves it.</summary>
        public void FreshSave()
        {
            States.Save.ObtainDevice(PlayerIndex.One);
            States.Save.ClearData();
            string file = Path.Combine(SaveRoot, "Darkened Light - Save Data", "save_data.xml");
            if (File.Exists(file))
                File.Delete(file);
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(SaveRoot))
                Directory.Delete(SaveRoot, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
