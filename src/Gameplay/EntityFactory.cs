/*
 * Turns a class-name string from level data into a ready gameplay entity: an enemy, a pickup, a
 * moving platform, a door, a lever or an exit. CreateEnemy switches on the name, builds the
 * matching type with the PlayState, sets its position, sets Flipped from Facing for creatures
 * only, and then attaches the property dictionary. An unrecognised name returns null.
 * ShouldCreateOffscreen answers, for a class name, whether it belongs to a small set of classes to
 * create even when off screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using cog;
using cog.Gameplay.Enemy;
using cog.Gameplay.Environment;
using cog.States;

namespace cog.Gameplay
{
    static class EntityFactory
    {
        /// <summary>
        /// Shared generator, used only to pick the Ghoul variant.
        /// </summary>
        private static Random rand = new Random();

        public static Entity CreateEnemy(PlayState Play, Dictionary<string, string> Properties, string EnemyClass, Vector2 Position, bool Facing)
        {
            // Stays null when EnemyClass matches no case, so the caller receives null and no
            // properties are attached.
            Entity Mob = null;

            switch (EnemyClass)
            {
                case "Goozt":
                    Mob = new Goozt(Play, "mob_goozt");
                    Mob.Position = Position;
                    // Only creature cases copy Facing into Flipped; items, platforms, doors,
                    // levers and the exit keep their default orientation.
                    Mob.Flipped = Facing;
                    break;
                case "Zombie":
                    // Next(1, 3) excludes its upper bound, so the name suffix is "_1" or "_2".
                    Mob = new Ghoul(Play, "_" + rand.Next(1, 3));
                    Mob.Position = Position;
                    Mob.Flipped = Facing;
                    break;

                case "Leecher":
                    Mob = new Leecher(Play, "mob_leecher");
                    Mob.Position = Position;
                    Mob.Flipped = Facing;
                    break;
                case "Skelves":
                    Mob = new Skelves(Play, "mob_skelves");
                    Mob.Position = Position;
                    Mob.Flipped = Facing;
                    break;
                case "Stomper":
                    Mob = new Stomper(Play);
                    Mob.Position = Position;
                    Mob.Flipped = Facing;
                    break;
                case "Petey":
                    Mob = new Petey(Play);
                    Mob.Position = Position;
                    Mob.Flipped = Facing;
                    break;
                case "ItemDL":
                    Mob = new ItemDarkenedLight(Play);
                    Mob.Position = Position;
                    break;
                case "ItemMedal":
                    Mob = new ItemMedal(Play);
                    Mob.Position = Position;
                    break;
                case "ItemHeart":
                    Mob = new ItemHeart(Play);
                    Mob.Position = Position;
                    break;
                case "ItemCrest":
                    Mob = new ItemCrest(Play);
                    Mob.Position = Position;
                    break;
                case "ItemGlenn":
                    // Variant index by level: 7 gives 0, 14 gives 3, 18 gives 2 and any other
                    // level gives 1, e.g. levelNumber 10 gives 1.
                    int i = 0;
                    if (Play.levelNumber == 7) i = 0;
                    else if (Play.levelNumber == 14) i = 3;
                    else if (Play.levelNumber == 18) i = 2;
                    else i = 1;
                    Mob = new ItemGlenn(Play, i);
                    Mob.Position = Position;
                    break;
                // The digit in the class name selects the platform theme: 0 gravezone, 1 factory,
                // 2 ice, 3 lava, 4 dungeon.
                case "MovingPlatform0":
                    Mob = new MovingPlatform(Play, "gravezone");
                    Mob.Position = Position;
                    break;
                case "MovingPlatform1":
                    Mob = new MovingPlatform(Play, "factory");
                    Mob.Position = Position;
                    break;
                case "MovingPlatform2":
                    Mob = new MovingPlatform(Play, "ice");
                    Mob.Position = Position;
                    break;
                case "MovingPlatform3":
                    Mob = new MovingPlatform(Play, "lava");
                    Mob.Position = Position;
                    break;
                case "MovingPlatform4":
                    Mob = new MovingPlatform(Play, "dungeon");
                    Mob.Position = Position;
                    break;
                case "Door":
                    Mob = new Door(Play);
                    Mob.Position = Position;
                    break;
                // Needs a "channel" property holding an integer; a missing key throws
                // KeyNotFoundException and non-numeric text throws FormatException. A Lever with
                // the same channel opens and closes this door.
                case "MoveDoor":
                    Mob = new MoveDoor(Play);
                    Mob.Position = Position;
                    ((MoveDoor)Mob).Channel = int.Parse(Properties["channel"]);
                    break;
                // Same "channel" requirement as MoveDoor; this value decides which MoveDoors the
                // lever drives.
                case "Lever":
                    Mob = new Lever(Play);
                    Mob.Position = Position;
                    ((Lever)Mob).Channel = int.Parse(Properties["channel"]);
                    break;
                case "Exit":
                    Mob = new ExitBlock(Play);
                    Mob.Position = Position;
                    break;
            }

            // Assigned after construction, so the constructors above run without access to the
            // properties.
            if (Mob != null)
                Mob.Properties = Properties;

            return Mob;
        }

        /// <summary>
        /// True only for MovingPlatform0, MoveDoor, Lever and Stomper; MovingPlatform1 to 4 and
        /// every other class give false.
        /// </summary>
        public static bool ShouldCreateOffscreen(string Class)
        {
            return Class == "MovingPlatform0" || Class == "MoveDoor" || Class == "Lever" || Class == "Stomper";
        }
    }
}
