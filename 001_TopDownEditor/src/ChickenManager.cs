/*
 * Keeps one shared list of chicken names, loaded from ChickenNames.txt in the data folder, and
 * returns a random entry from it.
 */
using System.Collections.Generic;
using System.IO;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ChickenManager
    {

        internal static List<string> ChickenNames = new List<string>();

        public static void LoadChickenNames()
        {
            // Clearing first makes a reload replace the names instead of appending a second copy.
            ChickenNames.Clear();

            string sLoc = Path.Combine(BaseGame.DataPath, "ChickenNames.txt");
            if (File.Exists(sLoc))
            {
                using (StreamReader sr = new StreamReader(sLoc))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Every line becomes a name, blank ones included.
                        ChickenNames.Add(line);
                    }
                }
            }
        }

        internal static string GetRandomChickenName()
        {
            // LoadChickenNames must have filled the list first; Next(Count) picks an index from 0
            // to Count-1.
            return ChickenNames[BaseGame.randgenerator.Next(ChickenNames.Count)];
        }
    }
}
