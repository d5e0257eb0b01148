/*
 * Player progress that the save manager serialises to XML; XmlSerializer writes and reads its
 * public fields. Per-level flags are stored in arrays of LevelCount entries. CompletionPercentage
 * turns levels, the glove and the collected flags into a whole percentage.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace cog
{
    public class SavedData
    {
        public bool[] UnlockDLFrags = new bool[LevelCount];
        public bool[] UnlockHearts = new bool[LevelCount];
        public bool[] UnlockCrests = new bool[LevelCount];
        public bool[] UnlockMedals = new bool[LevelCount];
        public bool[] UnlockGlenn = new bool[4];

        /// <summary>
        /// Const, so the array initialisers above may use it.
        /// </summary>
        public const int LevelCount = 30;

        public int LevelsUnlocked;
        public int PlayerXP;
        public int PlayerHealth;
        public int PlayerMagic;
        public int HealthPotions;
        public int ManaPotions;
        public int Bombs;
        public bool HasGlove;
        
        /// <summary>
        /// Divides the points earned by the points available and floors the percentage. Available
        /// points are 10 for each of 29 levels, 4 for the glove and a fixed 108 for items, 402 in
        /// all. E.g. 5 levels, the glove and 3 set flags give 50 + 4 + 6 = 60, and 60 / 402 × 100 =
        /// 14.9, which is returned as 14.
        /// </summary>
        public int CompletionPercentage()
        {
            int total = 0, current = 0;

            // 10% per level
            total += 10 * (LevelCount - 1);
            current += 10 * LevelsUnlocked;

            // glove
            if (HasGlove)
                current += 4;
            total += 4;

            // 2% per item
            int _2pc = 2 * 3 * 10 + 2 * 20 + 2 * 4;
            total += _2pc;

            // Each set flag in any of the five arrays adds 2, whatever that array's length.
            foreach (bool b in UnlockDLFrags)
            {
                if (b)
                    current += 2;
            }
            foreach (bool b in UnlockHearts)
            {
                if (b)
                    current += 2;
            }
            foreach (bool b in UnlockCrests)
            {
                if (b)
                    current += 2;
            }
            foreach (bool b in UnlockMedals)
            {
                if (b)
                    current += 2;
            }
            foreach (bool b in UnlockGlenn)
            {
                if (b)
                    current += 2;
            }

            return (int)Math.Floor((float)current / (float)total * 100);
        }
    }
}
