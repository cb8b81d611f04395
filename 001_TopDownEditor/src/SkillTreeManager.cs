/*
 * Reads and writes skill trees as a line-based text file in BaseGame.DataPath: an "ID:" line opens
 * a tree, a "MASTER:" line goes to that tree's Setup and any other line becomes a skill line;
 * saving writes each ID line followed by the tree's own output. SkillLine reads one pipe-separated
 * line of required items plus a reward, writes it back in the same form, and answers name,
 * description and ownership queries from the player's skills or inventory. GetSkillTree loads the
 * file on first use.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
    class SkillTreeManager
    {
        internal static string filename = "SkillTree.txt";

        /// <summary>
        /// Null until LoadSkillTrees runs; SaveSkillTrees and GetSkillID need it loaded.
        /// </summary>
        internal static Dictionary<int, SkillTree> SkillTreesLookup;

        public static void LoadSkillTrees()
        {
            // Each load starts a fresh dictionary, dropping trees added since the last load.
            SkillTreesLookup = new Dictionary<int, SkillTree>();

            string path = Path.Combine(BaseGame.DataPath, filename);

            if (File.Exists(path))
            {
                using (StreamReader file = new StreamReader(path))
                {
                    // -1 means no ID line seen yet, so lines before the first one are skipped; a
                    // repeated ID makes Dictionary.Add throw.
                    int currentIterator = -1;
                    string line;
                    while ((line = file.ReadLine()) != null)
                    {
                        if (line.StartsWith("ID:"))
                        {
                            currentIterator = UtilityFunctions.ParseInt(line.Replace("ID:", ""));
                            SkillTreesLookup.Add(currentIterator, new SkillTree());
                        }
                        else if (currentIterator != -1)
                        {
                            if (line.StartsWith("MASTER:"))
                            {
                                SkillTreesLookup[currentIterator].Setup(line);
                            }
                            else
                            {
                                SkillTreesLookup[currentIterator].AddSkillLine(line);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a file there is a single empty tree under ID 0.
                SkillTreesLookup.Add(0, new SkillTree());
            }
        }

        public static void SaveSkillTrees()
        {
            string path = Path.Combine(BaseGame.DataPath, filename);
            // The file is overwritten, with trees written in dictionary enumeration order.
            using (StreamWriter file = new StreamWriter(path))
            {
                foreach (var pairings in SkillTreesLookup)
                {
                    file.WriteLine("ID:" + pairings.Key);
                    pairings.Value.Save(file);
                }
            }
        }

        /// <summary>
        /// Compares by reference; if the tree is not found it shows a banner and returns 0.
        /// </summary>
        /// <summary>
        /// The tree of the skill; a skill with no tree of its own gets an empty one, kept for it.
        /// </summary>
        internal SkillTree GetSkillTree(int skillID)
        {
            if (SkillTreesLookup == null)
            {
                LoadSkillTrees();
            }
            // A tree added here is saved by the next SaveSkillTrees.
            if (!SkillTreesLookup.TryGetValue(skillID, out SkillTree tree))
            {
                tree = new SkillTree();
                SkillTreesLookup.Add(skillID, tree);
            }
            return tree;
        }

        internal static int GetSkillID(SkillTree skillTree)
        {
            // Returns the first key whose tree equals the given one; since 0 is also a real ID, a
            // 0 result alone does not prove the lookup failed.
            foreach (KeyValuePair<int, SkillTree> entry in SkillTreesLookup)
            {
                if (entry.Value == skillTree)
                {
                    return entry.Key;
                }
            }
            BaseGame.AddBanner("Shouldn't reach this for skill tree id lookup",Microsoft.Xna.Framework.Color.Red);
            return 0;
        }
    }

    class SkillLine
    {
        /// <summary>
        /// Parallel lists: index i holds the ID, quantity and rating of one required item; the
        /// parameterless constructor leaves them null.
        /// </summary>
        public List<int> ItemIDs;
        public List<int> ItemQuantities;
        public List<int> ItemRatings;
        public int RewardUID;

        public bool GivesSkill = true;
        public bool Public = true;

        public SkillLine()
        {

        }

        public SkillLine(string line)
        {
            ItemIDs = new List<int>();
            ItemQuantities = new List<int>();
            ItemRatings = new List<int>();
            // E.g. "12:3:2|7|Skil=5|d" gives items 12 and 7 with quantities 3 and 1 and ratings 2
            // and 1, skill reward 5, and Public false.
            string[] subDivide = line.Split('|');
            for (int i = 0; i < subDivide.Length; i++)
            {
                // Both prefixes are five characters, so Substring(5) is the reward ID; if several
                // reward segments appear, the last wins.
                if (subDivide[i].StartsWith("Skil=") || subDivide[i].StartsWith("Item="))
                {
                    RewardUID = UtilityFunctions.ParseInt(subDivide[i].Substring(5));
                    GivesSkill = subDivide[i].StartsWith("Skil=");
                }
                else if (subDivide[i] == "p")
                {
                    Public = true;
                }
                else if (subDivide[i] == "d")
                {
                    Public = false;
                }
                else
                {
                    string[] subInfoDivide = subDivide[i].Split(':');
                    if (subInfoDivide.Length == 3)
                    {
                        ItemIDs.Add(UtilityFunctions.ParseInt(subInfoDivide[0]));
                        ItemQuantities.Add(UtilityFunctions.ParseInt(subInfoDivide[1]));
                        ItemRatings.Add(UtilityFunctions.ParseInt(subInfoDivide[2]));
                    }
                    else //compatibilty issue
                    {
                        // Segments not split into exactly three parts are read whole as an item ID
                        // with quantity and rating 1.
                        ItemIDs.Add(UtilityFunctions.ParseInt(subDivide[i]));
                        ItemQuantities.Add(1);
                        ItemRatings.Add(1);
                    }
                }
            }
        }

        internal void Save(StreamWriter file)
        {
            var build = new System.Text.StringBuilder();
            // Every item is written in three-part form, so the example above saves as
            // "12:3:2|7:1:1|Skil=5|d" and reads back the same.
            for (int i = 0; i < ItemIDs.Count; i++)
            {
                build.Append($"{ItemIDs[i]}:{ItemQuantities[i]}:{ItemRatings[i]}|");
            }
            build
                .Append(GivesSkill ? "Skil=" : "Item=")
                .Append(RewardUID);
            build
                .Append("|" + (Public ? "p" : "d"));
            file.WriteLine(build.ToString());
        }

        internal bool IsInfoVisible()
        {
            // Same rule as HasSkill: skill rewards check acquired skills, item rewards check the
            // inventory.
            if (GivesSkill)
            {
                return GameStatePlayGame.saveData.PlayerData.AcquiredSkills.Contains(RewardUID);
            }
            return GameStatePlayGame.player.Inventory.ContainsItemOfID(RewardUID);
        }

        internal int GetItemRequiredQuantity(int itemUniqueId)
        {
            // Returns the quantity of the first entry with this ID; 0 when the item is not
            // required.
            for (int i = 0; i < ItemIDs.Count; i++)
            {
                if (ItemIDs[i] == itemUniqueId)
                {
                    return ItemQuantities[i];
                }
            }
            return 0;
        }

        internal string GetSkillDescription()
        {
            // Skill descriptions need RewardUID to be a defined SkillID; item rewards prefer the
            // description of a recipe named like the item and fall back to the item's own
            // description.
            if (GivesSkill)
            {
                if (System.Enum.IsDefined(typeof(SkillID), RewardUID))
                {
                    return TextManager.Get("SkillDesc_" + (SkillID)RewardUID);
                }
                return "No  description";
            }

            var recipe = RecipeManager.FindRecipe(LootManager.GetMasterItemEntryFromUID(RewardUID).DisplayName);
            if (recipe != null)
            {
                return recipe.GetResultDescription();
            }
            return LootManager.FullItemLookup[RewardUID].DisplayDescription;
        }

        internal string GetSkillName()
        {
            if (GivesSkill)
            {
                // There is no IsDefined check here: an undefined value turns into its number, e.g.
                // "SkillName_57".
                return TextManager.Get("SkillName_" + (SkillID)RewardUID);
            }

            return LootManager.FullItemLookup[RewardUID].DisplayName;
        }

        internal bool HasSkill()
        {
            if (!GivesSkill)
            {
                return GameStatePlayGame.player.Inventory.ContainsItemOfID(RewardUID);
            }

            return GameStatePlayGame.saveData.PlayerData.AcquiredSkills.Contains(RewardUID);
        }
    }
}
