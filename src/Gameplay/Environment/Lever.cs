/*
 * A lever entity that toggles when the player hits it and drives every MoveDoor on its channel.
 * Hurt flips Activated, starts a half-second cooldown, and sets each matching door open and
 * non-solid, or closed and solid. Update counts the cooldown down and shows the "on" or "off"
 * animation to match Activated.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using cog.Gameplay.Environment;
using cog.Gameplay.Enemy;
using cog.States;

namespace cog.Gameplay.Environment
{
    class Lever : Entity
    {
        public Lever(PlayState Play)
            : base(Play)
        {
            boundingBox = new Rectangle(0, 70, 128, 58);
            Sprite = Play.LoadSprite("animations\\game\\lever");
            Sprite.PlayNew(Animation, "off", false);

            // Keeps the lever alive off screen; Lever is also in ShouldCreateOffscreen.
            DespawnsOffScreen = false;
        }

        private const float activationDelayMax = 0.5f;
        public int Channel;
        public bool Activated;
        private float activationDelay;

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            // The cooldown may end slightly below zero; any value of zero or less allows the next
            // toggle.
            if (activationDelay > 0)
                activationDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Activated)
                Sprite.PlayNew(Animation, "on", false);
            else
                Sprite.PlayNew(Animation, "off", false);

            base.Update(gameTime, colLayer);
        }

        public override void Hurt(int Amount)
        {
            // Repeated hits within 0.5 s of a toggle do nothing.
            if (activationDelay > 0)
                return;

            // Only damage flagged as coming from the player toggles the lever.
            if (PlayerHurt)
            {
                Activated = !Activated;
                activationDelay = activationDelayMax;

                // Checks every entity; doors on other channels are left unchanged.
                foreach (Entity E in Play.entities)
                {
                    if (E is MoveDoor)
                    {
                        MoveDoor Door = (MoveDoor)E;
                        if (Door.Channel == Channel)
                        {
                            Door.Open = Activated;
                            Door.Solid = !Activated;
                        }
                    }
                }
            }
        }
    }
}
