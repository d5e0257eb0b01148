using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

//The StateManager class is a DrawableGameComponent that manages the updating and drawing the various game states

namespace cog
{
    /// <summary>
    /// Changes of state are deferred to Update, so a state may request a switch during its own
    /// Update without being unloaded mid-call.
    /// </summary>
    class StateManager : DrawableGameComponent
    {
        #region Fields

        // The current state being run.
        private State currentState;

        // The next state to switch in
        private State nextState;

        // ContentManager to load everything
        private ContentManager content;

        //SpriteBatch for drawing
        private SpriteBatch spriteBatch;

        //Input for updating
        public InputManager Input; //lazy programmer... but what can you do?
        public SaveDataStorageManager Save;

        #endregion

        #region Constructors

        // Constructor. Sets default values for the fields.
        public StateManager (Game game, InputManager input, ContentManager content, SpriteBatch spriteBatch)
            : base (game)
        {
            Input = input;
            this.content = content;
            this.spriteBatch = spriteBatch;
            // The save is owned here, so every state reads it through Parent.Save.
            this.Save = new SaveDataStorageManager();

            // Default values
            currentState = null;
        }

        #endregion

        #region Public Methods

        // Set the state to change to. This will be updated in the next update.
        public void SetState (State state)
        {
            // Only the last state set before the next Update takes effect; earlier ones are
            // dropped.
            nextState = state;
        }

        // Gets the state currently playing
        public State GetState ()
        {
            return currentState;
        }

        // Overridden update, which takes care of the state updates.
        public override void Update (GameTime gameTime)
        {
            //If there's a nextState, the current state should be invalid and the new state begin running
            if (nextState != null)
            {
                //If there's a current state to remove, remove it
                if (currentState != null && currentState.Loaded)
                {
                    currentState.Unload(content);
                    currentState.Loaded = false;
                }
                //Switch to nextState
                currentState = nextState;
                nextState = null;

                //Initialize the state if it hasn't been already
                if (currentState != null && !currentState.Loaded)
                {
                    // Parent must be set before Load, since states reach Save and Input through
                    // it.
                    currentState.Parent = this;
                    currentState.Load(content);
                    currentState.Loaded = true;
                }
            }

            //Update the current state if there is any
            if (currentState != null)
            {
                // A newly switched-in state gets its first Update in the same frame it was loaded.
                currentState.Update(gameTime);
            }

            base.Update (gameTime);
        }

        // Overridden drawing, which takes care of the state drawing.
        public override void Draw (GameTime gameTime)
        {
            //Draw the active state, if there is one
            if (currentState != null)
            {
                currentState.Draw(gameTime, spriteBatch);
            }

            base.Draw (gameTime);
        }
        #endregion
    }
}
