/*
 * Table editor for potion colour, temperature change and powder material of the items in
 * LootManager.EAItems. Saving hands all mappings to ItemPropertyManager.
 */
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
    class Editor_ItemProperties : Editor_TableBase
    {
        public Editor_ItemProperties()
        {
            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
            columns.Add(new Column { type = ColumnType.PotionColour });
            columns.Add(new Column { type = ColumnType.TemperatureChange });
            columns.Add(new Column { type = ColumnType.PowderMaterial });
            SetupColumnFiltering();

            fullDataList = new List<RowValue>();
            foreach (PickupableObject item in LootManager.EAItems)
            {
                // Only items passing the APOTH_CRAFTING filter get a row, so no other item can be
                // edited here.
                if (Component_Inventory.MatchesFilter(item, FilterForItems.APOTH_CRAFTING, false))
                {
                    fullDataList.Add(new ItemValue(item));
                }
            }
            RefreshFilteredList();
        }

        protected override void SaveData()
        {
            ItemPropertyManager.SaveAllItemPropertyMappings();
        }
    }
}
