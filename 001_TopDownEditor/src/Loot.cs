/*
 * Keeps the item catalogue, loot tables, trait conversions, item proverbs and secret boxes in
 * static collections, read from and written back to text files in BaseGame.DataPath.
 * LoadLootTables fills them in a fixed order: items first, whose UniqueID is their line index,
 * then the item sets built from them, a font check, then loot tables, which test item IDs against
 * the item count, and last trait conversions. Items are never taken out of FullItemList, so an
 * item's ID stays equal to its index there; removing one only drops it from the lookup and the two
 * sets. A LootTable holds item IDs with parallel drop weights plus weights for how many items one
 * roll yields, and picks from both by weighted random choice.
 */
namespace TopDownEditor
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MonoProtoFramework;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class LootManager
    {
        /// <summary>
        /// Every item loaded or added, where an item's UniqueID equals its index; removed items
        /// stay in it.
        /// </summary>
        public static List<PickupableObject> FullItemList = new List<PickupableObject>();
        public static List<LootTable> LootTables = new List<LootTable>();
        /// <summary>
        /// Keyed by BaseObjectID; a repeated ID in the file makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<int, TraitConversion> TraitConversions = new Dictionary<int, TraitConversion>();

        // If the file doesn't exist we may have a load problem, so make one anyway
        public static void LoadLootTables()
        {
            // The item list is rebuilt from scratch; without the file ten default items are made
            // so later steps have something to index.
            FullItemList.Clear();
            string loadFile = System.IO.Path.Combine(BaseGame.DataPath, "AllItems.txt");
            if (File.Exists(loadFile))
            {
                using (StreamReader lineReader = new StreamReader(loadFile))
                {
                    string line;
                    while ((line = lineReader.ReadLine()) != null)
                    {
                        FullItemList.Add(new PickupableObject(line));
                        // The ID is the line's index, so the line order of AllItems.txt fixes
                        // every item's ID.
                        FullItemList[FullItemList.Count - 1].UniqueID = FullItemList.Count - 1;
                    }
                }
            }
            else
            {
                for(int i = 0; i < 10; ++i)
                {
                    FullItemList.Add(new PickupableObject());
                }
            }

            // Needs FullItemList filled, since it sorts those items into the lookup and the two
            // sets.
            LoadItemSets();

            #region CheckItemTextAgainstFont
            // MeasureString throws for characters the GUI font lacks; every bad name and
            // description is gathered, written to TextErrors.txt in the working folder, and the
            // exception stops loading before loot tables and trait conversions are read.
            List<string> errors = new List<string>();
            for (int i = 0; i < FullItemList.Count; ++i )
            { 
                try
                {
                    GlobalFonts.GUIFont.MeasureString(FullItemList[i].Name);
                }
                catch(Exception)
                {
                    errors.Add(FullItemList[i].Name + " has invalid characters for our main font");
                }
                try
                {
                    GlobalFonts.GUIFont.MeasureString(FullItemList[i].Description);
                }
                catch(Exception)
                {
                    errors.Add(FullItemList[i].Description + " has invalid characters for our main font");
                }
            }
            if (errors.Count > 0)
            {
                using (StreamWriter sw = new StreamWriter("TextErrors.txt"))
                {
                    for (int i = 0; i < errors.Count; ++i)
                    {
                        sw.WriteLine(errors[i]);
                    }
                }
                throw new Exception("Encountered errors in text, see TextErrors.txt in the root folder for more details");
            }
            #endregion

            // Loot tables come after the items because both LootTable constructors read
            // FullItemList.Count.
            LootTables.Clear();
            loadFile = System.IO.Path.Combine(BaseGame.DataPath, "LootTables.txt");
            if (File.Exists(loadFile))
            {
                using (StreamReader lineReader = new StreamReader(loadFile))
                {
                    string line;
                    while ((line = lineReader.ReadLine()) != null)
                    {
                        LootTables.Add(new LootTable(line));
                    }
                }
            }
            else 
            {
                for (int i = 0; i < 10; ++i)
                {
                    LootTables.Add(new LootTable());
                }
            }

            TraitConversions.Clear();
            loadFile = Path.Combine(BaseGame.DataPath, "AllTraitConversions.txt");
            if(File.Exists(loadFile))
            {
                using (StreamReader lineReader = new StreamReader(loadFile))
                {
                    string line;
                    while ((line = lineReader.ReadLine()) != null)
                    {
                        TraitConversion tc = new TraitConversion(line);
                        TraitConversions.Add(tc.BaseObjectID, tc);
                    }
                }
            }
            else
            {
                // With no file one conversion is built from a fixed line, so the dictionary is not
                // left empty.
                TraitConversions.Add(1, new TraitConversion("1,90,2,10"));
            }
        }

        /// <summary>
        /// First exact, case-sensitive name match; -1 when none. It scans FullItemList, so removed
        /// items can match.
        /// </summary>
        internal static int GetIDFromName(string inName)
        {
            for(int i = 0; i < FullItemList.Count; ++i)
            {
                if(FullItemList[i].Name == inName)
                {
                    return FullItemList[i].UniqueID;
                }
            }
            return -1;
         }

        /// <summary>
        /// Returns the key of the first conversion, in dictionary order, whose
        /// PossibleTraitConversions holds the ID; -1 when none.
        /// </summary>
        internal static int FindBaseObject(int uniqueID)
        {
            foreach(KeyValuePair<int, TraitConversion> conversion in TraitConversions)
            {
                if(conversion.Value.PossibleTraitConversions.ContainsKey(uniqueID))
                {
                    return conversion.Key;
                }
            }
            return -1;
        }

        internal static void AddNewLootTable()
        {
            LootTables.Add(new LootTable());
        }

        internal static void SaveLootTables()
        {
            // We want to continuously save here since it's only initiated by human
            using (StreamWriter sw = new StreamWriter(Path.Combine(BaseGame.DataPath, "LootTables.txt")))
            {
                // Overwrites the file with one line per table; an empty table writes an empty
                // line, which reads back as an empty table with no name.
                foreach (LootTable table in LootTables)
                {
                    sw.WriteLine(table.ToString());
                }
            }
        }

        // DROP is optional, for coppers we want to spawn where they are
        // drop height is for like challenge rooms, so we can sort of throw it up in the air
        internal static List<ScriptableGameObject> GetLoot(int startX, int startY, int loottableidx, bool drop, int height)
        {
            // -1, or an index at or past the end, picks a random table instead.
            if (loottableidx == -1 || LootTables.Count <= loottableidx)
            {
                return LootTables[BaseGame.randgenerator.Next(LootTables.Count)].GetLootDrops(startX, startY, drop, height);
            }
            return LootTables[loottableidx].GetLootDrops(startX, startY, drop, height);
        }

        /// <summary>
        /// Writes only when AllItems.txt already exists, replacing its contents; SaveItemFiles
        /// writes it either way.
        /// </summary>
        internal static void SaveCurrentList()
        {
            string currentFile = System.IO.Path.Combine(BaseGame.DataPath, "AllItems.txt");
            if (File.Exists(currentFile))
            {
                using (StreamWriter lineWriter = new StreamWriter( currentFile ))
                {
                    foreach(PickupableObject p in FullItemList)
                    {
                        lineWriter.WriteLine(p.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Setting UniqueID to the count before adding keeps it equal to the new item's list index;
        /// the item also goes into the lookup and the in-game set.
        /// </summary>
        internal static void AddNewItem()
        {
            PickupableObject newItem = new PickupableObject();
            newItem.spriteIdx = 0;
            newItem.UniqueID = FullItemList.Count;
            FullItemList.Add(newItem);
            FullItemLookup[newItem.UniqueID] = newItem;
            EAItems.Add(newItem);
        }

        /// <summary>
        /// Builds the new item from the entry at list index lootIdx, which is also that entry's ID,
        /// then gives it the next free ID.
        /// </summary>
        internal static void AddNewItem(int lootIdx)
        {
            PickupableObject newItem = new PickupableObject(FullItemList[lootIdx]);
            newItem.UniqueID = FullItemList.Count;
            FullItemList.Add(newItem);
            FullItemLookup[newItem.UniqueID] = newItem;
            EAItems.Add(newItem);
        }

        /// <summary>
        /// Indexes FullItemList directly, so the ID must be below its count; a removed item's ID
        /// still works here.
        /// </summary>
        internal static PickupableObject GetNewPickupableBasedOnID(int resultLootID)
        {
            return new PickupableObject(FullItemList[resultLootID]);
        }

        internal static PickupableObject GetNewPickupableBasedOnID(ItemLookup item)
        {
            return GetNewPickupableBasedOnID((int)item);
        }

        /// <summary>
        /// A new item of that ID with the given star rating.
        /// </summary>
        internal static PickupableObject GetNewPickupableBasedOnID(int resultLootID, int starRating)
        {
            PickupableObject item = GetNewPickupableBasedOnID(resultLootID);
            item.StarRating = starRating;
            return item;
        }

        internal static PickupableObject GetNewPickupableBasedOnID(ItemLookup item, int starRating)
        {
            return GetNewPickupableBasedOnID((int)item, starRating);
        }

        /// <summary>
        /// Case-sensitive; returns an item built from the first match, or null.
        /// </summary>
        internal static PickupableObject GetNewPickupableBasedOnName(string inName)
        {
            for(int i = 0; i < FullItemList.Count; ++i)
            {
                if(FullItemList[i].Name == inName)
                {
                    return GetNewPickupableBasedOnID(i);
                }
            }
            return null;
        }

        internal static PickupableObject GetNewPickupableOfType(PickupType pickuptype)
        {
            // Each pass gives every matching item, in list order, a one in three chance, and
            // passes repeat while any item matched. Earlier items are favoured: with two matches
            // the first is picked 3/5 of the time and the second 2/5. The loop only exits without
            // a pick when nothing matched.
            bool noneFound;

            // This way it tries and picks amongst the list a bit more randomly, it might just skip over and carry on down
            do
            {
                noneFound = false;
                for(int i = 0; i < FullItemList.Count; ++i)
                {
                    if(FullItemList[i].pickupType == pickuptype)
                    {
                        noneFound = true;
                        if(BaseGame.randgenerator.Next(3) == 0)
                        {
                            return GetNewPickupableBasedOnID(i);
                        }
                    }
                }
            } while (noneFound == true);
            
            // But if there's truly nothing then this is critical broke as we have to return something
            BaseGame.AddBanner("Not found any items of type " + pickuptype.ToString());
            return GetNewPickupableBasedOnID(0);
        }

        internal static int GetRandomPickupFood()
        {
            // Will just iterate through incrementally from that point
            int startPoint = BaseGame.randgenerator.Next(FullItemList.Count);

            // Returns the first food item whose index is above a random start, else 0: with a
            // start of 5 and food at 3 and 8 it returns 8; with food only at 3 it returns 0.
            for (int i = 0; i < FullItemList.Count; ++i)
            {
                if (FullItemList[i].IsFood() && startPoint < i)
                {
                    return i;
                }
            }
            return 0;
        }

        #region Item sets
        /// <summary>
        /// Every item by its UniqueID, removed ones left out.
        /// </summary>
        public static Dictionary<int, PickupableObject> FullItemLookup = new Dictionary<int, PickupableObject>();
        /// <summary>
        /// The items in the game, and the others that are kept but not used (HiddenItems.txt
        /// lists their IDs).
        /// </summary>
        public static List<PickupableObject> EAItems = new List<PickupableObject>();
        /// <summary>
        /// Items listed in HiddenItems.txt, plus those moved here by SwitchLoottable or
        /// PlaceLastAddedItem.
        /// </summary>
        public static List<PickupableObject> OtherItems = new List<PickupableObject>();
        /// <summary>
        /// The proverbs each item has, by item ID.
        /// </summary>
        public static Dictionary<int, ProverbSet> ItemProverbs = new Dictionary<int, ProverbSet>();
        /// <summary>
        /// The contents of each family's secret box, by box ID.
        /// </summary>
        public static List<SecretBoxContents> SecretBoxes = new List<SecretBoxContents>();

        /// <summary>
        /// Paths are rebuilt from BaseGame.DataPath on each use.
        /// </summary>
        private static string HiddenItemsFile { get { return Path.Combine(BaseGame.DataPath, "HiddenItems.txt"); } }
        private static string ItemProverbsFile { get { return Path.Combine(BaseGame.DataPath, "ItemProverbs.txt"); } }
        private static string FamilySecretsFile { get { return Path.Combine(BaseGame.DataPath, "FamilySecrets.txt"); } }

        /// <summary>
        /// Sorts the loaded items into the game's and the hidden ones, and reads their proverbs
        /// and the secret boxes.
        /// </summary>
        private static void LoadItemSets()
        {
            // Blank lines are skipped; every other line is parsed as one item ID.
            HashSet<int> hidden = new HashSet<int>();
            if (File.Exists(HiddenItemsFile))
            {
                foreach (string line in File.ReadAllLines(HiddenItemsFile))
                {
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        hidden.Add(UtilityFunctions.ParseInt(line));
                    }
                }
            }
            FullItemLookup.Clear();
            EAItems.Clear();
            OtherItems.Clear();
            // After this loop each item is in the lookup and in exactly one of the two sets.
            foreach (PickupableObject item in FullItemList)
            {
                FullItemLookup[item.UniqueID] = item;
                (hidden.Contains(item.UniqueID) ? OtherItems : EAItems).Add(item);
            }

            ItemProverbs.Clear();
            if (File.Exists(ItemProverbsFile))
            {
                foreach (string line in File.ReadAllLines(ItemProverbsFile))
                {
                    // Lines with fewer than four comma fields are ignored; the whole split, ID
                    // included, goes to ProverbSet, and a repeated ID keeps the later line.
                    string[] split = line.Split(',');
                    if (split.Length >= 4)
                    {
                        ItemProverbs[UtilityFunctions.ParseInt(split[0])] = new ProverbSet(split);
                    }
                }
            }

            SecretBoxes.Clear();
            if (File.Exists(FamilySecretsFile))
            {
                foreach (string line in File.ReadAllLines(FamilySecretsFile))
                {
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        SecretBoxes.Add(new SecretBoxContents(line.Split(',')));
                    }
                }
            }
        }

        /// <summary>
        /// Writes every item in ID order to AllItems.txt, and the IDs of the hidden ones.
        /// </summary>
        internal static void SaveItemFiles()
        {
            // Every item is written, removed ones too, so line index and UniqueID still match on
            // the next load.
            using (StreamWriter lineWriter = new StreamWriter(Path.Combine(BaseGame.DataPath, "AllItems.txt")))
            {
                foreach (PickupableObject p in FullItemList)
                {
                    lineWriter.WriteLine(p.ToString());
                }
            }
            // Gets every item not in EAItems: the hidden ones and the removed ones, which reload
            // as hidden.
            using (StreamWriter lineWriter = new StreamWriter(HiddenItemsFile))
            {
                foreach (PickupableObject p in FullItemList)
                {
                    if (!EAItems.Contains(p))
                    {
                        lineWriter.WriteLine(p.UniqueID);
                    }
                }
            }
        }

        internal static PickupableObject GetMasterItemEntryFromUID(ItemLookup item)
        {
            return GetMasterItemEntryFromUID((int)item);
        }

        internal static PickupableObject GetMasterItemEntryFromUID(int uniqueID)
        {
            // Returns the stored entry itself, not a new item; null for unknown or removed IDs.
            return FullItemLookup.TryGetValue(uniqueID, out PickupableObject item) ? item : null;
        }

        internal static int GetIDFromNameCaseInsensitive(string inName)
        {
            // First match by ordinal comparison ignoring case; -1 when none.
            PickupableObject item = FullItemList.Find(p => string.Equals(p.Name, inName, StringComparison.OrdinalIgnoreCase));
            return item != null ? item.UniqueID : -1;
        }

        /// <summary>
        /// A copy of the item as a new item, in the game's items or the hidden ones; returns its ID.
        /// </summary>
        internal static int CopyToNewItem(int lootIdx, bool inGame)
        {
            // PlaceLastAddedItem reads the last entry of FullItemList, so it has to run straight
            // after the add.
            AddNewItem(lootIdx);
            return PlaceLastAddedItem(inGame);
        }

        /// <summary>
        /// A new blank item, in the game's items or the hidden ones; returns its ID.
        /// </summary>
        internal static int AddNewItem(bool inGame)
        {
            AddNewItem();
            return PlaceLastAddedItem(inGame);
        }

        /// <summary>
        /// Moves the item just added to the hidden ones unless it is for the game; returns its ID.
        /// </summary>
        private static int PlaceLastAddedItem(bool inGame)
        {
            PickupableObject item = FullItemList[FullItemList.Count - 1];
            if (!inGame)
            {
                EAItems.Remove(item);
                OtherItems.Add(item);
            }
            return item.UniqueID;
        }

        /// <summary>
        /// Takes the item out of use. Its ID stays taken, so the IDs after it keep theirs; it is
        /// saved among the hidden items.
        /// </summary>
        internal static void RemoveItem(int lootIdx)
        {
            // The item stays in FullItemList so no later ID shifts; a second call for the same ID
            // does nothing.
            if (FullItemLookup.TryGetValue(lootIdx, out PickupableObject item))
            {
                FullItemLookup.Remove(lootIdx);
                EAItems.Remove(item);
                OtherItems.Remove(item);
            }
        }

        /// <summary>
        /// Moves the item between the game's items and the hidden ones, and its text between
        /// their text files.
        /// </summary>
        internal static void SwitchLoottable(PickupableObject item)
        {
            // An item not in EAItems is treated as hidden, so a removed item also ends up in
            // EAItems.
            bool toGame = !EAItems.Contains(item);
            (toGame ? OtherItems : EAItems).Remove(item);
            (toGame ? EAItems : OtherItems).Add(item);
            // The name and description keys leave the source file's key list, where that list
            // exists, before AddTextForPickup files them under the other one.
            string from = toGame ? "Text_EN_HiddenPickups" : "Text_EN_Pickups";
            foreach (string key in new[] { item.DisplayNameKey(), item.DisplayDescriptionKey() })
            {
                if (TextManager.KeysForFile.ContainsKey(from))
                {
                    TextManager.KeysForFile[from].Remove(key);
                }
            }
            AddTextForPickup(item, toGame ? "Text_EN_Pickups" : "Text_EN_HiddenPickups");
        }

        /// <summary>
        /// Puts the item's name and description keys in the text file, with the item's own text
        /// where a key has none.
        /// </summary>
        internal static void AddTextForPickup(PickupableObject item, string textFile)
        {
            // A key with no text yet is created with the item's own text; a key owned by another
            // file is also listed under this one, creating the list if needed; a key already in
            // this file is left alone.
            foreach ((string key, string text) in new[] { (item.DisplayNameKey(), item.Name), (item.DisplayDescriptionKey(), item.Description) })
            {
                if (!TextManager.DoesTextExist(key))
                {
                    TextManager.AddText(textFile, key, text);
                }
                else if (!TextManager.GetFileForKey(key).Equals(textFile))
                {
                    if (!TextManager.KeysForFile.ContainsKey(textFile))
                    {
                        TextManager.KeysForFile.Add(textFile, new List<string>());
                    }
                    TextManager.KeysForFile[textFile].Add(key);
                }
            }
        }

        /// <summary>
        /// Legacy items are those no longer in the game: hidden or removed ones.
        /// </summary>
        internal static bool IsLegacyItem(int itemID)
        {
            // True when the ID is missing from the lookup or its item is not in EAItems.
            return !FullItemLookup.TryGetValue(itemID, out PickupableObject item) || !EAItems.Contains(item);
        }

        /// <summary>
        /// Items found in the fae lands: in a loot table of Tir Na Nog, Evergreen, the Briar or
        /// the Voide.
        /// </summary>
        internal static bool IsFaeItem(ItemLookup item)
        {
            // Checks each LootTableIDLookup value whose upper-cased name contains one of the four
            // markers; DoesLoottableContainItem gives false for values beyond the loaded tables.
            foreach (LootTableIDLookup table in Enum.GetValues(typeof(LootTableIDLookup)))
            {
                string name = table.ToString().ToUpperInvariant();
                if ((name.Contains("TIRNANOG") || name.Contains("EVERGREEN") || name.Contains("BRIAR") || name.Contains("VOIDE")) && DoesLoottableContainItem(table, (int)item))
                {
                    return true;
                }
            }
            return false;
        }

        internal static bool TryGetItemLookupFromLookID(int itemID, out ItemLookup item)
        {
            // The cast always succeeds, so item is set even when the ID has no enum name and false
            // comes back.
            item = (ItemLookup)itemID;
            return Enum.IsDefined(typeof(ItemLookup), item);
        }

        internal static PickupType GetItemType(ItemLookup item)
        {
            // The indexer throws KeyNotFoundException for a removed or unknown ID.
            return FullItemLookup[(int)item].typeOfPickup;
        }

        /// <summary>
        /// The base cost of what the stall sells.
        /// </summary>
        internal static int GetItemCost(Component_Stall stall)
        {
            // 0 when the stall's item is not in the lookup.
            return FullItemLookup.TryGetValue(stall.ItemToSell, out PickupableObject item) ? item.Cost : 0;
        }
        #endregion

        #region Loot tables
        internal static bool DoesLoottableContainItem(LootTableIDLookup table, int itemID)
        {
            // The enum value is the table's list index; values at or past LootTables.Count give
            // false.
            return (int)table < LootTables.Count && LootTables[(int)table].ContainsLootIdx(itemID);
        }

        internal static int GetLootTableCountContaining(int itemID)
        {
            return LootTables.Count(table => table.ContainsLootIdx(itemID));
        }

        internal static string[] GetLootTableNames()
        {
            // Names come in list order, so a name's index is its table's index.
            return LootTables.Select(table => table.Name).ToArray();
        }

        /// <summary>
        /// An item the table drops, weighted by its drop chances.
        /// </summary>
        internal static ItemLookup GetRandomItemFromLoottable(LootTableIDLookup table)
        {
            LootTable lootTable = LootTables[(int)table];
            return (ItemLookup)lootTable.LootPositions[lootTable.GetLootPosition()];
        }

        /// <summary>
        /// A random item of the game matching the filter and not in the exclusions table; -1 when
        /// there is none.
        /// </summary>
        internal static int GetRandomPickupBasedOnFilter(FilterForItems filter, LootTableIDLookup? exclusions = null)
        {
            // Only in-game items are considered; with exclusions given, items in that table are
            // left out; each remaining candidate is equally likely.
            List<PickupableObject> items = EAItems.Where(item => Component_Inventory.MatchesFilter(item, filter) && (!exclusions.HasValue || !DoesLoottableContainItem(exclusions.Value, item.UniqueID))).ToList();
            return items.Count == 0 ? -1 : items[BaseGame.randgenerator.Next(items.Count)].UniqueID;
        }

        /// <summary>
        /// A random item of the type, from the game's items only when inGameOnly; -1 when none.
        /// </summary>
        internal static int GetRandomPickupBasedOnType(PickupType type, bool inGameOnly = false)
        {
            // FullItemLookup.Values holds hidden items too but not removed ones.
            List<PickupableObject> items = (inGameOnly ? EAItems : FullItemLookup.Values.ToList()).Where(item => item.typeOfPickup == type).ToList();
            return items.Count == 0 ? -1 : items[BaseGame.randgenerator.Next(items.Count)].UniqueID;
        }
        #endregion

        #region Proverbs
        /// <summary>
        /// Returns a reference, so SetProverb assigns straight into the stored set; any column
        /// other than LocProverb2 and UseProverb maps to LocationProverb1.
        /// </summary>
        private static ref int ProverbField(ProverbSet set, ColumnType column)
        {
            if (column == ColumnType.LocProverb2)
            {
                return ref set.LocationProverb2;
            }
            if (column == ColumnType.UseProverb)
            {
                return ref set.UseProverb;
            }
            return ref set.LocationProverb1;
        }

        /// <summary>
        /// The item's proverb for the column (LocProverb1, LocProverb2 or UseProverb); -1 for none.
        /// </summary>
        internal static int GetProverb(int itemID, ColumnType column)
        {
            return ItemProverbs.TryGetValue(itemID, out ProverbSet set) ? ProverbField(set, column) : -1;
        }

        internal static void SetProverb(int itemID, ColumnType column, int proverbID)
        {
            // A missing set is created first so the reference has a field to point into.
            if (!ItemProverbs.ContainsKey(itemID))
            {
                ItemProverbs.Add(itemID, new ProverbSet());
            }
            ProverbField(ItemProverbs[itemID], column) = proverbID;
        }

        /// <summary>
        /// The item a proverb is about, or -1.
        /// </summary>
        internal static int GetItemForProverb(int proverbID)
        {
            // First item, in dictionary order, that has the proverb in any of its three fields.
            foreach (KeyValuePair<int, ProverbSet> pair in ItemProverbs)
            {
                if (pair.Value.LocationProverb1 == proverbID || pair.Value.LocationProverb2 == proverbID || pair.Value.UseProverb == proverbID)
                {
                    return pair.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// One line an item: item ID, then its three proverbs.
        /// </summary>
        internal static void SaveItemProverbs()
        {
            using (StreamWriter sw = new StreamWriter(ItemProverbsFile))
            {
                foreach (KeyValuePair<int, ProverbSet> pair in ItemProverbs)
                {
                    // ID first, then ProverbSet.ToString, which LoadItemSets reads back when the
                    // line has at least four fields.
                    sw.WriteLine(pair.Key + "," + pair.Value.ToString());
                }
            }
        }
        #endregion

        #region Secret boxes
        internal static SecretBoxContents GetSecretBox(int boxID)
        {
            // Null when no box has that UID.
            return SecretBoxes.Find(box => box.UID == boxID);
        }

        internal static void AddNewSecretBox()
        {
            // The new UID is one above the highest, or 0 when there are none, so it never repeats
            // an existing UID even when UIDs have gaps.
            SecretBoxes.Add(new SecretBoxContents() { UID = SecretBoxes.Count == 0 ? 0 : SecretBoxes.Max(box => box.UID) + 1 });
        }

        internal static void SaveFamilySecrets()
        {
            using (StreamWriter sw = new StreamWriter(FamilySecretsFile))
            {
                foreach (SecretBoxContents box in SecretBoxes)
                {
                    sw.WriteLine(box.GetSaveString());
                }
            }
        }
        #endregion

        internal static int GetDemoItemCount()
        {
            // A fixed count, not derived from any loaded list.
            return 62;
        }
    }

    // We don't make a loot type, we just make some loot tables for each
    // For example - RockSmashingLoot, which has the possibility of sticks
    public class LootTable
    {
        public string Name = "";
        /// <summary>
        /// Holds item IDs; entry i pairs with weight LootDropChances[i].
        /// </summary>
        internal List<int> LootPositions = new List<int>();
        /// <summary>
        /// Entry i is the weight for one roll dropping i + 1 items.
        /// </summary>
        private List<int> LootQuantityChances = new List<int>();
        private List<int> LootDropChances = new List<int>();
        /// <summary>
        /// Sum of LootQuantityChances, computed when a table is read from a line.
        /// </summary>
        private int LootChanceTotal;
        /// <summary>
        /// Sum of LootDropChances, used as the range of the weighted drop roll.
        /// </summary>
        private int LootDropChanceTotal;

        public int FirstLootPosition
        {
            get 
            {
                // Throws when the table is empty.
                return LootPositions[0];
            }
        }

        public LootTable()
        {
            // Next(10) is drawn again at every test of the loop condition, so the number of tries
            // varies; a repeated random ID is skipped, leaving 0 to 9 distinct entries, each with
            // weight 1.
            for(int i = 0; i < BaseGame.randgenerator.Next(10); ++i)
            {
                int lootidx = BaseGame.randgenerator.Next(LootManager.FullItemList.Count);
                if(!LootPositions.Contains(lootidx))
                {
                    LootPositions.Add(lootidx);
                    LootDropChances.Add(1);
                }
            }
        }

        public LootTable(string line)
        {
            // Pipe-separated fields: item IDs, name, quantity weights, drop weights, star rating,
            // table type. With 50 items, "3,7,99|Rocks|5,1|2,1,4|2|0" gives IDs 3 and 7, quantity
            // weights 5 and 1 (total 6), and drop weights 2 and 1, the 4 going with the skipped
            // 99.
            string[] lineSplits = line.Split('|');
            string[] lootInts = lineSplits[0].Split(',');
            List<int> skippedPositions = new List<int>();
            int itemPos = 0;
            foreach(string item in lootInts)
            {
                if(string.IsNullOrWhiteSpace(item))
                {
                    continue;
                }
                int itemID = int.Parse( item );
                // IDs at or past the item count are dropped and their positions noted, so the
                // matching drop weights are dropped too and both lists stay aligned; int.Parse
                // throws on non-numeric text.
                if(itemID < LootManager.FullItemList.Count)
                {
                    LootPositions.Add(itemID);
                }
                else
                {
                    skippedPositions.Add(itemPos);
                }
                ++itemPos;
            }

            if(lineSplits.Length > 1)
            {
                Name = lineSplits[1];
            }

            if(lineSplits.Length > 2)
            {
                string[] lootquantChances = lineSplits[2].Split(',');
                for (int q = 0; q < lootquantChances.Length; ++q)
                {
                    if(!string.IsNullOrWhiteSpace(lootquantChances[q]))
                    {
                        int quantChance = int.Parse(lootquantChances[q]);
                        LootQuantityChances.Add(quantChance);
                    }
                }

                LootChanceTotal = 0;
                for (int i = 0; i < LootQuantityChances.Count; ++i)
                {
                    LootChanceTotal += LootQuantityChances[i];
                }
            }
            else
            {
                // Without a quantity section each roll drops one item.
                LootQuantityChances.Add(1);
            }

            if(lineSplits.Length > 3)
            {
                string[] lootDropChances = lineSplits[3].Split(',');
                for (int q = 0; q < lootDropChances.Length; ++q)
                {
                    if(!string.IsNullOrWhiteSpace(lootDropChances[q]) && !skippedPositions.Contains(q))
                    {
                        int dropChance = int.Parse(lootDropChances[q]);
                        LootDropChances.Add(dropChance);
                    }
                }
            }

            // Missing drop weights default to 1.
            if(LootDropChances.Count < LootPositions.Count)
            {
                while(LootDropChances.Count != LootPositions.Count)
                {
                    LootDropChances.Add(1);
                }
            }

            LootDropChanceTotal = 0;
            for (int i = 0; i < LootDropChances.Count; ++i)
            {
                LootDropChanceTotal += LootDropChances[i];
            }

            // Rating and type are read only when all six fields are present.
            if (lineSplits.Length > 5)
            {
                StarRating = int.Parse(lineSplits[4]);
                lootTableType = (LootTableType)int.Parse(lineSplits[5]);
            }
        }

        public override string ToString()
        {
            // An empty table saves as an empty string.
            if(LootPositions.Count == 0)
            {
                return "";
            }
            string output = "";
            for(int i = 0; i < LootPositions.Count; ++i)
            {
                output += LootPositions[i] + ",";
            }

            string lootQ = "";
            for(int i = 0; i < LootQuantityChances.Count; ++i)
            {
                lootQ += LootQuantityChances[i] + ",";
            }

            string lootDC = "";
            for (int i = 0; i < LootDropChances.Count; ++i)
            {
                lootDC += LootDropChances[i] + ",";
            }

            // Trailing commas are cut so the line has the shape the line constructor reads; all
            // six fields are written.
            return output.Substring(0, output.Length - 1) + "|" + Name + "|" + lootQ.TrimEnd(',') + "|" + lootDC.TrimEnd(',') + "|" + StarRating + "|" + (int)lootTableType;
        }

        /// <summary>
        /// The rating what the table gives comes at, and what kind of loot it holds.
        /// </summary>
        public int StarRating = 1;
        public LootTableType lootTableType = LootTableType.Other;

        public int Count
        {
            get { return LootPositions.Count; }
        }

        internal int GetStarRating()
        {
            return StarRating;
        }

        internal bool ContainsItemID(int itemID)
        {
            return ContainsLootIdx(itemID);
        }

        internal List<int> GetAllItems()
        {
            // A new list, so changing it leaves the table as it is.
            return new List<int>(LootPositions);
        }

        /// <summary>
        /// The item at a place in the table.
        /// </summary>
        internal int GetLootAtPosition(int position)
        {
            // position is an index into the table, not an item ID; out of range throws.
            return LootPositions[position];
        }

        internal int GetLootPosition(int position)
        {
            return GetLootAtPosition(position);
        }

        /// <summary>
        /// How many of the table's places hold the item.
        /// </summary>
        internal int GetLootCount(int itemID)
        {
            // AddLootDrop and AddOrRemoveLootDrop never add a duplicate, so this is 0 or 1 unless
            // a loaded line repeated an ID.
            return LootPositions.Count(position => position == itemID);
        }

        /// <summary>
        /// A weighted random item of the table, -1 when the table is empty.
        /// </summary>
        internal int GetRandomLoot()
        {
            return LootPositions.Count > 0 ? GetLootPosition() : -1;
        }

        /// <summary>
        /// A random item of the table that the filter takes and the player does not carry, -1 when
        /// there is none.
        /// </summary>
        internal int FindItemNotInInventory(FilterForItems filter)
        {
            // Drop weights are not used here; every candidate is equally likely.
            List<int> notHeld = LootPositions.FindAll(itemID => Component_Inventory.MatchesFilter(itemID, filter) && !GameStatePlayGame.player.Inventory.ContainsItemOfID(itemID));
            return notHeld.Count > 0 ? notHeld[BaseGame.randgenerator.Next(notHeld.Count)] : -1;
        }

        internal void AddLootDrop(int itemID)
        {
            // An ID already present is ignored; a new one gets weight 1 and the total grows to
            // match.
            if (!LootPositions.Contains(itemID))
            {
                LootPositions.Add(itemID);
                LootDropChances.Add(1);
                LootDropChanceTotal += 1;
            }
        }

        internal void ClearTable()
        {
            // Quantity weights are kept.
            LootPositions.Clear();
            LootDropChances.Clear();
            LootDropChanceTotal = 0;
        }

        public bool ContainsLootIdx(int idx)
        {
            return LootPositions.Contains(idx);
        }

        internal List<ScriptableGameObject> GetLootDrops(int startX, int startY, bool drop, int dropheight)
        {
            List<ScriptableGameObject> drops = new List<ScriptableGameObject>();
            
            if(LootPositions.Count == 0)
            {
                return drops;
            }
            // The number of items is rolled once, then each item is rolled on its own, so one item
            // can come up more than once.
            int quantToDrop = GetQuantityOfDrops();

            for(int i = 0; i < quantToDrop; ++i)
            {
                int dropIdx = GetLootPosition();
                PickupableObject p = new PickupableObject(LootManager.FullItemList[dropIdx]);
                // Horizontal jitter is -5 to 4 pixels, since Next excludes its upper bound, and
                // the item starts 32 pixels above startY.
                p.Location.Location = new Point(startX + BaseGame.randgenerator.Next(-5, 5), startY - 32);
                if(drop)
                {
                    // Dropped items get a horizontal offset of -32 to 31 and the given height; the
                    // others bounce where they are.
                    p.Drop(BaseGame.randgenerator.Next(-32, 32), dropheight);
                }
                else
                {
                    p.BounceAround();
                }
                drops.Add(p);
            }

            return drops;
        }

        public int GetLootChance(int noOfItems)
        {
            // noOfItems counts from 1, so its weight is at index noOfItems - 1; past the list 0
            // comes back.
            if (LootQuantityChances.Count > noOfItems - 1)
            {
                return LootQuantityChances[noOfItems - 1];
            }
            return 0;
        }

        internal void SetLootChance(int value1, int value2, int value3, int value4, int value5)
        {
            LootQuantityChances.Clear();
            // Keeps the values up to the last positive one: (4, 0, 2, 0, 0) stores 4, 0, 2; value1
            // is always stored.
            if (value5 > 0)
            {
                LootQuantityChances.Add(value1);
                LootQuantityChances.Add(value2);
                LootQuantityChances.Add(value3);
                LootQuantityChances.Add(value4);
                LootQuantityChances.Add(value5);
            }
            else if (value4 > 0)
            {
                LootQuantityChances.Add(value1);
                LootQuantityChances.Add(value2);
                LootQuantityChances.Add(value3);
                LootQuantityChances.Add(value4);
            }
            else if (value3 > 0)
            {
                LootQuantityChances.Add(value1);
                LootQuantityChances.Add(value2);
                LootQuantityChances.Add(value3);
            }
            else if (value2 > 0)
            {
                LootQuantityChances.Add(value1);
                LootQuantityChances.Add(value2);
            }
            else
            {
                LootQuantityChances.Add(value1);
            }
        }

        internal int GetLootPosition()
        {
            // Weighted roll: with weights 2, 1, 4 and total 7, a roll of 0 or 1 picks index 0, 2
            // picks index 1, and 3 to 6 pick index 2; idx stays 0 if no weight is hit. The item ID
            // at that index is returned, not the index.
            int chance = BaseGame.randgenerator.Next(LootDropChanceTotal);
            int incrementingChance = 0;
            int idx = 0;
            for (int i = 0; i < LootDropChances.Count; ++i)
            {
                if (chance < incrementingChance + LootDropChances[i])
                {
                    idx = i;
                    break;
                }
                else
                {
                    incrementingChance += LootDropChances[i];
                }
            }
            return LootPositions[idx];
        }

        private int GetQuantityOfDrops()
        {
            // Same roll over the quantity weights, returning index + 1: with weights 5 and 1,
            // rolls 0 to 4 give one item and 5 gives two; 1 when nothing is hit.
            int randchance = BaseGame.randgenerator.Next(LootChanceTotal);

            int incrementingChance = 0;

            for (int i = 0; i < LootQuantityChances.Count; ++i)
            {
                if (randchance < incrementingChance + LootQuantityChances[i])
                {
                    return i + 1;
                }
                else
                {
                    incrementingChance += LootQuantityChances[i];
                }
            }
            return 1;
        }

        internal void AddOrRemoveLootDrop(int lootIdx)
        {
            if(LootPositions.Contains(lootIdx))
            {
                // The weight goes first, while IndexOf still finds the ID at its index.
                LootDropChances.RemoveAt(LootPositions.IndexOf(lootIdx));
                LootPositions.Remove(lootIdx);
            }
            else
            {
                LootPositions.Add(lootIdx);
                LootDropChances.Add(1);
            }
        }

        /// <summary>
        /// 0 for an ID not in the table.
        /// </summary>
        internal int GetLootChanceForItem(int actualidx)
        {
            if(LootPositions.Contains(actualidx))
            {
                return LootDropChances[LootPositions.IndexOf(actualidx)];
            }
            return 0;
        }

        internal void SetLootChanceForItem(int selectedItemIdx, int value)
        {
            if(LootPositions.Contains(selectedItemIdx))
            {
                LootDropChances[LootPositions.IndexOf(selectedItemIdx)] = value;
            }
            else
            {
                // An absent ID changes nothing and shows a red banner.
                BaseGame.AddBanner("Couldn't find selected item index " + selectedItemIdx, Color.Red);
            }
        }
    }
}
