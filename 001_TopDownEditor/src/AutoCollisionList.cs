/*
 * Keeps the shared table of tile-to-collision codes that the map's collision is read from, and
 * loads and saves it as AutoCollision.txt in the data folder. Code -1 means none, and 0 to
 * BASIC_COLLISION_TILE_COUNT are built-in shapes. Higher codes pick a rectangle from
 * CollisionRectangleList.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
	public static class AutoCollisionList
	{
		public static Dictionary<int, int> TileToCollisionDictionary = new Dictionary<int, int>();
		public static List<Rectangle> CollisionRectangleList = new List<Rectangle>();

		private static string AutoCollisionFilename = "AutoCollision.txt";

		/// <summary>
		/// The highest code in use. With 3 rectangles and 5 built-in codes it is 8, and codes 6, 7
		/// and 8 name rectangles 0, 1 and 2.
		/// </summary>
		public static int MaxCount { get { return CollisionRectangleList.Count + BASIC_COLLISION_TILE_COUNT; } }

		public static int BASIC_COLLISION_TILE_COUNT = 5;

		public static void LoadAutoCollisionList()
		{
			// Both collections are emptied first so a reload replaces the old data, and a tile
			// number repeated in the file makes Add throw.
			TileToCollisionDictionary.Clear();
			CollisionRectangleList.Clear();

			string path = Path.Combine(BaseGame.DataPath, AutoCollisionFilename);
			if (File.Exists(path))
			{
				using (StreamReader file = new StreamReader(path))
				{
					string line;
					while ((line = file.ReadLine()) != null)
					{
						if (line.StartsWith("CollisionDetail"))
						{
							string[] s1 = line.Split(',');

							Rectangle newCollisionRectangle = new Rectangle(int.Parse(s1[1]), int.Parse(s1[2]), int.Parse(s1[3]), int.Parse(s1[4]));
							CollisionRectangleList.Add(newCollisionRectangle);
						}
						else
						{
							string[] s = line.Split('=');
							TileToCollisionDictionary.Add(int.Parse(s[0]), int.Parse(s[1]));
						}
					}
				}
			}
		}

		internal static void SaveList()
		{
			using (StreamWriter file = new StreamWriter(Path.Combine(BaseGame.DataPath, AutoCollisionFilename)))
			{
				foreach (var kvp in TileToCollisionDictionary)
				{
					// Tiles set to -1 are not written, so a cleared tile drops out of the table
					// once the file is reloaded.
					if(kvp.Value!=-1)
						file.WriteLine(kvp.Key + "=" + kvp.Value);
				}
				foreach(var r in CollisionRectangleList)
				{
					file.WriteLine("CollisionDetail," + r.X+","+r.Y+","+r.Width+","+r.Height);
				}
			}
		}

		internal static void SetCollisionForTile(int currentTile, int collisionForTile)
		{
			if (TileToCollisionDictionary.ContainsKey(currentTile))
			{
				TileToCollisionDictionary[currentTile] = collisionForTile;
			}
			else
			{
				TileToCollisionDictionary.Add(currentTile, collisionForTile);
			}
		}

		internal static Rectangle GetCollisionRectangle(int collisionForTile)
		{
			// Codes start one past the built-in ones, so code 6 reads index 0.
			return CollisionRectangleList[collisionForTile - BASIC_COLLISION_TILE_COUNT - 1];
		}

	}
}
