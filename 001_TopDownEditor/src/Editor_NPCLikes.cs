/*
 * Table editor for three likes and three dislikes per NPC next to its spawn region, with one row
 * per qualifying permanent NPC sim. Saving writes the same NPC info presets as the other NPC
 * tables.
 */
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
    class Editor_NPCLikes : Editor_TableBase
    {
        public Editor_NPCLikes()
        {
            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
            columns.Add(new Column { type = ColumnType.SpawnRegion, Width = 200 });
            columns.Add(new Column { type = ColumnType.Like_1 });
            columns.Add(new Column { type = ColumnType.Like_2 });
            columns.Add(new Column { type = ColumnType.Like_3 });
            columns.Add(new Column { type = ColumnType.Dislike_1 });
            columns.Add(new Column { type = ColumnType.Dislike_2 });
            columns.Add(new Column { type = ColumnType.Dislike_3 });
            SetupColumnFiltering();

            fullDataList = new List<RowValue>();
            foreach (ScriptSimBase scriptSimBase in SimManager.PermanentSims)
            {
                ScriptSim_NPC scriptSim_NPC = scriptSimBase as ScriptSim_NPC;
                // Left out are NPCs whose associated region is a Fae region, the four NPCs named
                // in the IsNPC calls, and any for which IsMaster is true.
                if (scriptSim_NPC != null && !GameStatePlayGame.IsFaeRegion((RegionRep)scriptSim_NPC.EditorGetAssociatedRegion())
                    && !scriptSim_NPC.IsNPC(NPCLookup.Priest) && !scriptSim_NPC.IsNPC(NPCLookup.Gnome_Edmunds) && !scriptSim_NPC.IsNPC(NPCLookup.Pott) 
                    && !scriptSim_NPC.IsNPC(NPCLookup.Tinker) && !scriptSim_NPC.IsMaster())
                {
                    fullDataList.Add(new NPCValue(scriptSim_NPC.UniqueID, scriptSim_NPC.Name));
                }
            }
            RefreshFilteredList();
        }

        protected override void SaveData()
        {
            NPCInfoManager.SaveNPCInfoPresets();
        }
    }
}
