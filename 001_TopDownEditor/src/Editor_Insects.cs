/*
 * Table editor for insects with one row per entry in SimManager.InsectSpriteLookup, showing name,
 * spawn region, a spawn condition and a stat. Saving writes the insect file, then rebuilds each
 * map's day and night insect lists from the active insects before saving the world overview.
 */
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
    class Editor_Insects: Editor_TableBase
    {
        public Editor_Insects()
        {
            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
            columns.Add(new Column { type = ColumnType.SpawnRegion, Width = 200 });
            columns.Add(new Column { type = ColumnType.SpawnCondition1, Width = 200 });
            columns.Add(new Column { type = ColumnType.Stat1, Width = 200 });
            SetupColumnFiltering();

            fullDataList = new List<RowValue>();
            foreach (KeyValuePair<int, SimManager.Insect> kvp in SimManager.InsectSpriteLookup)
            {
                fullDataList.Add(new InsectValue(kvp.Value));
            }
            RefreshFilteredList();
        }

        protected override void SaveData()
        {
            SimManager.SaveInsects("Insects.xml");

            // Each map's lists are emptied and refilled, so they match the current insect
            // settings. Hub levels take insects of region HUB or NONE; other levels take insects
            // of the level's own region or NONE, so NONE insects reach every map.
            foreach (OverviewMap map in GameStateGameModeEditor.currentOverview.allMaps)
            {
                map.DayInsects.Clear();
                map.NightInsects.Clear();    
                foreach (KeyValuePair<int, SimManager.Insect> kvp in SimManager.InsectSpriteLookup)
                {
                    if (kvp.Value.Active)
                    {
                        if (GameStateGameModeEditor.currentOverview.IsHubLevel(map.UniqueID))
                        {
                            if (kvp.Value.Region == RegionRep.HUB || kvp.Value.Region == RegionRep.NONE)
                            {
                                AddToList(map, kvp.Value);
                            }
                        }
                        else if (GameStateGameModeEditor.currentOverview.GetRegionForLevel(map.UniqueID) == kvp.Value.Region || kvp.Value.Region == RegionRep.NONE)
                        {   
                            AddToList(map, kvp.Value);
                        }
                    }
                }
            }

            // The overview is saved only after all lists are rebuilt, so the new lists are what
            // gets written.
            GameStateGameModeEditor.currentOverview.Save();

            BaseGame.AddBanner("Saving Data\\Insects.xml + Data\\Maps\\World.xml");
        }

        /// <summary>
        /// The UID goes to the day or night list by the insect's list type; any other list type is
        /// added to neither.
        /// </summary>
        private static void AddToList(OverviewMap map, SimManager.Insect insect)
        {
            if (insect.GetListType() == SimManager.InsectList.Day)
            {
                map.DayInsects.Add(insect.UID);
            }
            else if (insect.GetListType() == SimManager.InsectList.Night)
            {
                map.NightInsects.Add(insect.UID);
            }
        }
    }
}
