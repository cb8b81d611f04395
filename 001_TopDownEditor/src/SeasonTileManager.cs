/*
 * Maps tile IDs to seasonal variants, so a tile can be swapped for its spring, summer, autumn or
 * winter form. Each set's base tile, and each of its non-zero seasonal IDs not already taken,
 * becomes a key pointing at one shared SeasonTile, so Convert works from any variant.
 * LoadSeasonTiles clears the table and fills it from TileSwitches.txt in the data path, or from a
 * built-in list when that file is missing. SaveSeasonTiles writes each distinct set back as one
 * line.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
    class SeasonTileManager
    {
        /// <summary>
        /// Until LoadSeasonTiles or AddSeasonTile has run this is empty, and Convert returns every
        /// ID unchanged.
        /// </summary>
        public static Dictionary<int, SeasonTile> seasonTileLinks = new Dictionary<int, SeasonTile>();
        static string filename = "TileSwitches.txt";

        /// <summary>
        /// Overwrites the file with one line per distinct set, in the form
        /// key=current,spring,summer,autumn,winter.
        /// </summary>
        public static void SaveSeasonTiles()
        {
            string fn = Path.Combine(BaseGame.DataPath, filename);
            using (StreamWriter sw = new StreamWriter(fn))
            {
                // SeasonTile doesn't override equality, so this set tracks instances and skips the
                // extra keys that point at a set already written.
                HashSet<SeasonTile> writtenTiles = new HashSet<SeasonTile>();
                foreach (KeyValuePair<int, SeasonTile> st in seasonTileLinks)
                {
                    if (!writtenTiles.Contains(st.Value))
                    {
                        // The key written is whichever key of the set comes first in enumeration;
                        // LoadSeasonTiles throws unless it equals the base tile.
                        sw.WriteLine(st.Key + "=" + st.Value.ToString());
                        writtenTiles.Add(st.Value);
                    }
                }
            }
        }

        public static void LoadSeasonTiles()
        {
            seasonTileLinks.Clear();
            string fn = Path.Combine(BaseGame.DataPath, filename);
            if (File.Exists(fn))
            {
                using (StreamReader sr = new StreamReader(fn))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // The text after the first '=' holds the five values. A line without '='
                        // makes the key Substring below throw, and a line with fewer than five
                        // values throws on indexing.
                        string linevalue = line.Substring(line.IndexOf('=') + 1);
                        string[] values = linevalue.Split(',');
                        // The key must repeat the first value as text; e.g.
                        // 26193=26193,30235,30246,30367,30378 passes.
                        if (line.Substring(0, line.IndexOf('=')) != values[0]) throw new Exception("Unexpected tile?");
                        // AddSeasonTile rebuilds the extra keys, so the file needs only one line
                        // per set.
                        AddSeasonTile(UtilityFunctions.ParseInt(values[0]), UtilityFunctions.ParseInt(values[1]), UtilityFunctions.ParseInt(values[2]), UtilityFunctions.ParseInt(values[3]), UtilityFunctions.ParseInt(values[4]));
                    }
                }
            }
            else
            {
                //build the base set
                AddSeasonTile(26193, 30235, 30246, 30367, 30378);
                // This built-in list exists only in memory until SaveSeasonTiles writes it out.
                AddSeasonTile(26194, 30236, 30247, 30368, 30379);
                AddSeasonTile(26195, 30237, 30248, 30369, 30380);

                AddSeasonTile(26209, 30257, 30268, 30389, 30400);
                AddSeasonTile(26210, 30258, 30269, 30390, 30401);
                AddSeasonTile(26211, 30259, 30270, 30391, 30402);

                AddSeasonTile(26225, 30279, 30290, 30411, 30422);
                AddSeasonTile(26226, 30280, 30291, 30412, 30423);
                AddSeasonTile(26227, 30281, 30292, 30413, 30424);

                AddSeasonTile(26241, 30240, 30251, 30372, 30383);
                AddSeasonTile(26242, 30241, 30252, 30373, 30384);
                AddSeasonTile(26243, 30242, 30253, 30374, 30385);

                AddSeasonTile(26257, 30262, 30273, 30394, 30405);
                AddSeasonTile(26258, 30263, 30274, 30395, 30406);
                AddSeasonTile(26259, 30264, 30275, 30396, 30407);

                AddSeasonTile(26273, 30284, 30295, 30416, 30427);
                AddSeasonTile(26274, 30285, 30296, 30417, 30428);
                AddSeasonTile(26275, 30286, 30297, 30418, 30429);

                AddSeasonTile(26145, 30169, 30180, 30301, 30312);
                AddSeasonTile(26146, 30170, 30181, 30302, 30313);
                AddSeasonTile(26147, 30171, 30182, 30303, 30314);

                AddSeasonTile(26161, 30191, 30202, 30323, 30334);
                AddSeasonTile(26162, 30192, 30203, 30324, 30335);
                AddSeasonTile(26163, 30193, 30204, 30325, 30336);
                AddSeasonTile(26164, 30194, 30205, 30326, 30337);
                AddSeasonTile(26165, 30195, 30206, 30327, 30338);

                AddSeasonTile(26177, 30213, 30224, 30345, 30356);
                AddSeasonTile(26178, 30214, 30225, 30346, 30357);
                AddSeasonTile(26179, 30215, 30226, 30347, 30358);
                AddSeasonTile(26180, 30216, 30227, 30348, 30359);
                AddSeasonTile(26181, 30217, 30228, 30349, 30360);

                // Some seasonal IDs repeat across rows, e.g. 30263 here and in the rows for 26258
                // and 26215. Because AddSeasonTile only adds missing keys, 30263 stays mapped to
                // the 26258 set, which is added first.
                AddSeasonTile(26338, 30263, 30274, 30395, 30406);
                AddSeasonTile(26245, 30239, 30250, 30371, 30382);
                AddSeasonTile(26244, 30238, 30249, 30370, 30381);

                AddSeasonTile(26215, 30263, 30274, 30395, 30406);
                AddSeasonTile(26263, 30243, 30254, 30375, 30386);
                AddSeasonTile(26212, 30260, 30271, 30392, 30403);
                AddSeasonTile(26213, 30261, 30272, 30393, 30404);
                AddSeasonTile(26228, 30282, 30293, 30414, 30425);
                AddSeasonTile(26229, 30283, 30294, 30415, 30426);
                AddSeasonTile(26260, 30265, 30276, 30397, 30408);
                AddSeasonTile(26261, 30266, 30277, 30398, 30409);
                AddSeasonTile(26276, 30287, 30298, 30419, 30430);
                AddSeasonTile(26277, 30288, 30299, 30420, 30431);
                AddSeasonTile(26196, 30172, 30183, 30304, 30315);
                AddSeasonTile(26197, 30173, 30184, 30305, 30316);
            }
        }

        /// <summary>
        /// The base tile is added with Dictionary.Add, so a base ID that is already present, as a
        /// base or as another set's seasonal ID, throws ArgumentException. Seasonal IDs get keys
        /// only when they are non-zero and not yet used.
        /// </summary>
        public static void AddSeasonTile(int currentTile, int springTile, int summerTile, int autumnTile, int winterTile)
        {
            SeasonTile st = new SeasonTile() { 
                CurrentTile = currentTile, 
                SpringTile = springTile, 
                SummerTile = summerTile, 
                AutumnTile = autumnTile, 
                WinterTile = winterTile };
            seasonTileLinks.Add(currentTile, st);
            if (!seasonTileLinks.ContainsKey(springTile) && springTile != 0) 
                seasonTileLinks.Add(springTile, st);
            if (!seasonTileLinks.ContainsKey(summerTile) && summerTile != 0)
                seasonTileLinks.Add(summerTile, st);
            if (!seasonTileLinks.ContainsKey(autumnTile) && autumnTile != 0)
                seasonTileLinks.Add(autumnTile, st);
            if (!seasonTileLinks.ContainsKey(winterTile) && winterTile != 0)
                seasonTileLinks.Add(winterTile, st);
        }

        internal static bool Contains(int tileID)
        {
            return seasonTileLinks.ContainsKey(tileID);
        }

        /// <summary>
        /// IDs not in the table come back unchanged. Otherwise the set's entry for the season is
        /// returned, 0 included, and NONE returns the base tile; e.g. Convert(30235, WINTER) finds
        /// the 26193 set and returns 30378.
        /// </summary>
        internal static int Convert(int tileID, SeasonEnum season)
        {
            if (!seasonTileLinks.ContainsKey(tileID)) return tileID;
            switch (season)
            {
                case SeasonEnum.SPRING:
                    return seasonTileLinks[tileID].SpringTile;
                case SeasonEnum.SUMMER:
                    return seasonTileLinks[tileID].SummerTile;
                case SeasonEnum.AUTUMN:
                    return seasonTileLinks[tileID].AutumnTile;
                case SeasonEnum.WINTER:
                    return seasonTileLinks[tileID].WinterTile;
                case SeasonEnum.NONE:
                    return seasonTileLinks[tileID].CurrentTile;
                default:
                    return tileID;
            }
        }
    }

    /// <summary>
    /// One seasonal set, shared by every dictionary key that refers to it.
    /// </summary>
    public class SeasonTile
    {
        public int CurrentTile;
        public int SpringTile;
        public int SummerTile;
        public int AutumnTile;
        public int WinterTile;

        /// <summary>
        /// Matches the line format that SaveSeasonTiles writes and LoadSeasonTiles parses.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0},{1},{2},{3},{4}", CurrentTile, SpringTile, SummerTile, AutumnTile, WinterTile);
        }

        /// <summary>
        /// Checks the stored fields directly, so it is true even for an ID whose dictionary key
        /// belongs to another set.
        /// </summary>
        internal bool ContainsID(int tileID)
        {
            return CurrentTile == tileID ||
                SpringTile == tileID ||
                SummerTile == tileID ||
                AutumnTile == tileID ||
                WinterTile == tileID;
        }
    }
}
