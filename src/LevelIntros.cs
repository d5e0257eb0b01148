using System;
using System.IO;

namespace cog
{
    /// <summary>
    /// Title, intro text and the five collectable flags (light, medal, heart, crest, Glenn) of
    /// every stage, read from level_intros.txt: one block a stage, blocks apart by a blank line;
    /// the stage index, the title, the five flags as 0 or 1, then the intro's lines.
    /// </summary>
    static class LevelIntros
    {
        public static string[] Titles;
        public static string[] Intros;
        public static bool[] Collectables;

        public static void Init()
        {
            Titles = new string[SavedData.LevelCount];
            Intros = new string[SavedData.LevelCount];
            Collectables = new bool[SavedData.LevelCount * 5];
            for (int i = 0; i < SavedData.LevelCount; i++)
                Titles[i] = Intros[i] = "";

            string text;
            using (StreamReader reader = new StreamReader(CogGame.NormPath(@"Content\data\level_intros.txt")))
                text = reader.ReadToEnd().Replace("\r", "");

            foreach (string block in text.Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] lines = block.Trim('\n').Split('\n');
                int stage = int.Parse(lines[0]);
                Titles[stage] = lines[1];
                string[] flags = lines[2].Split(' ');
                for (int i = 0; i < 5; i++)
                    Collectables[stage * 5 + i] = flags[i] == "1";
                Intros[stage] = string.Join("\n", lines, 3, lines.Length - 3);
            }
        }
    }
}
