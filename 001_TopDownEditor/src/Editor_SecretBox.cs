/*
 * Table editor for secret boxes, with box content, item ID, star rating and amount, one row per
 * entry in LootManager.SecretBoxes. Adding an entry creates a new box in LootManager and rebuilds
 * every row; saving writes the family secrets.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class Editor_SecretBox : Editor_TableBase
    {
        public Editor_SecretBox()
        {
            Setup();
        }

        /// <summary>
        /// Rows are built before SetupSelected gets the initial index and the callback.
        /// </summary>
        public Editor_SecretBox(int selected, Action<int> setNewConnected)
        {
            Setup();
            SetupSelected(selected, setNewConnected);
        }

        private void Setup()
        {
            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
            columns.Add(new Column { type = ColumnType.BoxContent, Width = 200 });
            columns.Add(new Column { type = ColumnType.ItemID });
            columns.Add(new Column { type = ColumnType.StarRating });
            columns.Add(new Column { type = ColumnType.Amount });
            SetupColumnFiltering();

            SetupFullList();
        }

        private void SetupFullList()
        {
            fullDataList = new List<RowValue>();
            foreach (SecretBoxContents secretBoxContent in LootManager.SecretBoxes)
            {
                fullDataList.Add(new SecretBoxValue(secretBoxContent));
            }
            RefreshFilteredList();
        }

        protected override void SaveData()
        {
            LootManager.SaveFamilySecrets();
        }

        /// <summary>
        /// The whole row list is rebuilt rather than one row appended, so the new box is shown and
        /// the filter is applied again.
        /// </summary>
        protected override void AddEntry()
        {
            LootManager.AddNewSecretBox();
            SetupFullList();
        }

    }
}
