/*
 * Sets up the table editor for growable presets, with a name column and one column for each of the
 * four seasons. Before the columns are built, it runs CheckXmlIncludesAllTypes for
 * ItemRatingConditionBase. SaveData writes all presets back through
 * GrowablePresetManager.SavePresets.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class Editor_Growables : Editor_TableBase
    {
        #region publics
        public Editor_Growables()
        {
            UtilityFunctions.CheckXmlIncludesAllTypes<ItemRatingConditionBase>();

            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
            columns.Add(new Column { type = ColumnType.Spring});
            columns.Add(new Column { type = ColumnType.Summer });
            columns.Add(new Column { type = ColumnType.Autumn });
            columns.Add(new Column { type = ColumnType.Winter });
            SetupColumnFiltering();

            fullDataList = new List<RowValue>();

            // Each preset is wrapped in a GrowableValue, so the rows keep the order of
            // GrowablePresetManager.presets.
            foreach (GrowablePreset gp in GrowablePresetManager.presets)
            {
                fullDataList.Add(new GrowableValue(gp));
            }

            RefreshFilteredList();
        }
        #endregion

        #region overrides
        protected override void SaveData()
        {
            GrowablePresetManager.SavePresets();
        }
        #endregion
    }
}
