/*
 * Declares the kinds of level pickups and the bit flags that describe tile collision.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using cog.Gameplay.Environment;

namespace cog
{
    enum LevelItems { DarkenedLight, HeroMedal, CrimsonHeart, FamilyCrest, Glenn }
}

namespace cog.Gameplay
{
    /// <summary>
    /// Powers of two, so flags combine with bitwise OR, e.g. Top | Hurts = 17.
    /// </summary>
    enum CollisionData { Top = 1, Left = 2, Right = 4, Bottom = 8, Hurts = 16 }
}
