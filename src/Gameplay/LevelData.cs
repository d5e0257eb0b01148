/*
 * Holds a parsed level and reads it from Level_map.xml. Load takes the bounds from the root level
 * element, then walks its layer children: a layer named "path" yields point lists, one named
 * "objects" yields sprite records with their properties, and any other name becomes a tile layer
 * filled from a CSV file next to the map. Every sprite and path coordinate is shifted by the
 * minimum bounds, so the level's top-left corner becomes (0, 0) and offsets like these stay in
 * pixels while Width and Height are in tiles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace cog.Gameplay
{
    /// <summary>
    /// Represents length and girth of level, with list of initialized sprites, and collision layers
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// Width and Height count tiles; OffsetX and OffsetY hold the pixel minima that were
        /// subtracted from every coordinate.
        /// </summary>
        public int Width;
        public int Height;
        public int OffsetX;
        public int OffsetY;
        /// <summary>
        /// Only tile layers go here; the path and objects layers fill Paths and Sprites instead.
        /// </summary>
        public List<LevelLayer> Layers;
        public List<LevelSprite> Sprites;
        /// <summary>
        /// One list per path element, in document order, with points already shifted by the
        /// offsets.
        /// </summary>
        public List<List<Point>> Paths;
        public LevelData()
        {
        }
    }
    /// <summary>
    /// Represents a layer of collision
    /// </summary>
    public class LevelLayer
    {
        public string Name;
        /// <summary>
        /// Length is Width * Height, filled in the order the CSV lists its entries.
        /// </summary>
        public short[] Tiles;
        public int Width;
        public int Height;
        public LevelLayer()
        {
        }
    }
    /// <summary>
    /// Represents a level sprite object read from xml
    /// </summary>
    public class LevelSprite
    {
        public string Name;
        public int X;
        public int Y;
        public bool Flipped;
        public bool Spawned;
        /// <summary>
        /// -1 when the sprite element has no pathId attribute.
        /// </summary>
        public int PathId;
        public float SpawnDelay;
        /// <summary>
        /// Keys and values are both lowercased as they are read.
        /// </summary>
        public Dictionary<string, string> Properties;
        public LevelSprite()
        {
        }
    }
    static class LevelLoader
    {
        /// <summary>
        /// Reads a huge line of CSV data out, and it puts that data in data[].
        /// Does not verify data[] is right size.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="CSV"></param>
        static void PopulateCSV(short[] data, string CSV)
        {
            // Commas and line breaks both separate entries, and empty entries are dropped, so
            // "1,2,\r\n3" gives 1, 2, 3; if the CSV has fewer entries than data, the remaining
            // tiles stay 0.
            string[] SplitData = CSV.Split(new char []{',', '\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < SplitData.Length; i++)
                data[i] = short.Parse(SplitData[i]);
        }
        /// <summary>
        /// Takes a path in the Content/ directory, and reads the associated Level_map.xml data
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static LevelData Load(string path)
        {
            LevelData data = new LevelData();
            // path is joined straight onto the file name, so it has to end with a separator for
            // Level_map.xml to be found inside that folder.
            string finalpath = "Content\\" + path;
            XDocument doc;
            using (Stream stream = File.OpenRead(CogGame.NormPath(finalpath + "Level_map.xml")))
                doc = XDocument.Load(stream);
            XElement level = doc.Element("level");
            data.OffsetX = int.Parse(level.Attribute("minx").Value);
            data.OffsetY = int.Parse(level.Attribute("miny").Value);
            // Integer division truncates: with minx -64, maxx 1216 and a tile width of 64, Width
            // is 1280 / 64 = 20.
            data.Width = (int.Parse(level.Attribute("maxx").Value) - data.OffsetX) / Collision.TileWidth;
            data.Height = (int.Parse(level.Attribute("maxy").Value) - data.OffsetY) / Collision.TileHeight;
            data.Layers = new List<LevelLayer>();
            data.Sprites = new List<LevelSprite>();
            data.Paths = new List<List<Point>>();
            foreach (XElement elem in level.Nodes())
            {
                if (elem.Name.ToString().ToLower() == "layer")
                {
                    LevelLayer lyr = new LevelLayer();
                    lyr.Name = elem.Attribute("name").Value;
                    // Layer names are compared case-insensitively, so "Path" and "PATH" both count
                    // as the path layer.
                    if (lyr.Name.ToLower() == "path")
                    {
                        foreach (XElement pathElem in elem.Nodes())
                        {
                            if (pathElem.Name.ToString().ToLower() != "path")
                                throw new Exception("invalid level data");
                            List<Point> points = new List<Point>();
                            // The points sit inside the first child element of each path element.
                            foreach (XElement point in ((XElement)pathElem.Nodes().ElementAt(0)).Nodes())
                            {
                                // Invariant culture makes "12.5" parse the same under any system
                                // locale; the value is truncated to an int before the offset is
                                // removed.
                                points.Add(new Point((int)float.Parse(point.Attribute("x").Value, CultureInfo.InvariantCulture) - data.OffsetX,
                                                     (int)float.Parse(point.Attribute("y").Value, CultureInfo.InvariantCulture) - data.OffsetY));
                            }
                            data.Paths.Add(points);
                        }
                    }
                    else if (lyr.Name.ToLower() == "objects")
                    {
                        foreach (XElement obj in elem.Nodes())
                        {
                            if (obj.Name.ToString().ToLower() != "sprite")
                                throw new Exception("invalid level data");
                            LevelSprite spr = new LevelSprite();

                            spr.Name = obj.Attribute("name").Value;
                            spr.X = (int)float.Parse(obj.Attribute("x").Value, CultureInfo.InvariantCulture) - data.OffsetX;
                            spr.Y = (int)float.Parse(obj.Attribute("y").Value, CultureInfo.InvariantCulture) - data.OffsetY;
                            // bool.Parse accepts "true" or "false" in any case and throws on
                            // anything else, including a missing flip attribute.
                            spr.Flipped = bool.Parse(obj.Attribute("flip").Value);
                            spr.Spawned = false;

                            XAttribute path_name = obj.Attribute("pathId");

                            if (path_name == null)
                                spr.PathId = -1;
                            else
                                spr.PathId = int.Parse(path_name.Value);

                            spr.Properties = new Dictionary<string, string>();

                            foreach (XElement props in obj.Nodes())
                            {
                                if (props.Name.ToString().ToLower() == "properties")
                                {
                                    foreach (XElement prop in props.Nodes())
                                    {
                                        // After lowercasing, two properties such as "Speed" and
                                        // "speed" share a key, and Add throws on the second.
                                        spr.Properties.Add(prop.Attribute("name").Value.ToLower(),
                                                           prop.Attribute("value").Value.ToLower());
                                    }
                                }
                            }
                            data.Sprites.Add(spr);
                        }
                    }
                    else
                    {
                        // The tile layer's first child carries the CSV name; the segment after the
                        // first '/' is read from the level folder, so "maps/ground.csv" becomes
                        // "ground.csv".
                        XElement tileset = (XElement)elem.Nodes().ElementAt(0);
                        // The array size comes from the level bounds, not from the CSV.
                        lyr.Tiles = new short[data.Width * data.Height];
                        lyr.Height = data.Height;
                        lyr.Width = data.Width;
                        using (StreamReader reader = new StreamReader(
                            CogGame.NormPath(finalpath + tileset.Attribute("csv").Value.Split('/')[1])))
                            PopulateCSV(lyr.Tiles, reader.ReadToEnd());
                        data.Layers.Add(lyr);
                    }
                }
            }
            return data;
        }
    }
}
