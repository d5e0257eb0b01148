/*
 * Tile and box collision for the level. Initialize reads a text table of per-tile flags into a
 * shared array indexed by tile id, and the tile tests look up the ids that a LevelLayer stores for
 * each map cell. Initialize must run before any tile test, since those tests index that array.
 * TryMove is the main entry for moving a box: it advances in shrinking steps and asks the
 * tile-and-entity CollisionTest at each step, which falls back to the entity-only test. The
 * rectangle helpers place boxes at their positions, truncating offsets to whole pixels, and
 * compare them with inclusive edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace cog.Gameplay
{
    static class Collision
    {
        public const int TileWidth = 64;//This is the size of ONE tile.
        public const int TileHeight = 64;//This is the size of ONE tile.

        /// <summary>
        /// Indexed by the tile id stored in LevelLayer.Tiles; each entry is a set of CollisionData
        /// flags, zero for tiles the data file never reaches.
        /// </summary>
        private static CollisionData[] Tiles;//The information for each individual tile. One tile for every block on the whole tileset.
        public static int tilesetWidth, tilesetHeight;//how wide and tall the tileset is.

        public static void Initialize(int tilesetWidth, int tilesetHeight)
        {
            // Sized from the pixel dimensions passed in, before they are turned into tile counts
            // below.
            Tiles = new CollisionData[tilesetWidth * tilesetHeight];
            // From here on the parameters hold tile counts; e.g. a 1024 by 512 pixel tileset gives
            // 16 by 8 tiles.
            tilesetWidth /= TileWidth;
            tilesetHeight /= TileHeight;
            Collision.tilesetWidth = tilesetWidth;
            Collision.tilesetHeight = tilesetHeight;

            string[] dataLines;
            using (System.IO.StreamReader reader = new System.IO.StreamReader(CogGame.NormPath(@"Content\data\tile_collision.txt")))
            {
                // Every whitespace-separated token is one entry, read in row-major order; line
                // breaks carry no meaning of their own.
                dataLines = reader.ReadToEnd().Split(new char[] {' ', '\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            }

            int datapos = 0;

            for (int j = 0; j < tilesetHeight; j++)
            {
                for (int i = 0; i < tilesetWidth; i++)
                {
                    // When the tokens run out, setting j past the end and breaking leaves both
                    // loops; the remaining tiles keep zero flags.
                    if (datapos >= dataLines.Length)
                    {
                        j = tilesetHeight;
                        break;
                    }
                    int tilePos = i + j * tilesetWidth;
                    string code = dataLines[datapos++];
                    // A token starting with '#' still uses up this tile slot, since continue moves
                    // on to the next column.
                    if (code[0] == '#')
                    {
                        // #nextrow ends the current row early; the rest of that row stays zero and
                        // reading resumes at column zero of the next row.
                        if (code == "#nextrow")
                            break;
                        continue;
                    }

                    CollisionData data = (CollisionData)0;
                    // Letters combine, so a token like "tlh" gives Top, Left and Hurts; unknown
                    // letters are ignored, so a token with none of b, l, t, r, h yields an empty
                    // set.
                    foreach (char c in code)
                    {
                        switch (c)
                        {
                            case 'b': data |= CollisionData.Bottom; break;
                            case 'l': data |= CollisionData.Left; break;
                            case 't': data |= CollisionData.Top; break;
                            case 'r': data |= CollisionData.Right; break;
                            case 'h': data |= CollisionData.Hurts; break;
                        }
                    }
                    
                    Tiles[tilePos] = data;
                }
            }
        }

        /// <summary>
        /// Offsets are cast to int, truncating fractions toward zero, before the boxes are moved
        /// into place.
        /// </summary>
        public static Rectangle RectangleIntersection(Rectangle r1, Vector2 p1, Rectangle r2, Vector2 p2)
        {
            r1.X += (int)p1.X;
            r1.Y += (int)p1.Y;
            r2.X += (int)p2.X;
            r2.Y += (int)p2.Y;
            return RectangleIntersection(r1, r2);
        }

        /// <summary>
        /// Builds the overlap from the larger left/top and the smaller right/bottom; e.g.
        /// (0,0,10,10) and (5,5,10,10) give (5,5,5,5). When the boxes do not overlap, the width or
        /// height comes out zero or negative, so callers must check for that.
        /// </summary>
        public static Rectangle RectangleIntersection(Rectangle r1, Rectangle r2)
        {
            int x = Math.Max(r1.X, r2.X), y = Math.Max(r1.Y, r2.Y);
            return new Rectangle(x, y, Math.Min(r1.Right, r2.Right) - x, Math.Min(r1.Bottom, r2.Bottom) - y);
        }

        public static bool CollisionTest(Point Point, Vector2 Offset, LevelLayer Layer, CollisionData HitTest)
        {
            // Rounds down, so points left of or above the map give negative tiles and no collision.
            int x = (int)Math.Floor((Point.X + Offset.X) / TileWidth), y = (int)Math.Floor((Point.Y + Offset.Y) / TileHeight);
            // Cells past the right or bottom edge are likewise treated as empty.
            if (x < 0 || y < 0)
                return false;
            if (x >= Layer.Width || y >= Layer.Height)
                return false;

            // Tiles maps the cell's tile id to its flags; any bit shared with HitTest counts as a
            // hit.
            return (Tiles[Layer.Tiles[x + y * Layer.Width]] & HitTest) != 0;
        }

        /// <summary>
        /// Returns true at the first solid entity whose box, placed at its Position, overlaps the
        /// moved box; a null list means there are no entities to hit.
        /// </summary>
        public static bool CollisionTest(Rectangle BoundingBox, Vector2 Offset, List<Entity> solidEnts)
        {
            if (solidEnts == null)
                return false;
            foreach (Entity ent in solidEnts)
                if (rectangleOffsetTest(BoundingBox, Offset, ent.GetBoundingBox(), ent.Position))
                    return true;
            return false;
        }

        /// <summary>
        /// Tests a box moved to Offset against the layer's tiles and then against solid entities.
        /// OriginalPos is where the box is now. Cells it already covers there are checked only for
        /// Hurts, never for HitTest, so a box already inside a solid tile can still move out. Hurt
        /// is true only when such a cell hurts and the moved box overlaps it.
        /// </summary>
        public static bool CollisionTest(Rectangle BoundingBox, Vector2 Offset, LevelLayer Layer, Vector2 OriginalPos, CollisionData HitTest, List<Entity> solidEnts, out bool Hurt)
        {
            bool Hit = false;
            Rectangle testBBox = BoundingBox, realBBox = BoundingBox;
            Rectangle tileBBox = new Rectangle(0, 0, TileWidth, TileHeight);

            testBBox.X += (int)Offset.X;
            testBBox.Y += (int)Offset.Y;
            realBBox.X += (int)OriginalPos.X;
            realBBox.Y += (int)OriginalPos.Y;

            Hurt = false;

            // Integer division truncates toward zero, so a box edge at -10 gives cell 0 rather
            // than -1; the clamping below then keeps the loop inside the layer.
            int boundLeft = testBBox.X / TileWidth, boundTop = testBBox.Y / TileHeight;
            int boundRight = testBBox.Right / TileWidth, boundBottom = testBBox.Bottom / TileHeight;

            int origLeft = realBBox.X / TileWidth, origTop = realBBox.Y / TileHeight;
            int origRight = realBBox.Right / TileWidth, origBottom = realBBox.Bottom / TileHeight;

            // If the whole box lies past the right or bottom edge, or (next check) past the left
            // or top, there is nothing to hit.
            if (boundLeft >= Layer.Width || boundTop >= Layer.Height)
                return false;
            if (boundRight < 0 || boundBottom < 0)
                return false;
            if (boundRight >= Layer.Width)
                boundRight = Layer.Width - 1;
            if (boundBottom >= Layer.Height)
                boundBottom = Layer.Height - 1;
            if (boundLeft < 0)
                boundLeft = 0;
            if (boundTop < 0)
                boundTop = 0;

            for (int x = boundLeft; x <= boundRight; x++)
            {
                for (int y = boundTop; y <= boundBottom; y++)
                {
                    int map = Layer.Tiles[x + y * Layer.Width];

                    tileBBox.X = x * TileWidth;
                    tileBBox.Y = y * TileHeight;

                    // This cell was already under the box before the move.
                    if (x >= origLeft && x <= origRight && y >= origTop && y <= origBottom)
                    {
                        if (((Tiles[map] & CollisionData.Hurts) != 0) && rectangleTest(testBBox, tileBBox))
                            Hurt = true;
                        continue;
                    }

                    if (((Tiles[map] & HitTest) != 0) && rectangleTest(testBBox, tileBBox))
                        Hit = true;
                }
            }

            // Entities are consulted only when no tile blocked the move.
            if (!Hit)
            {
                Hit = CollisionTest(BoundingBox, Offset, solidEnts);
            }

            return Hit;
        }

        public static bool rectangleOffsetTest(Rectangle rect, Vector2 off, Rectangle rect2, Vector2 off2)
        {
            rect.X += (int)off.X;
            rect.Y += (int)off.Y;
            rect2.X += (int)off2.X;
            rect2.Y += (int)off2.Y;

            return rectangleTest(rect, rect2);
        }

        /// <summary>
        /// Edges are inclusive, so boxes that merely touch count as overlapping; with 64-pixel
        /// tiles, a box spanning X 0 to 64 overlaps the tile that starts at 64.
        /// </summary>
        public static bool rectangleTest(Rectangle rect, Rectangle rect2)
        {
            if (rect.Left > rect2.Right)
                return false;
            if (rect.Right < rect2.Left)
                return false;
            if (rect.Top > rect2.Bottom)
                return false;
            if (rect.Bottom < rect2.Top)
                return false;
            return true;
        }

        /// <summary>
        /// Moves the box by Movement from Offset and returns the furthest offset reached. Each pass
        /// tries up to cut pixels on X and then on Y, and each axis is tested only against the tile
        /// side it moves into (Right/Left, Bottom/Top). If neither axis advances, cut halves (32,
        /// 16, 8, 4, 2, 1) and the loop stops after a failed pass at 1; any movement left then is
        /// dropped. E.g. a Movement.X of 40 tries 32, then the remaining 8.
        /// </summary>
        public static Vector2 TryMove(Rectangle BoundingBox, Vector2 Offset, Vector2 Movement, LevelLayer Layer, List<Entity> solidEnts, out bool Hurt)
        {
            Vector2 newOffset = Offset;
            int cut = 32;

            // Each CollisionTest call overwrites Hurt, so the value returned reflects only the
            // last test made.
            Hurt = false;

            while (Movement.X != 0 || Movement.Y != 0)
            {
                bool Changed = false;
                Vector2 deltaMove = Vector2.Zero;

                if (Movement.X != 0)
                {
                    if (Math.Abs(Movement.X) < cut)
                        deltaMove.X = Movement.X;
                    else
                        if (Movement.X < 0)
                            deltaMove.X = -cut;
                        else
                            deltaMove.X = cut;

                    if (!CollisionTest(BoundingBox, newOffset + deltaMove, Layer, newOffset, (deltaMove.X > 0) ? CollisionData.Right : CollisionData.Left, solidEnts, out Hurt))
                    {
                        Changed = true;
                        newOffset += deltaMove;
                        Movement -= deltaMove;
                    }
                }
                // Cleared so that the Y test below checks only the vertical step from the position
                // just reached.
                deltaMove.X = 0;

                if (Movement.Y != 0)
                {
                    if (Math.Abs(Movement.Y) < cut)
                        deltaMove.Y = Movement.Y;
                    else
                        if (Movement.Y < 0)
                            deltaMove.Y = -cut;
                        else
                            deltaMove.Y = cut;

                    if (!CollisionTest(BoundingBox, newOffset + deltaMove, Layer, newOffset, (deltaMove.Y > 0) ? CollisionData.Bottom : CollisionData.Top, solidEnts, out Hurt))
                    {
                        Changed = true;
                        newOffset += deltaMove;
                        Movement -= deltaMove;
                    }
                }

                if (!Changed)
                {
                    if (cut == 1)
                        break;
                    // Once halved, cut stays at the smaller size for the rest of this call.
                    cut /= 2;
                }
            }
            return newOffset;
        }
    }
}
