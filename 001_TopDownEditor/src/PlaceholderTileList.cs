/*
 * Builds and saves a map from placeholder tile sprites to their replacement sprite indices.
 * Loading reads "key,value" lines from a text file one folder up. It then adds, with value -1,
 * every expanded sprite drawn from a texture whose path contains both "Placeholder" and "Tileset".
 * Saving writes the same format back.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
    public class PlaceholderTileList
    {
        /// <summary>
        /// The key is an index into BaseGame.allSprites.expandedSprites; the value is its
        /// replacement, or -1 when none is chosen.
        /// </summary>
        public Dictionary<int, int> PlaceholderToCurrentTiles;
        public void SavePlaceholderToCurrentList()
        {
            // The file sits one folder above the working directory.
            string realFile = Path.Combine("..", "PlaceholderToCurrent.txt");
            // Overwrites the file. PlaceholderToCurrentTiles starts null, so
            // LoadPlaceholderToCurrentList must fill it first.
            using (StreamWriter write = new StreamWriter(realFile))
            {
                foreach (KeyValuePair<int, int> key in this.PlaceholderToCurrentTiles)
                {
                    write.WriteLine(key.Key + "," + key.Value);
                }
            }
        }

        public void LoadPlaceholderToCurrentList()
        {
            PlaceholderToCurrentTiles = new Dictionary<int, int>();
            string realFile = Path.Combine("..", "PlaceholderToCurrent.txt");
            if (File.Exists(realFile))
            {
                using (StreamReader reader = new StreamReader(realFile))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var parts = line.Split(new char[] { ',' });
                        // Each line needs a comma and two ints; a key repeated in the file makes
                        // Dictionary.Add throw.
                        PlaceholderToCurrentTiles.Add(UtilityFunctions.ParseInt(parts[0]), UtilityFunctions.ParseInt(parts[1]));
                    }
                }
            }
            // This runs after the file is read, so file values are kept and the scan only adds
            // keys that are missing.
            SetupPlaceholderBasedOnImages();
        }

        private void SetupPlaceholderBasedOnImages()
        {
            //Create a hashset of tileset images where placeholder in the name
            HashSet<int> TilesetPlaceholder = new HashSet<int>();
            for (int i = 0; i < BaseGame.BackgroundTextureCount; i++)
            {
                string n = BaseGame.GetTexture(i).FilePath;
                if (n.Contains("Placeholder") && n.Contains("Tileset"))
                {
                    TilesetPlaceholder.Add(i);
                }
            }

            //Go through all expaned sprites if one of them is part of a tile set Placeholder then if not already in list add it
            for (int i = 0; i < BaseGame.allSprites.expandedSprites.Count; i++)
            {
                if(TilesetPlaceholder.Contains(BaseGame.allSprites.expandedSprites[i].OverallImageIndex) && !PlaceholderToCurrentTiles.ContainsKey(i))
                {
                    PlaceholderToCurrentTiles.Add(i, -1);
                }
            }
        }
    }
}
