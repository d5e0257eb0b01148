using Microsoft.Xna.Framework;

namespace cog
{
    struct AnimatedFrame
    {
        public Rectangle Rect;
        public Point Origin;
        public float Rotation;
        /// <summary>
        /// Display time of this frame, in the same units as the sprite timer.
        /// </summary>
        public double FrameLength;
    }

    struct Animation
    {
        public string Name;
        public AnimatedFrame[] Frames;
    }
}
