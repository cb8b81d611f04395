/*
 * Keeps every date place in a static map keyed by region and stores each place as one text line:
 * level|x,y,w,h|hint|uid. LoadDatePlaces rebuilds the map from the data file, using the overview
 * to derive each place's region from its level, and SaveDatePlaces writes the map back. Date steps
 * take places from it either at random per region or by their order within a level, and receive
 * each place's polygon and hint. New UIDs come from a shared counter that loading moves past every
 * UID it reads.
 */
using System.IO;
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    internal class DatePlaceManager
    {
        /// <summary>
        /// LoadDatePlaces creates a region's list only when it adds a place to it, so loading never
        /// leaves a key mapped to an empty list.
        /// </summary>
        public static Dictionary<RegionRep, List<DatePlace>> placesForDates = new Dictionary<RegionRep, List<DatePlace>>();
        private static readonly string FILENAME = "DatePlaces.txt";
        private static int NewUID = 0;

        internal static IEnumerable<DatePlace> GetAllDateLocations()
        {
            foreach (KeyValuePair<RegionRep, List<DatePlace>> region in placesForDates)
            {
                for (int i = 0; i < region.Value.Count; i++)
                {
                    yield return region.Value[i];
                }
            }
        }

        internal static void LoadDatePlaces(OverviewMapSelector overview)
        {
            // A null overview returns before Clear, so previously loaded places are kept. A
            // missing file leaves the map empty.
            if (overview == null)
            {
                return;
            }

            placesForDates.Clear();

            string filepath = Path.Combine(BaseGame.DataPath, FILENAME);
            if (File.Exists(filepath))
            {
                using (StreamReader reader = new StreamReader(filepath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Lines without a '|' are skipped. Fields after the rectangle are
                        // optional, and the third and fourth set HintTag and UID on the place just
                        // added.
                        string[] lines = line.Split('|');

                        if (lines.Length > 1)
                        {
                            int level = UtilityFunctions.ParseInt(lines[0]);
                            Rectangle locationOnLevel = UtilityFunctions.ParseRectangle(lines[1]);

                            RegionRep reg = overview.GetRegionForLevel(level);
                            if (!placesForDates.ContainsKey(reg))
                            {
                                placesForDates.Add(reg, new List<DatePlace>());
                            }
                            placesForDates[reg].Add(new DatePlace(level) { Location = locationOnLevel });                                                            

                            if (lines.Length > 2)
                            {
                                placesForDates[reg][placesForDates[reg].Count - 1].HintTag = lines[2];
                            }
                            
                            if (lines.Length > 3)
                            {
                                placesForDates[reg][placesForDates[reg].Count - 1].UID = UtilityFunctions.ParseInt(lines[3]);
                                // Keeps NewUID above every loaded UID; for example, loaded UIDs 3
                                // and 9 leave NewUID at 10. Nothing here lowers it, including a
                                // reload.
                                if (placesForDates[reg][placesForDates[reg].Count - 1].UID >= NewUID)
                                {
                                    NewUID = placesForDates[reg][placesForDates[reg].Count - 1].UID + 1;
                                }
                            }
                        }
                    }
                }
            }
        }

        internal static Polygon GetSpecificLocationForLevel(int level, int dateID, out string hint)
        {
            RegionRep reg = GameStatePlayGame.Overview.GetRegionForLevel(level);

            //v3.0 #DateMod Level is no longer unique, but UID is
            if (placesForDates.ContainsKey(reg) && placesForDates[reg].Count > 0)
            {
                // dateID is 1-based and counts only places on the given level, in list order. With
                // places on levels [5, 7, 5], level 5 and dateID 2 return the third entry. If
                // nothing matches, both the polygon and the hint are null.
                int counter = 1;
                for (int i = 0; i < placesForDates[reg].Count; i++)
                {
                    if (placesForDates[reg][i].Level == level)
                    {
                        if (dateID == counter)
                        {
                            hint = placesForDates[reg][i].HintTag;
                            return placesForDates[reg][i].Polygon;
                        }

                        counter++;
                    }
                }
            }

            hint = null;
            return null;
        }

        internal static Polygon GetLocationForRegion(RegionRep region, out int associatedLevel, out string hint)
        {
            if (placesForDates.ContainsKey(region) && placesForDates[region].Count > 0)
            {
                // Picks uniformly at random among the region's places.
                var tLoc = placesForDates[region][BaseGame.randgenerator.Next(placesForDates[region].Count)];
                associatedLevel = tLoc.Level;
                hint = tLoc.HintTag;
                return tLoc.Polygon;
            }
            else if(placesForDates.Count > 0 && placesForDates.ContainsKey(RegionRep.VALE))
            {
                // Falls back to a random VALE place when the requested region has no places.
                var tLoc = placesForDates[RegionRep.VALE][BaseGame.randgenerator.Next(placesForDates[RegionRep.VALE].Count)];
                associatedLevel = tLoc.Level;
                hint = tLoc.HintTag;
                return tLoc.Polygon;
            }
            else
            {
                // With no places at all, the level is -1, the hint is empty, a red banner is
                // shown, and the polygon covers a rectangle from the origin with int.MaxValue
                // width and height.
                associatedLevel = -1;
                hint = "";
                BaseGame.AddBanner("Couldn't find valid location for region " + region, Color.Red);
                return new Polygon(new Rectangle(0, 0, int.MaxValue, int.MaxValue),0,false,false,false);
            }
        }

        internal static void SaveDatePlaces()
        {
            string filepath = Path.Combine(BaseGame.DataPath, FILENAME);
            // Overwrites the whole file. Places without a UID get one before writing, so every
            // saved line carries all four fields in the order LoadDatePlaces reads them.
            using (StreamWriter sw = new StreamWriter(filepath))
            {
                //v3.0#DateMod added uniqueIDs so we can make some sims do specific dates in the same level
                foreach (KeyValuePair<RegionRep, List<DatePlace>> reg in placesForDates)
                {
                    for (int i = 0; i < reg.Value.Count; i++)
                    {
                        if (reg.Value[i].UID == -1)
                        {
                            reg.Value[i].UID = GetNewUID();
                        }

                        sw.WriteLine(reg.Value[i].Level + "|" + reg.Value[i].Location.X + "," + reg.Value[i].Location.Y + "," + reg.Value[i].Location.Width + "," + reg.Value[i].Location.Height + "|" + reg.Value[i].HintTag + "|" + reg.Value[i].UID);
                    }
                }               
            }
            BaseGame.AddBanner("Saved date places");
        }

        internal static int GetNewUID()
        {
            // Post-increment: with NewUID at 4, this returns 4 and leaves the counter at 5.
            NewUID++;
            return NewUID - 1;
        }
    }
}
