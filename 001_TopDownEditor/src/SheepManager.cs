/*
 * Keeps one shared list of sheep names, read line by line from SheepNames.txt in the data folder,
 * and returns a random one.
 */
using System.Collections.Generic;
using System.IO;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SheepManager
    {

        internal static List<string> SheepNames = new List<string>();

        public static void LoadSheepNames()
        {
            // Clearing first makes repeated loads replace the names instead of stacking them.
            SheepNames.Clear();

            string sLoc = Path.Combine(BaseGame.DataPath, "SheepNames.txt");
            if (File.Exists(sLoc))
            {
                using (StreamReader sr = new StreamReader(sLoc))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Every line, blank ones included, becomes a name.
                        SheepNames.Add(line);
                    }
                }
            }
        }

        internal static string GetRandomSheepName()
        {
            // The list must be loaded before this call; Next(Count) gives an index from 0 to
            // Count-1.
            return SheepNames[BaseGame.randgenerator.Next(SheepNames.Count)];
        }
    }
}
