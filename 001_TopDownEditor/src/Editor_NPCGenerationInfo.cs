/*
 * Table editor for NPC generation data: spawn region, spouse, two parents, death age and life-sim
 * exclusion. Rows come from permanent sims that are ScriptSim_NPC and not in
 * UI_NPCOverview.SpecialSecretCharacter, keyed by UniqueID and labelled by Name. Saving writes the
 * NPC info presets.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace TopDownEditor
{
    class Editor_NPCGenerationInfo : Editor_TableBase
    {
        public Editor_NPCGenerationInfo()
        {
            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
            columns.Add(new Column { type = ColumnType.SpawnRegion, Width = 200 });
            columns.Add(new Column { type = ColumnType.Spouse });
            columns.Add(new Column { type = ColumnType.Parent1 });
            columns.Add(new Column { type = ColumnType.Parent2 });
            columns.Add(new Column { type = ColumnType.DeathAge }); 
            columns.Add(new Column { type = ColumnType.ExcludeLifeSim });


            SetupColumnFiltering();

            fullDataList = new List<RowValue>();
            foreach (ScriptSimBase scriptSimBase in SimManager.PermanentSims)
            {
                // The as-cast yields null for sims that are not NPCs, and the check below skips
                // them.
                ScriptSim_NPC scriptSim_NPC = scriptSimBase as ScriptSim_NPC;
                if (scriptSim_NPC != null && !UI_NPCOverview.SpecialSecretCharacter.Contains(scriptSim_NPC.UniqueID))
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
