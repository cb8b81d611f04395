/*
 * Loads and saves per-tile collision shapes from text files in the data path. TileInfo holds two
 * static lists: an auto-collision list with 5 basic IDs and a water list with none. Each list maps
 * tile IDs to values that index a list of TileRectangle. Each TileRectangle is in local
 * coordinates of a 32x32 tile, and when marked inverse its solid area is everything outside it.
 * LoadTileInfo must run before the static lists are used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
    public static class TileInfo
    {
        public static TileToRectangleList CollisionList;
        public static TileToRectangleList WaterList;

        public static void LoadTileInfo()
        {
            CollisionList = new TileToRectangleList("AutoCollision", 5);
            CollisionList.LoadTileToRectangleList();

            WaterList = new TileToRectangleList("Water", 0);
            WaterList.LoadTileToRectangleList();
        }
    }

    public class TileToRectangleList
    {
        /// <summary>
        /// Tile ID to collision value. GetTileRectangle uses the value directly as a RectangleList
        /// index, and SaveList drops entries whose value is -1.
        /// </summary>
        public Dictionary<int, int> TileToRectangleDictionary = new Dictionary<int, int>();
        public List<TileRectangle> RectangleList = new List<TileRectangle>();
        private string TileToRectangleFilename;

        public int BASIC_COLLISION_TILE_COUNT = 5;
        public int MaxCount
        {
            get
            {
                // With basic count 5 and 3 rectangles, MaxCount is 8. With basic count 0 and 3
                // rectangles, it is 2, the last valid index.
                return BASIC_COLLISION_TILE_COUNT > 0 ? RectangleList.Count + BASIC_COLLISION_TILE_COUNT : (RectangleList.Count -1);
            }
        }


        public TileToRectangleList(string Name, int BASIC_COUNT)
        {
            TileToRectangleFilename = Name + ".txt";
            BASIC_COLLISION_TILE_COUNT = BASIC_COUNT;
        }

        /// <summary>
        /// "CollisionDetail,x,y,w,h" lines, with an optional sixth field "inverse", become
        /// rectangles in file order. Every other line is read as "tile=value". A missing file
        /// leaves both collections empty. A duplicate tile ID makes Add throw, and a line without
        /// '=', including a blank one, makes split[1] throw.
        /// </summary>
        public void LoadTileToRectangleList()
        {
            TileToRectangleDictionary.Clear();
            RectangleList.Clear();

            string filename = Path.Combine(BaseGame.DataPath, TileToRectangleFilename);
            if (File.Exists(filename))
            {
                using (StreamReader reader = new StreamReader(filename))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.StartsWith("CollisionDetail"))
                        {
                            string[] split = line.Split(',');
                            bool isInverse = split.Length > 5 && split[5] == "inverse";
                            TileRectangle newRectangle = new TileRectangle(
                                                                new Rectangle(
                                                                    UtilityFunctions.ParseInt(split[1]),
                                                                    UtilityFunctions.ParseInt(split[2]),
                                                                    UtilityFunctions.ParseInt(split[3]),
                                                                    UtilityFunctions.ParseInt(split[4]))
                                                                    ,isInverse);
                            RectangleList.Add(newRectangle);
                        }
                        else
                        {
                            string[] split = line.Split('=');
                            TileToRectangleDictionary.Add(UtilityFunctions.ParseInt(split[0]), UtilityFunctions.ParseInt(split[1]));
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Overwrites the file, writing mappings first and then rectangles in list order in the
        /// same format Load reads, so saved indexes still point at the same rectangles.
        /// </summary>
        internal void SaveList()
        {
            string filename = Path.Combine(BaseGame.DataPath, TileToRectangleFilename);
            using (StreamWriter writer = new StreamWriter(filename))
            {
                foreach (KeyValuePair<int, int> keyValue in TileToRectangleDictionary)
                {
                    if (keyValue.Value != -1)
                        writer.WriteLine(keyValue.Key + "=" + keyValue.Value);
                }
                foreach (TileRectangle rect in RectangleList)
                {
                    writer.Write("CollisionDetail," + rect.X + "," + rect.Y + "," + rect.Width + "," + rect.Height);
                    if (rect.Inverse)
                        writer.Write(",inverse");
                    writer.WriteLine();
                }
            }
        }

        /// <summary>
        /// Adds or overwrites the entry. A value of -1 stays in memory but is not saved.
        /// </summary>
        internal void SetCollisionForTile(int currentTile, int collisionForTile)
        {
            if (TileToRectangleDictionary.ContainsKey(currentTile))
            {
                TileToRectangleDictionary[currentTile] = collisionForTile;
            }
            else
            {
                TileToRectangleDictionary.Add(currentTile, collisionForTile);
            }
        }

        /// <summary>
        /// Turns a collision ID numbered after the basic IDs into a list index. With basic count 5,
        /// ID 6 gives index 0 and ID 8 gives index 2.
        /// </summary>
        internal TileRectangle GetCollisionRectangleWithHorribleOffset(int collisionForTile)
        {
            return RectangleList[collisionForTile - BASIC_COLLISION_TILE_COUNT - 1];
        }

        /// <summary>
        /// Throws if the tile has no entry in the dictionary.
        /// </summary>
        internal TileRectangle GetTileRectangle(int tileID)
        {
            return RectangleList[TileToRectangleDictionary[tileID]];
        }

        internal TileRectangle GetRectangleFromList(int rectangleID)
        {
            return RectangleList[rectangleID];
        }

        // Holds a rectangle and whether it is inverted or not!
        public struct TileRectangle
        {
            /// <summary>
            /// The pieces that make up the solid area: the rectangle itself, or four strips around
            /// it when inverse.
            /// </summary>
            public List<Rectangle> Rectangles { get; private set; }
            public bool Inverse { get; private set; }

            private Rectangle rectangle;
            public int X { get { return rectangle.X; } }
            public int Y { get { return rectangle.Y; } }
            public int Width { get { return rectangle.Width; } }
            public int Height { get { return rectangle.Height; } }

            public Rectangle Rectangle { get { return rectangle; } }

            private static Rectangle FullRectangle = new Rectangle(0, 0, 32, 32);

            public TileRectangle(Rectangle rect, bool inverse)
            {
                rectangle = rect;
                Inverse = inverse;
                Rectangles = new List<Rectangle>();
                // For inverse rect (8,8,16,16) the pieces are top (0,0,32,8), left (0,8,8,24),
                // right (24,8,8,24) and bottom (0,24,32,8).
                if (inverse)
                {
                    Rectangles.Add(new Rectangle(0, 0, 32, rect.Y));
                    Rectangles.Add(new Rectangle(0, rect.Y, rect.X, rect.Bottom));
                    Rectangles.Add(new Rectangle(rect.Right, rect.Y, 32-rect.Right, rect.Bottom));
                    Rectangles.Add(new Rectangle(0, rect.Bottom, 32, 32-rect.Bottom));
                }
                else
                    Rectangles.Add(rect);
            }

            /// <summary>
            /// Changes only the stored rectangle, not the pieces built in the constructor. As this
            /// is a struct, calling it on a copy, such as a list element read by index, leaves the
            /// original unchanged.
            /// </summary>
            public void SetRectangle(Rectangle rect)
            {
                rectangle = rect;
            }

            /// <summary>
            /// Two tile rectangles are equal when their rectangle and Inverse flag match. The
            /// pieces are not compared.
            /// </summary>
            public override bool Equals(Object obj)
            {
                if (obj is TileRectangle otherTile)
                {
                    return otherTile.rectangle == rectangle && otherTile.Inverse == Inverse;
                }
                return false;
            }

            public bool Contains(int x, int y)
            {
                return Contains(new Point(x, y));
            }

            /// <summary>
            /// A plain rectangle tests the point directly. An inverse one needs the point inside
            /// the 32x32 tile and inside one piece: for inverse (8,8,16,16), (2,2) is true, while
            /// (12,12) and (40,2) are false.
            /// </summary>
            public bool Contains(Point pointInTile)
            {
                if (Inverse)
                {
                    // Contains(x,y) for rect
                    if (FullRectangle.Contains(pointInTile))
                        foreach (Rectangle rect in Rectangles)
                            if (rect.Contains(pointInTile))
                                return true;
                    return false;
                }
                else
                    return rectangle.Contains(pointInTile);
            }
        }
    }
}
