using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using cog.States;

namespace cog.Gameplay.Environment
{
    class MovingPlatform : Entity
    {
        int pathnode = 0;
        float position = 0;
        public Vector2 LastPosition;
        float speed = 230f;
        /// <summary>
        /// A negative value means the segment length has not been computed yet; it is computed on
        /// the first Update.
        /// </summary>
        float distance = -1f;
        public MovingPlatform(PlayState Play, string Type)
            : base(Play)
        {
            DespawnsOffScreen = false;
            Sprite = Play.LoadSprite("animations\\game\\platform");
            Sprite.PlayNew(Animation, Type, false);
            Immortal = true;
        }

        // distance between 2 points
        float PointDistance(Point x, Point y)
        {
            return (float)Math.Sqrt((y.X - x.X) * (y.X - x.X) + (y.Y - x.Y) * (y.Y - x.Y));
        }

        // lerp between 2 points
        Point PointLerp(Point x, Point y, float amt)
        {
            Point p = y;
            p.X -= x.X;
            p.Y -= x.Y;
            p.X = (int)(p.X * amt);
            p.Y = (int)(p.Y * amt);
            p.X += x.X;
            p.Y += x.Y;
            return p;
        }
        
        public override void Update(GameTime gameTime, LevelLayer colLayer)
        {
            // so if we dont have a path we dont move
            if (Path == null)
            {
                LastPosition = Position;
                return;
            }
            // The path is a closed loop: after the last node it returns to node 0.
            Point one = Path[pathnode], two;
            if (pathnode + 1 >= Path.Count)
                two = Path[0];
            else
                two = Path[pathnode + 1];
            float delta = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            // find the distance once
            if (distance < 0f)
                distance = PointDistance(one, two);

            // go forward
            position += delta;
            // A large step can cross several segments, so the loop carries the leftover distance
            // into each following segment. Zero-length segments are passed over; a path whose
            // points are all the same stops the loop once it is back at its first node.
            int startnode = pathnode;
            while (position > distance)
            {
                // if we're past the end
                // take the overflow
                // go to next node :D
                position -= distance;
                pathnode++;
                if (pathnode >= Path.Count)
                {
                    pathnode = 0;
                }
                
                // recalculate points and distance
                one = Path[pathnode];
                if (pathnode + 1 >= Path.Count)
                    two = Path[0];
                else
                    two = Path[pathnode + 1];
                distance = PointDistance(one, two);
                if (pathnode == startnode && distance == 0)
                    break;
            }
            
            // determine our position from the percentage that we are towards the end
            Point newLocation = PointLerp(one, two, position / distance);
            // LastPosition holds the previous frame position, so the movement of this frame can be
            // worked out from it.
            LastPosition = Position;
            Position.X = newLocation.X;
            Position.Y = newLocation.Y;
            base.Update(gameTime, colLayer);
        }
    }
}
