/*
 * Keeps the shared static list of NPC presets, loads it from and saves it to SIMINFO.txt in the
 * current map folder, and answers lookups by preset index for the editor. Loading reads one preset
 * per line by matching token prefixes. Saving writes each preset's ToString in list order, so a
 * preset's index is its line number in the file. The Get methods index straight into the list and
 * into each preset's Likes, Hates and Traits, which CreateNewPreset fills with three -1 slots
 * each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NPCInfoManager
    {
        /// <summary>
        /// Indices into this list are the preset numbers that every lookup method takes, and
        /// out-of-range indices throw.
        /// </summary>
        public static List<NPCInfo> InfoPresets = new List<NPCInfo>();
        public static string SIMINFO_FILENAME = "SIMINFO.txt";

        public static void LoadNPCInfoPresets()
        {
            // The list is cleared first so that reloading replaces the presets rather than
            // appending to them. With no file present the list stays empty.
            InfoPresets.Clear();

            // The file sits at OverviewMapSelector.MapPath, and load and save build the same path.
            string filenameFull = Path.Combine(OverviewMapSelector.MapPath, SIMINFO_FILENAME);
            if (File.Exists(filenameFull))
            {
                using (StreamReader file = new StreamReader(filenameFull))
                {
                    string line;
                    while ((line = file.ReadLine()) != null)
                    {
                        // Every line yields one preset, including an empty line, which becomes a
                        // preset with default values and empty lists.
                        CreateInfo(line);
                    }

                    file.Close();
                }
            }
        }

        private static void CreateInfo(string line)
        {
            // Tokens with no known prefix, such as the empty piece after the trailing "|", are
            // skipped. A repeated scalar token keeps its last value, while repeated LIK, HAT or
            // TRA tokens add entries in order.
            string[] infos = line.Split(new char[] { '|' });
            NPCInfo info = new NPCInfo();
            for (int i = 0; i < infos.Length; i++)
            {
                if (infos[i].StartsWith("LIK"))
                {
                    // Substring(3) strips the three-letter prefix, so "LIK12" adds 12.
                    info.Likes.Add(MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3)));
                }
                else if (infos[i].StartsWith("HAT"))
                {
                    info.Hates.Add(MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3)));
                }
                else if (infos[i].StartsWith("TRA"))
                {
                    info.Traits.Add(MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3)));
                }
                else if (infos[i].StartsWith("WOR"))
                {
                    info.WorkType = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("FRI"))
                {
                    info.InitialFriendshipRating = (FriendshipRating)MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("D"))
                {
                    // Drops the "D", so "D2,15" passes "2,15" to the date parser.
                    info.Birthdate = new IngameCalendarDate(infos[i].Substring(1));
                }
                else if (infos[i].StartsWith("INT"))
                {
                    info.BASE_INTELLIGENCE = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("STR"))
                {
                    info.BASE_STRENGTH = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("STA"))
                {
                    info.BASE_STAMINA = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("BAR"))
                {
                    info.BASE_BARTER = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("CHA"))
                {
                    info.BASE_CHARM = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("ACC"))
                {
                    info.BASE_ACCURACY= MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("CON"))
                {
                    info.BASE_CONSTITUTION = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("TOU"))
                {
                    info.BASE_TOUGHNESS = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("SPE"))
                {
                    info.BASE_SPEED = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("VIR"))
                {
                    info.BASE_VIRILITY= MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("AGD"))
                {
                    info.DeathAge = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("ELS"))
                {
                    // Any ELS token containing "true" sets the flag, and "ELS" alone clears it.
                    info.ExcludeLifeSim = infos[i].Contains("true");
                }
                else if (infos[i].StartsWith("SPO"))
                {
                    info.SpouseID = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("PA1"))
                {
                    info.Parent1ID = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("PA2"))
                {
                    info.Parent2ID = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
                else if (infos[i].StartsWith("SP1"))
                {
                    info.SimPersonalities1 = MonoProtoFramework.UtilityFunctions.ParseInt(infos[i].Substring(3));
                }
            }
            InfoPresets.Add(info);
        }

        public static void SaveNPCInfoPresets()
        {
            string filenameFull = Path.Combine(OverviewMapSelector.MapPath, SIMINFO_FILENAME);
            // Rewrites the whole file with one line per preset in list order, so the indices read
            // on the next load match the current ones.
            using (StreamWriter file = new StreamWriter(filenameFull))
            {
                foreach (var info in InfoPresets)
                {
                    file.WriteLine(info.ToString());
                }
                file.Close();
            }

            MonoProtoFramework.BaseGame.AddBanner("Saving NPCinfo presets");
        }

        /// <summary>
        /// Produces text like "INT=10  STR=10  ..." with two spaces after each stat, including the
        /// last.
        /// </summary>
        internal static string GetStats(int nPCInfoPreset)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INT=" + InfoPresets[nPCInfoPreset].BASE_INTELLIGENCE + "  ");
            sb.Append("STR=" + InfoPresets[nPCInfoPreset].BASE_STRENGTH + "  ");
            sb.Append("STA=" + InfoPresets[nPCInfoPreset].BASE_STAMINA + "  ");
            sb.Append("BAR=" + InfoPresets[nPCInfoPreset].BASE_BARTER + "  ");
            sb.Append("CHA=" + InfoPresets[nPCInfoPreset].BASE_CHARM + "  ");
            sb.Append("ACC=" + InfoPresets[nPCInfoPreset].BASE_ACCURACY + "  ");
            sb.Append("CON=" + InfoPresets[nPCInfoPreset].BASE_CONSTITUTION + "  ");
            sb.Append("TOU=" + InfoPresets[nPCInfoPreset].BASE_TOUGHNESS + "  ");
            sb.Append("SPE=" + InfoPresets[nPCInfoPreset].BASE_SPEED + "  ");
            sb.Append("VIR=" + InfoPresets[nPCInfoPreset].BASE_VIRILITY + "  ");

            return sb.ToString();
        }

        internal static void CreateNewPreset()
        {
            // The new preset goes at the end, so its index is Count - 1. The next lines fill three
            // -1 slots in each list, the sizes that the like, hate and trait lookups index into.
            NPCInfoManager.InfoPresets.Add(new NPCInfo());
            NPCInfoManager.InfoPresets[NPCInfoManager.InfoPresets.Count - 1].Likes.Add(-1);
            NPCInfoManager.InfoPresets[NPCInfoManager.InfoPresets.Count - 1].Likes.Add(-1);
            NPCInfoManager.InfoPresets[NPCInfoManager.InfoPresets.Count - 1].Likes.Add(-1);
            NPCInfoManager.InfoPresets[NPCInfoManager.InfoPresets.Count - 1].Hates.Add(-1);
            NPCInfoManager.InfoPresets[NPCInfoManager.InfoPresets.Count - 1].Hates.Add(-1);
            NPCInfoManager.InfoPresets[NPCInfoManager.InfoPresets.Count - 1].Hates.Add(-1);
            NPCInfoManager.InfoPresets[NPCInfoManager.InfoPresets.Count - 1].Traits.Add(-1);
            NPCInfoManager.InfoPresets[NPCInfoManager.InfoPresets.Count - 1].Traits.Add(-1);
            NPCInfoManager.InfoPresets[NPCInfoManager.InfoPresets.Count - 1].Traits.Add(-1);
        }

        internal static string GetTraitName(int presetIdx, int traitIdx)
        {
            // A -1 slot gives "NOT_VALID". Any other value is shown as its ItemTrait name, or as
            // the number when the enum does not define it.
            if ( NPCInfoManager.InfoPresets[presetIdx].Traits[traitIdx] != -1 )
            {
                return ((ItemTrait)NPCInfoManager.InfoPresets[presetIdx].Traits[traitIdx]).ToString();
            }
            return "NOT_VALID";
        }

        /// <summary>
        /// Checks the three like slots and then the three hate slots, so an item in both lists
        /// reports as a like. With Likes 4, 7, -1 and objectID 7 the result is LIKE_2. The preset
        /// needs at least three entries in each list, and an objectID of -1 matches the first unset
        /// slot.
        /// </summary>
        internal static InfoType GetInfoTypeForItemID(int preset, int objectID)
        {
            if ( NPCInfoManager.InfoPresets[preset].Likes[0] == objectID )
            {
                return InfoType.LIKE_1;
            }
            else if (NPCInfoManager.InfoPresets[preset].Likes[1] == objectID)
            {
                return InfoType.LIKE_2;
            }
            else if (NPCInfoManager.InfoPresets[preset].Likes[2] == objectID)
            {
                return InfoType.LIKE_3;
            }
            else if (NPCInfoManager.InfoPresets[preset].Hates[0] == objectID)
            {
                return InfoType.HATE_1;
            }
            else if (NPCInfoManager.InfoPresets[preset].Hates[1] == objectID)
            {
                return InfoType.HATE_2;
            }
            else if (NPCInfoManager.InfoPresets[preset].Hates[2] == objectID)
            {
                return InfoType.HATE_3;
            }
            return InfoType.TIME; // NOTHING, use TIME
        }

        internal static string GetLikeName(int presetIdx, int likeIdx)
        {
            // Needs both a set slot and an entry in LootManager.FullItemLookup before asking for
            // the item. An ID missing from the loot tables shows as "NOT_SET" instead of being
            // looked up.
            if (NPCInfoManager.InfoPresets[presetIdx].Likes[likeIdx] != -1 &&
                 LootManager.FullItemLookup.ContainsKey(NPCInfoManager.InfoPresets[presetIdx].Likes[likeIdx]))
            {
                return LootManager.GetMasterItemEntryFromUID(NPCInfoManager.InfoPresets[presetIdx].Likes[likeIdx]).Name;
            }
            return "NOT_SET";
        }
        internal static string GetHateName(int presetIdx, int hateIdx)
        {
            if (NPCInfoManager.InfoPresets[presetIdx].Hates[hateIdx] != -1 &&
                LootManager.FullItemLookup.ContainsKey(NPCInfoManager.InfoPresets[presetIdx].Hates[hateIdx]))
            {
                return LootManager.GetMasterItemEntryFromUID(NPCInfoManager.InfoPresets[presetIdx].Hates[hateIdx]).Name;
            }
            return "NOT_SET";
        }

        internal static PickupableObject GetLike(int presetIdx, int likeIdx)
        {
            // Same checks as GetLikeName, returning null where that method returns "NOT_SET".
            if (NPCInfoManager.InfoPresets[presetIdx].Likes[likeIdx] != -1 &&
                 LootManager.FullItemLookup.ContainsKey(NPCInfoManager.InfoPresets[presetIdx].Likes[likeIdx]))
            {
                return LootManager.GetMasterItemEntryFromUID(NPCInfoManager.InfoPresets[presetIdx].Likes[likeIdx]);
            }
            return null;
        }
        internal static PickupableObject GetHate(int presetIdx, int hateIdx)
        {
            if (NPCInfoManager.InfoPresets[presetIdx].Hates[hateIdx] != -1 &&
                LootManager.FullItemLookup.ContainsKey(NPCInfoManager.InfoPresets[presetIdx].Hates[hateIdx]))
            {
                return LootManager.GetMasterItemEntryFromUID(NPCInfoManager.InfoPresets[presetIdx].Hates[hateIdx]);
            }
            return null;
        }

        /// <summary>
        /// The text comes from IngameCalendarDate.ToString, which also passes the current game day
        /// and season to StringCache.GetDate.
        /// </summary>
        internal static string GetBirthdate(int presetIdx)
        {
            return InfoPresets[presetIdx].Birthdate.ToString();
        }
        internal static string GetWorkType(int presetIdx)
        {
            // WorkType indexes the work option array directly, so only values 0 to 2 are valid
            // here.
            return NPCInfo.GetWorkOptions()[(InfoPresets[presetIdx].WorkType)];
        }

        internal static string GetInitialFriendship(int presetIdx)
        {
            return InfoPresets[presetIdx].InitialFriendshipRating.ToString();
        }

        /// <summary>
        /// Compares against the preset's stored birthdate, not the current game date. The day comes
        /// before the season in the arguments.
        /// </summary>
        internal static bool IsBirthdateMatch(int NPCInfoPreset, int day, int season)
        {
            return (NPCInfoManager.InfoPresets[NPCInfoPreset].Birthdate.Season == season
                 && NPCInfoManager.InfoPresets[NPCInfoPreset].Birthdate.Day == day);
        }
    }
}
