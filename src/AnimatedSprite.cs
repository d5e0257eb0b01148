/*
 * Loads sprite-sheet animations from a text description and plays them back. Load reads a texture
 * asset name, then repeated blocks of an animation name, a frame count and four lines per frame;
 * nextString drops '#' comments and blank lines along the way. An AnimatedSprite holds only the
 * loaded data, while each user keeps its own AnimationInstance, which PlayNew resets, Update
 * advances by elapsed time and Draw reads to choose the source rectangle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Microsoft.Xna.Framework;
namespace cog
{
    /// <summary>
    /// One frame: Rect is the source area on the texture, and Origin is the point within the frame
    /// that lands on the draw position. Rotation is in radians, converted from degrees at load.
    /// FrameLength is in seconds, and zero holds the frame indefinitely.
    /// </summary>
    struct AnimatedFrame
    {
        public Rectangle Rect;
        public Point Origin;
        public float Rotation;
        public double FrameLength;
    }

    struct Animation
    {
        public string Name;
        public AnimatedFrame[] Frames;
    }
    /// <summary>
    /// Playback position kept apart from AnimatedSprite, so several users can play one loaded
    /// sprite at different points.
    /// </summary>
    internal class AnimationInstance
    {
        public int Animation; //index for sprites[]
        public int Frame; //frame for the current animation
        public double TimePlayed; //time its been playing in the current frame
    }
    class AnimatedSprite
    {
        #region Definition
        public Texture2D texture;
        public Animation[] animations;
        #endregion
        #region Loading
        public AnimatedSprite()
        {
        }
        public AnimatedSprite(ContentManager Content, string path)
        {
            using (StreamReader reader = new StreamReader(CogGame.NormPath("Content\\" + path + ".txt")))
                Load(Content, reader.ReadToEnd());
        }
        /// <summary>
        /// Returns the next meaningful line and advances i past it. Text after '#' is dropped,
        /// whitespace is trimmed and empty results are skipped. It returns null once data runs out.
        /// </summary>
        private string nextString(string[] data, ref int i)
        {
            for (; ; )
            {
                if (i >= data.Length) return null;
                string s = data[i++];
                int r = s.IndexOf('#');
                if (r != -1)
                    s = s.Substring(0, r);
                s = s.Trim();
                if (s.Length > 0)
                    return s;
            }
        }
        /// <summary>
        /// Reads four lines: "x y width height" for Rect, "x y" for Origin, rotation in degrees,
        /// and length in seconds. The fields are split on single spaces, and the decimals are
        /// parsed with invariant culture.
        /// </summary>
        private AnimatedFrame loadFrame(string[] data, ref int index)
        {
            AnimatedFrame frame = new AnimatedFrame();
            string strFrect = nextString(data, ref index);
            string strOrigin = nextString(data, ref index);
            string rot = nextString(data, ref index);
            string strLen = nextString(data, ref index);
            string[] split = strFrect.Split(' ');
            string[] splitOrigin = strOrigin.Split(' ');
            frame.Rect = new Rectangle(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]));
            frame.Origin = new Point(int.Parse(splitOrigin[0]), int.Parse(splitOrigin[1]));
            frame.Rotation = MathHelper.ToRadians(float.Parse(rot, CultureInfo.InvariantCulture));
            frame.FrameLength = float.Parse(strLen, CultureInfo.InvariantCulture);
            return frame;
        }
        /// <summary>
        /// Returns false only when no name line is left, which ends Load's loop. After a name, a
        /// frame-count line and that many four-line frame blocks must follow.
        /// </summary>
        private bool loadAnimation(string[] data, ref int index, out Animation anim)
        {
            anim = new Animation();
            string name = nextString(data, ref index);
            if (name == null) return false;
            anim.Name = name;
            List<AnimatedFrame> frames = new List<AnimatedFrame>();
            int count = int.Parse(nextString(data, ref index));
            while (count-- > 0)
                frames.Add(loadFrame(data, ref index));
            anim.Frames = frames.ToArray();
            return true;
        }
        public void Load(ContentManager Content, string data)
        {
            List<Animation> list = new List<Animation>();
            string[] sprites = data.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            int index = 0;
            string texturePath = nextString(sprites, ref index);
            texture = Content.Load<Texture2D>(texturePath);
            Animation anim;
            while (loadAnimation(sprites, ref index, out anim))
                list.Add(anim);
            animations = list.ToArray();
        }
        #endregion
        #region Playing
        /// <summary>
        /// Matches names case-insensitively. Unless ForceNew is set, asking for the animation
        /// already playing returns early, so it keeps its frame and time. If no name matches, the
        /// index is left as it is, but frame and time are still reset to zero.
        /// </summary>
        public void PlayNew(AnimationInstance instance, string Animation, bool ForceNew = false)
        {
            for (int i = 0; i < animations.Length; i++)
            {
                if (animations[i].Name.ToLower() == Animation.ToLower())
                {
                    if (!ForceNew && instance.Animation == i) return;
                    instance.Animation = i;
                }
            }
            instance.Frame = 0;
            instance.TimePlayed = 0;
        }
        /// <summary>
        /// Adds the elapsed seconds, then steps through as many frames as that time covers,
        /// carrying the remainder and wrapping to frame 0. With 0.1 s frames and 0.25 s
        /// accumulated, it advances two frames and keeps 0.05 s. A zero-length frame stops
        /// advancing and clears the time.
        /// </summary>
        public void Update(GameTime gameTime, AnimationInstance instance)
        {
            instance.TimePlayed += gameTime.ElapsedGameTime.TotalSeconds;
            Animation anim = animations[instance.Animation];
            AnimatedFrame frame = anim.Frames[instance.Frame];
            double time = frame.FrameLength;
            if (time == 0)
            {
                instance.TimePlayed = 0;
                return;
            }
            while (instance.TimePlayed >= time)
            {
                instance.TimePlayed -= time;
                instance.Frame++;
                if (instance.Frame >= anim.Frames.Length) instance.Frame = 0;
                anim = animations[instance.Animation];
                frame = anim.Frames[instance.Frame];
                time = frame.FrameLength;
                if (time == 0)
                {
                    instance.TimePlayed = 0;
                    return;
                }
            }
        }

		/// <summary>
		/// Shifts the position by -Origin and then by half the frame size. The half-size origin
		/// given to SpriteBatch centres the rotation and moves the drawn frame back by that same
		/// half. The net effect puts the frame's Origin point at offset, drawn unscaled.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, AnimationInstance instance, Vector2 offset, bool flipped = false)
		{
			Animation anim = animations[instance.Animation];
			AnimatedFrame frame = anim.Frames[instance.Frame];

			offset.X = offset.X - frame.Origin.X;
			offset.Y = offset.Y - frame.Origin.Y;

			Vector2 origin = new Vector2(frame.Rect.Width / 2f, frame.Rect.Height / 2f);

			offset.X += origin.X;
			offset.Y += origin.Y;

			Rectangle dest = new Rectangle((int)offset.X, (int)offset.Y, frame.Rect.Width, frame.Rect.Height);

			spriteBatch.Draw(texture, dest, frame.Rect, Color.White, frame.Rotation, origin, flipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
		}
        #endregion
    }

}
