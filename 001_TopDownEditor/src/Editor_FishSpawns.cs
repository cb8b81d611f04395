/*
 * Sets up a spreadsheet-style editor over fish items, with a wide name column followed by spawn
 * region, spawn circumstance and four spawn-condition columns. The constructor builds the columns
 * and calls SetupColumnFiltering before any rows exist. It then fills fullDataList with one
 * ItemValue per fish and calls RefreshFilteredList last, so the visible list is ready once
 * construction ends. SaveData always saves through FishSpawnManager, and saves item traits as well
 * only when a Rating_Up column is present.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class Editor_FishSpawns : Editor_TableBase
    {
        #region publics
        public Editor_FishSpawns()
        {
            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 300 });
            columns.Add(new Column { type = ColumnType.SpawnRegion });
            columns.Add(new Column { type = ColumnType.SpawnCircumstance});
            columns.Add(new Column { type = ColumnType.SpawnCondition1 });
            columns.Add(new Column { type = ColumnType.SpawnCondition2 });
            columns.Add(new Column { type = ColumnType.SpawnCondition3 });
            columns.Add(new Column { type = ColumnType.SpawnCondition4 });
            SetupColumnFiltering();

            fullDataList = new List<RowValue>();

            #region create fish list
            // order alphabetically
            List<PickupableObject> ingredients = new List<PickupableObject>();
            // Only pickups whose typeOfPickup is FISH become rows; every other item in EAItems is
            // skipped.
            foreach (PickupableObject po in LootManager.EAItems)
            {
                if (po.typeOfPickup == PickupType.FISH)
                {
                    ingredients.Add(po);
                }
            }

            // The rows are ordered alphabetically by Name using string.CompareTo, which compares
            // by culture rather than by raw character codes.
            ingredients.Sort(
                delegate (PickupableObject setA, PickupableObject setB)
                {
                    return setA.Name.CompareTo(setB.Name);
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
        protected override void SaveData()
        {
            FishSpawnManager.Save();

            // Calls ItemTraitManager.Save at most once, stopping at the first column of any of the
            // four Rating_Up types.
            for (int i = 0; i < columns.Count; ++i)
            {
                if (columns[i].type == ColumnType.Rating_Up_1 || columns[i].type == ColumnType.Rating_Up_2 || columns[i].type == ColumnType.Rating_Up_3 || columns[i].type == ColumnType.Rating_Up_4)
                {
                    ItemTraitManager.Save();
                    break;
                }
            }
        }
        #endregion
    }
}
