/*
 * Keeps one shared list of pig names, read from PigNames.txt in the data folder, and hands out a
 * random one.
 */
using System.Collections.Generic;
using System.IO;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class PigManager
    {

        internal static List<string> PigNames = new List<string>();

        public static void LoadPigNames()
        {
            // Clearing first means a second load replaces the list rather than doubling it.
            PigNames.Clear();

            string sLoc = Path.Combine(BaseGame.DataPath, "PigNames.txt");
            if (File.Exists(sLoc))
            {
                using (StreamReader sr = new StreamReader(sLoc))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Each line is added as it stands, so blank lines also become names.
                        PigNames.Add(line);
                    }                   
                }
            }
        }

        internal static string GetRandomPigName()
        {
            // The list must already be loaded; Next(Count) yields an index from 0 to Count-1.
            return PigNames[BaseGame.randgenerator.Next(PigNames.Count)];
        }
    }
}
