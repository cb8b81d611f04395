/*
 * Turns game names and text into the strings written to the wiki export. The house and haven
 * helpers compare a name, ignoring case, with every localized level name, and the shop helper
 * compares it with the homes of permanent NPCs; on a match a bracketed tag is appended, so one
 * label never names two pages. Other helpers add a recipe suffix, flatten descriptions and join
 * the localized lines under one key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.Wiki
{
    public static class WikiExportUtil
    {
        /// <summary>
        /// A newline followed by a space becomes one space, and any other newline is dropped with
        /// nothing in its place, so "a\nb" gives "ab".
        /// </summary>
        public static string RemoveNewlines(string str)
        {
            return str.Replace("\n ", " ").Replace("\n", "");
        }
        /// <summary>
        /// The house name comes back unchanged unless it equals some level's localized name
        /// ignoring case, in which case " (House)" is appended.
        /// </summary>
        public static string GetHouseName(string house)
        {
            bool sameNameForLevelLookup = false;
            foreach (LevelLookup levelLookupValue in Enum.GetValues(typeof(LevelLookup)))
            {
                string levelLookupString = TextManager.Get(levelLookupValue);

                if (house.ToUpper() == levelLookupString.ToUpper())
                {
                    sameNameForLevelLookup = true;
                    break;
                }
            }

            if (sameNameForLevelLookup)
            {
                house += " (House)";
            }

            return house;
        }
        public static string GetHavenName(RegionRep region)
        {
            // NONE and HUB give an empty string, which Export treats as belonging to no haven.
            if (region == RegionRep.NONE || region == RegionRep.HUB)
            {
                return "";
            }

            string havenName = TextManager.Get(region);

            bool filteringRequired = false;
            foreach (LevelLookup levelLookupValue in Enum.GetValues(typeof(LevelLookup)))
            {
                string levelLookupString = TextManager.Get(levelLookupValue);

                if (havenName.ToUpper() == levelLookupString.ToUpper())
                {
                    filteringRequired = true;
                    break;
                }
            }

            if (filteringRequired)
            {
                havenName += " (Haven)";
            }

            return havenName;
        }
        public static string GetShopName(string shop)
        {
            bool sameNameAsShopSim = false;
            foreach (var sim in SimManager.PermanentSims)
            {
                if (sim is ScriptSim_NPC npc && GameStatePlayGame.Overview.HomeLookup.TryGetValue(npc.AssociatedHome, out SimHome simHome) && simHome.DisplayName.ToUpper() == shop.ToUpper())
                {
                    sameNameAsShopSim = true;
                    break;
                }
            }

            if (sameNameAsShopSim)
            {
                shop += " (Shop)";
            }

            return shop;
        }
        public static string GetItemName(PickupableObject item)
        {
            string str = item.DisplayName;

            if (item.typeOfPickup == PickupType.RECIPE)
            {
                // A name that already contains "recipe" in any case is not given the suffix a
                // second time.
                if (!str.ToUpper().Contains("RECIPE"))
                {
                    str += " Recipe";
                }
            }

            return str;
        }
        public static string GetItemDescription(PickupableObject item)
        {
            return RemoveNewlines(item.DisplayDescription);
        }
        /// <summary>
        /// An unknown key gives an empty string. Otherwise the lines are joined in order, with a
        /// newline only between them when addNewLines is set, so three lines give A\nB\nC or ABC.
        /// </summary>
        public static string CombineLines(string key, bool addNewLines)
        {
            if (!TextManager.ContainsKey(key, ""))
            {
                return "";
            }

            string str = "";
            List<Text> lines = TextManager.GetLinesByKey(key, "");
            for (int i = 0; i < lines.Count; i++)
            {
                str += lines[i].String;
                if (i < lines.Count - 1 & addNewLines)
                {
                    str += "\n";
                }
            }

            return str;
        }
    }
}
