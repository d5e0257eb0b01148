/*
 * A trap enemy that shuttles between exactly two path points, moving fast on its stomping leg and
 * slower on the return leg. Update tracks progress along the current leg in position and carries
 * any overshoot into the next leg. On reaching a point it pauses (0.3 seconds after a stomp,
 * maxWaitTime after a return) before stomping flips. It hurts the player whenever their boxes
 * overlap, and it picks a drop or look animation from its state and from which side the player is
 * on.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace cog.Gameplay.Enemy
{
    class Stomper : Entity
    {
        private float speed = 230.0f;
        private float stompSpeed = 840.0f;
        private const float maxWaitTime = 1.5f;
        private const int damage = 25;

        /// <summary>
        /// Index of the leg's start point; the leg ends at the next point, wrapping round to the
        /// first.
        /// </summary>
        private int pathnode;
        /// <summary>
        /// Pixels travelled along the current leg; distance is the leg's length, with -1 meaning it
        /// has not been measured yet.
        /// </summary>
        private float position;
        private float distance = -1;
        private float waitTime;

        public bool stomping;
        private bool initialized;

        public Vector2 LastPosition;

        public Stomper(States.PlayState Play)
            : base(Play)
        {
            DespawnsOffScreen = false;
            Sprite = Play.LoadSprite("animations\\game\\trap_stomper");
            Sprite.PlayNew(Animation, "idle", false);
            stomping = true;
            boundingBox = new Rectangle(0, 0, 128, 128);
            Immortal = true;
        }

        private float PointDistance(Point x, Point y)
        {
            return (float)Math.Sqrt((y.X - x.X) * (y.X - x.X) + (y.Y - x.Y) * (y.Y - x.Y));
        }

        private Point PointLerp(Point x, Point y, float amt)
        {
            Point ret = y;
            ret.X -= x.X;
            ret.Y -= x.Y;
            ret.X = (int)(ret.X * amt);
            ret.Y = (int)(ret.Y * amt);
            ret.X += x.X;
            ret.Y += x.Y;
            return ret;
        }

        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            Point pathPoint1 = Path[pathnode];
            Point pathPoint2;
            if (pathnode + 1 >= Path.Count)
                pathPoint2 = Path[0];
            else
                pathPoint2 = Path[pathnode + 1];

            if (!initialized)
            {
                if (Path.Count != 2)
                    throw new Exception("HEY GUYS THIS THWOMP DOES NOT HAVE EXACTLY TWO PATH NODES");

                // Screen Y grows downward, so when the first point lies below the second, the
                // first leg rises and is the return leg.
                if (Path[0].Y > Path[1].Y)
                    stomping = false;

                initialized = true;
            }

            float moveDist = 0.0f;
            // While paused, moveDist stays zero; stomping flips on the frame the pause runs out,
            // and motion starts on the next frame.
            if (waitTime > 0)
            {
                waitTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (waitTime <= 0)
                    stomping = !stomping;
            }
            else if (stomping)
                moveDist = stompSpeed;
            else
                moveDist = speed;
            moveDist *= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (distance < 0)
                distance = PointDistance(pathPoint1, pathPoint2);

            position += moveDist;
            // Crossing the end of a leg starts the pause for that leg and moves on to the next
            // leg, keeping the overshoot in position.
            while (position > distance)
            {
                if (stomping)
                    waitTime = 0.3f;
                else
                    waitTime = maxWaitTime;
                position -= distance;
                pathnode++;
                if (pathnode >= Path.Count)
                    pathnode = 0;
                pathPoint1 = Path[pathnode];
                if (pathnode + 1 >= Path.Count)
                    pathPoint2 = Path[0];
                else
                    pathPoint2 = Path[pathnode + 1];
                distance = PointDistance(pathPoint1, pathPoint2);
            }
            // Any overshoot is discarded while pausing, so the trap rests exactly on the point it
            // reached.
            if (waitTime > 0)
                position = 0;

            // E.g. a 200-pixel leg with position 50 puts the trap a quarter of the way along;
            // PointLerp truncates the scaled offset to whole pixels.
            Point newLocation = PointLerp(pathPoint1, pathPoint2, position / distance);
            LastPosition = Position;
            Position.X = newLocation.X;
            Position.Y = newLocation.Y;

            // damage player
            if (Collision.rectangleOffsetTest(boundingBox, Position, Play.player.GetBoundingBox(), Play.player.Position))
                Play.player.Hurt(damage);

            if (stomping)
                Sprite.PlayNew(Animation, "drop", false);
            else
            {
                // 64 is half the 128-pixel box, so this compares the player's X with the trap's
                // horizontal centre.
                if (Play.player.Position.X < Position.X + 64.0f)
                    Sprite.PlayNew(Animation, "lookl", false);
                else
                    Sprite.PlayNew(Animation, "lookr", false);
            }

            base.Update(gameTime, colLayer);
        }
    }
}
