/*
 * Builds a table editor for item traits and proverb links. Rows are ingredient-like items from
 * LootManager.EAItems, and columns show pickup type, three traits, a trait tier, two location
 * proverbs and one use proverb. F7 runs three passes in order: CheckForUnmadeLinks fills empty
 * proverb links by searching item names, CompileListOfTagsForSummaries prints placeholders for
 * missing summary texts of linked items, and CheckForDuplicates raises banners for proverb ids
 * linked more than once. All three passes read LootManager.ItemProverbs, which is keyed by item
 * UniqueID. SaveData stores traits and proverbs, then updates the spare proverb loot table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class Editor_ItemTraits : Editor_TableBase
    {
        #region publics
        public Editor_ItemTraits()
        {
            UtilityFunctions.CheckXmlIncludesAllTypes<ItemRatingConditionBase>();

            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 300 });
            columns.Add(new Column { type = ColumnType.PickupType });
            columns.Add(new Column { type = ColumnType.Trait_1 });
            columns.Add(new Column { type = ColumnType.Trait_2 });
            columns.Add(new Column { type = ColumnType.Trait_3 });
            columns.Add(new Column { type = ColumnType.TraitTier });
            columns.Add(new Column { type = ColumnType.LocProverb1 });
            columns.Add(new Column { type = ColumnType.LocProverb2 });
            columns.Add(new Column { type = ColumnType.UseProverb });
            SetupColumnFiltering();
            
            fullDataList = new List<RowValue>();

            #region create ingredient list
            List<PickupableObject> ingredients = new List<PickupableObject>();
            foreach (PickupableObject po in LootManager.EAItems)
            {
                // An item becomes a row when any test passes. FISH is tested on typeOfPickup and
                // the other types on instancePickupType; cooking results match by inventory
                // filter, and growables and six named items are also included.
                if (po.typeOfPickup == PickupType.FISH || po.instancePickupType == PickupType.HERB || po.instancePickupType == PickupType.FRUIT || po.instancePickupType == PickupType.VEG || po.instancePickupType == PickupType.EGG || Component_Inventory.MatchesFilter(po, FilterForItems.COOKING_RESULT, false) || po.instancePickupType == PickupType.MADE_POTION || po.instancePickupType == PickupType.MADE_CREAM || po.instancePickupType == PickupType.MADE_POWDER || po.instancePickupType == PickupType.LIQUID || po.instancePickupType == PickupType.ORE || po.instancePickupType == PickupType.MONSTER_DROP || GrowablePresetManager.HasItem(po.UniqueID) || po.IsItemID(ItemLookup.Chicken_Drumstick) || po.IsItemID(ItemLookup.Candy_Squirrel) || po.IsItemID(ItemLookup.Candy_Hare) || po.IsItemID(ItemLookup.Flour) || po.IsItemID(ItemLookup.Grapes) || po.IsItemID(ItemLookup.Pork_Chop))
                {
                    ingredients.Add(po);
                }
            }

            // Rows are grouped by instancePickupType. List.Sort is unstable, so items within one
            // type have no fixed order.
            ingredients.Sort(
                delegate (PickupableObject setA, PickupableObject setB)
                {
                    return setA.instancePickupType.CompareTo(setB.instancePickupType);
                });

            for (int i = 0; i < ingredients.Count; ++i)
            {
                fullDataList.Add(new ItemValue(ingredients[i]));
            }

            RefreshFilteredList();
            #endregion
        }
        #endregion

        #region overrides
        public override void Update()
        {
            base.Update();

            // Links are filled first so that the summary and duplicate passes see any ids that
            // were just set.
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.F7))
            {
                CheckForUnmadeLinks();
                CompileListOfTagsForSummaries();
                CheckForDuplicates();
            }
        }
        #endregion

        #region privates
        /// <summary>
        /// One HashSet spans every row and all three slots, so an id counts as a repeat whether it
        /// recurs within one item or across items. Rows with no ItemProverbs entry are skipped.
        /// </summary>
        void CheckForDuplicates()
        {
            HashSet<int> usedids = new HashSet<int>();

            for (int i = 0; i < fullDataList.Count; ++i)
            {
                ItemValue row = fullDataList[i] as ItemValue;

                if (row != null)
                {
                    if (!LootManager.ItemProverbs.ContainsKey(row.Pickup.UniqueID))
                    {
                        continue;
                    }

                    CheckUsedIds(usedids, row.Pickup, LootManager.ItemProverbs[row.Pickup.UniqueID].LocationProverb1);
                    CheckUsedIds(usedids, row.Pickup, LootManager.ItemProverbs[row.Pickup.UniqueID].LocationProverb2);
                    CheckUsedIds(usedids, row.Pickup, LootManager.ItemProverbs[row.Pickup.UniqueID].UseProverb);
                }
            }
        }

        /// <summary>
        /// A slot holding -1 is treated as unlinked, and an item with no ItemProverbs entry has all
        /// three slots searched. Slots that already hold an id are left unchanged.
        /// </summary>
        void CheckForUnmadeLinks()
        {
            for (int i = 0; i < fullDataList.Count; ++i)
            {
                ItemValue row = fullDataList[i] as ItemValue;

                if (LootManager.ItemProverbs.ContainsKey(row.Pickup.UniqueID))
                {
                    if (LootManager.ItemProverbs[row.Pickup.UniqueID].LocationProverb1 == -1)
                    {
                        FindAndSetProverb(row.Pickup.UniqueID, 1);
                    }

                    if (LootManager.ItemProverbs[row.Pickup.UniqueID].LocationProverb2 == -1)
                    {
                        FindAndSetProverb(row.Pickup.UniqueID, 2);
                    }

                    if (LootManager.ItemProverbs[row.Pickup.UniqueID].UseProverb == -1)
                    {
                        FindAndSetProverb(row.Pickup.UniqueID, 3);
                    }
                }
                else
                {
                    FindAndSetProverb(row.Pickup.UniqueID, 1);
                    FindAndSetProverb(row.Pickup.UniqueID, 2);
                    FindAndSetProverb(row.Pickup.UniqueID, 3);
                }
            }
        }

        void FindAndSetProverb(int itemID, int proverbtype)
        {
            // The link is set only when a match exists. proverbtype 1, 2 and 3 map to LocProverb1
            // and the two ColumnType values after it, so the enum order of those columns matters.
            // FindProverb runs a second time to get the value.
            if (FindProverb(itemID, proverbtype) != -1)
            {
                LootManager.SetProverb(itemID, (ColumnType)((int)ColumnType.LocProverb1 - 1 + proverbtype), FindProverb(itemID, proverbtype));
            }
        }

        /// <summary>
        /// Returns the UniqueID of the first EAItems entry whose name starts with the target item's
        /// name and contains the slot suffix, or -1 if none does. Example: for type 2 on an item
        /// named Apple, an entry named Apple location 2 matches, but an earlier Apple Pie location
        /// 2 would win because only the prefix is checked. itemID must be a key of FullItemLookup.
        /// </summary>
        int FindProverb(int itemID, int proverbtype)
        {
            string suffix = "";

            switch (proverbtype)
            {
                case 1: suffix = "location 1"; break;
                case 2: suffix = "location 2"; break;
                case 3: suffix = "Use"; break;
            }


            for (int i = 0; i < LootManager.EAItems.Count; ++i)
            {
                if (LootManager.EAItems[i].Name.StartsWith(LootManager.FullItemLookup[itemID].Name) && LootManager.EAItems[i].Name.Contains(suffix))
                {
                    return LootManager.EAItems[i].UniqueID;
                }
            }

            return -1;
        }

        /// <summary>
        /// On a repeat, it bans the current item first, then every other row that holds the same id
        /// in any slot. The id is added to the set either way. Example: if A and B both link 500,
        /// A's pass records 500, and B's pass raises a banner for B and then for A.
        /// </summary>
        void CheckUsedIds(HashSet<int> usedids, PickupableObject pickupobject, int proverb)
        {
            if (usedids.Contains(proverb))
            {
                BaseGame.AddBanner("Duplicate of " + proverb + " found for item " + pickupobject.Name);

                for (int j = 0; j < fullDataList.Count; ++j)
                {
                    ItemValue row2 = fullDataList[j] as ItemValue;

                    if (row2 != null)
                    {
                        if (!LootManager.ItemProverbs.ContainsKey(row2.Pickup.UniqueID))
                        {
                            continue;
                        }

                        if (row2.Pickup == pickupobject)
                        {
                            continue;
                        }

                        if (LootManager.ItemProverbs[row2.Pickup.UniqueID].LocationProverb1 == proverb)
                        {
                            BaseGame.AddBanner("Duplicate of " + proverb + " found for item " + row2.Pickup.Name);
                        }

                        if (LootManager.ItemProverbs[row2.Pickup.UniqueID].LocationProverb2 == proverb)
                        {
                            BaseGame.AddBanner("Duplicate of " + proverb + " found for item " + row2.Pickup.Name);
                        }


                        if (LootManager.ItemProverbs[row2.Pickup.UniqueID].UseProverb == proverb)
                        {
                            BaseGame.AddBanner("Duplicate of " + proverb + " found for item " + row2.Pickup.Name);
                        }
                    }
                }
            }

            usedids.Add(proverb);
        }

        /// <summary>
        /// Visits the three linked ids of each row that has proverbs and prints a console
        /// placeholder for each id that lacks summary text.
        /// </summary>
        void CompileListOfTagsForSummaries()
        {
            for (int i = 0; i < fullDataList.Count; ++i)
            {
                ItemValue row = fullDataList[i] as ItemValue;

                if (row != null)
                {
                    if (!LootManager.ItemProverbs.ContainsKey(row.Pickup.UniqueID))
                    {
                        continue;
                    }

                    CheckSummaryTagExists(LootManager.ItemProverbs[row.Pickup.UniqueID].LocationProverb1);
                    CheckSummaryTagExists(LootManager.ItemProverbs[row.Pickup.UniqueID].LocationProverb2);
                    CheckSummaryTagExists(LootManager.ItemProverbs[row.Pickup.UniqueID].UseProverb);
                }
            }
        }

        void CheckSummaryTagExists(int item)
        {
            // Ids that are not keys of FullItemLookup are skipped. The tag is Item, then the
            // item's UniqueID, then SUMMARY.
            if (LootManager.FullItemLookup.ContainsKey(item) && !TextManager.DoesTextExist("Item" + LootManager.FullItemLookup[item].UniqueID + "SUMMARY"))
            {
                Command.Print("Item" + LootManager.FullItemLookup[item].UniqueID + "SUMMARY |= Placeholder for " + LootManager.FullItemLookup[item].Name);
            }
        }

        protected override void SaveData()
        {
            // Both saves run before UpdateSpareProverbLootTable, so the loot table update comes
            // after the proverb links are stored.
            ItemTraitManager.Save();
            LootManager.SaveItemProverbs();

            GameStateGameModeEditor.UpdateSpareProverbLootTable();
        }

        internal override void DrawOverlay(BaseGame game)
        {
            base.DrawOverlay(game);

            // The count is shown only in Edit mode. It compares the entries in itemTraitDetails
            // against all rows, not only the filtered ones.
            if (tableMode == TableMode.Edit)
            {
                game.DrawStyledString(ItemTraitManager.itemTraitDetails.Count + " out of " + fullDataList.Count + " items setup for traits", new Vector2(10, 2), TextStyleEnum.SHOP_LIST, TextAlignment.CENTER_ALIGN, null, 0, 1f);
            }
        }
        #endregion
    }
}
