/*
 * Builds a table editor for ingredient star ratings. Rows are items chosen from
 * LootManager.EAItems, and columns show pickup type, cost, four Rating_Up levels, and recipe,
 * level and loot-table counts. Pressing F7 in Update scans ItemRatingManager for rating and
 * condition text tags that TextManager lacks, prints a placeholder line for each one, writes the
 * lines to RatingConditions.txt in the parent folder and opens that file. DrawOverlay adds the
 * hovered cell's rating text and totals of maximum star ratings and gossip lines. SaveData saves
 * through ItemRatingManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class Editor_ItemStarRating : Editor_TableBase
    {
        #region publics
        public Editor_ItemStarRating()
        {
            UtilityFunctions.CheckXmlIncludesAllTypes<ItemRatingConditionBase>();

            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
            columns.Add(new Column { type = ColumnType.PickupType });
            columns.Add(new Column { type = ColumnType.Cost });
            columns.Add(new Column { type = ColumnType.Rating_Up_1 });
            columns.Add(new Column { type = ColumnType.Rating_Up_2 });
            columns.Add(new Column { type = ColumnType.Rating_Up_3 });
            columns.Add(new Column { type = ColumnType.Rating_Up_4 });
            columns.Add(new Column { type = ColumnType.Recipe_Count });
            columns.Add(new Column { type = ColumnType.Level_Count });
            columns.Add(new Column { type = ColumnType.Loottable_Count });
            SetupColumnFiltering();

            fullDataList = new List<RowValue>();

            List<PickupableObject> ingredients = new List<PickupableObject>();

            foreach (PickupableObject po in LootManager.EAItems)
            {
                // Seven named items are excluded first, whatever their type. Any other item
                // becomes a row when its typeOfPickup is FISH, HERB, FRUIT, VEG or ORE, when
                // GrowablePresetManager has it, or when it is Honey or Yum.
                if (!po.IsItemID(ItemLookup.The_Silver_Nox) && !po.IsItemID(ItemLookup.White_Rose) && !po.IsItemID(ItemLookup.Rose_of_Romance) && !po.IsItemID(ItemLookup.Flour) && !po.IsItemID(ItemLookup.Rotten_Apple) && !po.IsItemID(ItemLookup.Forget_me_yet_flower) && !po.IsItemID(ItemLookup.Lovers_Truffle))
                {
                    if (po.typeOfPickup == PickupType.FISH || po.typeOfPickup == PickupType.HERB || po.typeOfPickup == PickupType.FRUIT || po.typeOfPickup == PickupType.VEG || po.typeOfPickup == PickupType.ORE || GrowablePresetManager.HasItem(po.UniqueID) || po.IsItemID(ItemLookup.Honey) || po.IsItemID(ItemLookup.Yum))
                    {
                        ingredients.Add(po);
                    }
                }
            }

            // Rows are grouped by typeOfPickup only. List.Sort is not stable, so items that share
            // a type have no fixed order among themselves.
            ingredients.Sort(
                delegate (PickupableObject setA, PickupableObject setB)
                {
                    return setA.typeOfPickup.CompareTo(setB.typeOfPickup);
                });

            for (int i = 0; i < ingredients.Count; ++i)
            {
                fullDataList.Add(new ItemValue(ingredients[i]));
            }

            RefreshFilteredList();
        }
        #endregion

        #region overrides
        public override void Update()
        {
            base.Update();

            // F7 runs the tag scan with openFile set, so the results reach both the command print
            // and the text file.
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.F7))
            {
                CompileListOfTagsForSummaries(true);
            }
        }
        #endregion

        #region publics
        /// <summary>
        /// Collects placeholder lines in one StringBuilder, first for rating condition slots and
        /// then for SimpleConditionType values. Each line has the form tag |= Placeholder for ...
        /// and is also sent to Command.Print, so passing false for openFile still reports every gap
        /// on the console.
        /// </summary>
        internal void CompileListOfTagsForSummaries(bool openFile)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < ItemRatingManager.itemRatingConditions.Count; ++i)
            {
                // Entries with a condition count of zero are skipped. For the others, each
                // non-null slot is checked under a tag numbered by that slot; for example, UID
                // 42's second slot gives Item42_Rating2.
                if (ItemRatingManager.itemRatingConditions[i].GetConditionCount() > 0)
                {
                    if (ItemRatingManager.itemRatingConditions[i].firstCondition != null)
                    {
                        CheckTagExists("Item" + ItemRatingManager.itemRatingConditions[i].UID + "_Rating1", ItemRatingManager.itemRatingConditions[i].UID, ItemRatingManager.itemRatingConditions[i].firstCondition, sb);
                    }

                    if (ItemRatingManager.itemRatingConditions[i].secondCondition != null)
                    {
                        CheckTagExists("Item" + ItemRatingManager.itemRatingConditions[i].UID + "_Rating2", ItemRatingManager.itemRatingConditions[i].UID, ItemRatingManager.itemRatingConditions[i].secondCondition, sb);
                    }

                    if (ItemRatingManager.itemRatingConditions[i].thirdCondition != null)
                    {
                        CheckTagExists("Item" + ItemRatingManager.itemRatingConditions[i].UID + "_Rating3", ItemRatingManager.itemRatingConditions[i].UID, ItemRatingManager.itemRatingConditions[i].thirdCondition, sb);
                    }

                    if (ItemRatingManager.itemRatingConditions[i].fourthCondition != null)
                    {
                        CheckTagExists("Item" + ItemRatingManager.itemRatingConditions[i].UID + "_Rating4", ItemRatingManager.itemRatingConditions[i].UID, ItemRatingManager.itemRatingConditions[i].fourthCondition, sb);
                    }
                }
            }

            // Each tag is Condition followed by the enum value's name as returned by
            // GetEnumValueList.
            List<string> conditionTypes = UtilityFunctions.GetEnumValueList(typeof(SimpleConditionType));
            for (int i = 0; i < conditionTypes.Count; ++i)
            {
                if (!TextManager.DoesTextExist("Condition" + conditionTypes[i]))
                {
                    sb.AppendLine("Condition" + conditionTypes[i] + " |= Placeholder for condition");
                    Command.Print("Condition" + conditionTypes[i] + " |= Placeholder for condition");
                }
            }

            if (openFile)
            {
                // The relative path resolves against the parent of the working directory, and an
                // existing file is overwritten. The using block closes the writer before
                // Process.Start is called, so the full text is on disk when the file is opened.
                using (StreamWriter sw = new StreamWriter("..\\" + "RatingConditions" + ".txt"))
                {
                    sw.Write(sb);
                }

                System.Diagnostics.Process.Start("..\\" + "RatingConditions" + ".txt");
            }
        }

        /// <summary>
        /// Adds a line only when TextManager has no text for the tag. The line names the item found
        /// under uid in FullItemLookup and the condition's ToString, so uid must be a key there.
        /// </summary>
        void CheckTagExists(string tag, int uid, ItemRatingConditionBase itemRatingCondition, StringBuilder sb)
        {
            if (!TextManager.DoesTextExist(tag))
            {
                sb.AppendLine(tag + " |= Placeholder for " + LootManager.FullItemLookup[uid].Name + " - " + itemRatingCondition.ToString());
                Command.Print(tag + " |= Placeholder for " + LootManager.FullItemLookup[uid].Name + " - " + itemRatingCondition.ToString());
            }
        }

        protected override void SaveData()
        {
            ItemRatingManager.Save();
        }

        internal override void DrawOverlay(BaseGame game)
        {
            base.DrawOverlay(game);

            // itemIDAtMouse is used as an index into filteredList, and -1 means no row is hovered.
            // Rating text is drawn only while the current column is a Rating_Up column.
            if (itemIDAtMouse != -1)
            {
                if (IsOnRatingColumn())
                {
                    game.DrawStyledString(GetRatingText(), new Vector2(10, 70), TextStyleEnum.SHOP_LIST, TextAlignment.CENTER_ALIGN, null, 0, 1f);
                }
            }

            // There are five counters, one per star level. Index 0 counts rows whose GetMaxRating
            // is 0, shown as 1 star, up to index 4 shown as 5 stars, so GetMaxRating has to stay
            // within 0 to 4. Both the counts and the gossip total cover all of fullDataList, so
            // filtering does not change them.
            List<int> starCounts = new List<int>();
            starCounts.Add(0);
            starCounts.Add(0);
            starCounts.Add(0);
            starCounts.Add(0);
            starCounts.Add(0);
            int gossipCount = 0;

            for (int i = 0; i < fullDataList.Count; ++i)
            {
                starCounts[fullDataList[i].GetMaxRating()]++;
                gossipCount += fullDataList[i].GetGossipCount();
            }

            game.DrawStyledString("1 star " + starCounts[0] + " | 2 star " + starCounts[1] + " | 3 star " + starCounts[2] + " | 4 star " + starCounts[3] + " | 5 star " + starCounts[4] + " | TOTAL " + fullDataList.Count, new Vector2(10, 2), TextStyleEnum.SHOP_LIST, TextAlignment.CENTER_ALIGN, null, 0, 1f);

            // Weights each level by its star number, then subtracts one star per row because every
            // row starts at 1 star, giving the ratings set above that base out of four per row.
            // Example: three rows at indices 0, 2 and 4 give 1 + 3 + 5 = 9, and 9 minus 3 is 6 of
            // 12.
            int setRatings = starCounts[0] + (starCounts[1] * 2) + (starCounts[2] * 3) + (starCounts[3] * 4) + (starCounts[4] * 5);
            game.DrawStyledString((setRatings - fullDataList.Count) + " of " + (fullDataList.Count * 4) + " star ratings setup", new Vector2(BaseGame.GameWindowWidth - 20, 2), TextStyleEnum.SHOP_LIST, TextAlignment.RIGHT_ALIGN, null, 0, 1f);

            game.DrawStyledString(gossipCount + " of " + (fullDataList.Count * 4) + " gossip lines star ratings setup", new Vector2(BaseGame.GameWindowWidth - 20, 70), TextStyleEnum.SHOP_LIST, TextAlignment.RIGHT_ALIGN, null, 0, 1f);
        }

        private string GetRatingText()
        {
            // Every row in this editor is an ItemValue, so the cast holds. The number after
            // _Rating is the column type's distance from Rating_Up_1 plus one, so Rating_Up_1 on
            // item 42 looks up Item42_Rating1.
            int itemID = ((ItemValue)filteredList[itemIDAtMouse]).Pickup.UniqueID;
            string tag = "Item" + itemID + "_Rating" + ((int)columns[currentColumn].type - (int)ColumnType.Rating_Up_1 + 1);

            if (TextManager.DoesTextExist(tag))
            {
                return TextManager.Get(tag);
            }

            // Returned while the tag has no text yet.
            return "Undefined";
        }

        private bool IsOnRatingColumn()
        {
            return columns[currentColumn].type == ColumnType.Rating_Up_1
                || columns[currentColumn].type == ColumnType.Rating_Up_2
                || columns[currentColumn].type == ColumnType.Rating_Up_3
                || columns[currentColumn].type == ColumnType.Rating_Up_4;
        }
        #endregion
    }
}
