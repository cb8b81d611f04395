/*
 * Builds a table editor over date locations, with a name column followed by level, location, name,
 * wheel section and amount columns. Columns and their filtering are set up first, then one
 * PlaceValue row is added for each DatePlace from DatePlaceManager.GetAllDateLocations.
 * RefreshFilteredList then builds the visible list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class Editor_LevelLocationDelight : Editor_TableBase
    {
        public Editor_LevelLocationDelight()
        {
            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
            columns.Add(new Column { type = ColumnType.Level });
            columns.Add(new Column { type = ColumnType.Location });
            columns.Add(new Column { type = ColumnType.Name });
            columns.Add(new Column { type = ColumnType.Wheel_Section });
            columns.Add(new Column { type = ColumnType.Amount });
            SetupColumnFiltering();

            fullDataList = new List<RowValue>();
            IEnumerable<DatePlace> locations = DatePlaceManager.GetAllDateLocations();
            foreach (DatePlace dp in locations)
            {
                fullDataList.Add(new PlaceValue(dp));
            }

            RefreshFilteredList();
        }

        protected override void SaveData()
        {

        }
    }
}
