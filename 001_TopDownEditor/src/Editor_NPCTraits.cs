/*
 * Table editor for three traits, a personality trait and ten stats per NPC. Rows are built the
 * same way as the generation-info table. CustomCompile overwrites every row's preset Traits with
 * traits derived from its base stats, and saving writes the NPC info presets.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    class Editor_NPCTraits : Editor_TableBase
    {
        public Editor_NPCTraits()
        {
            columns = new List<Column>();
            columns.Add(new Column { type = ColumnType.RowName, Width = 250 });
            columns.Add(new Column { type = ColumnType.SpawnRegion, Width = 200 });
            columns.Add(new Column { type = ColumnType.Trait_1 });
            columns.Add(new Column { type = ColumnType.Trait_2 });
            columns.Add(new Column { type = ColumnType.Trait_3 });
            columns.Add(new Column { type = ColumnType.PersonalityTrait_1 });
            columns.Add(new Column { type = ColumnType.Stat1, Width = 80 });
            columns.Add(new Column { type = ColumnType.Stat2, Width = 80 });
            columns.Add(new Column { type = ColumnType.Stat3, Width = 80 });
            columns.Add(new Column { type = ColumnType.Stat4, Width = 80 });
            columns.Add(new Column { type = ColumnType.Stat5, Width = 80 });
            columns.Add(new Column { type = ColumnType.Stat6, Width = 80 });
            columns.Add(new Column { type = ColumnType.Stat7, Width = 80 });
            columns.Add(new Column { type = ColumnType.Stat8, Width = 80 });
            columns.Add(new Column { type = ColumnType.Stat9, Width = 80 });
            columns.Add(new Column { type = ColumnType.Stat10, Width = 80 });
            SetupColumnFiltering();

            fullDataList = new List<RowValue>();
            foreach (ScriptSimBase scriptSimBase in SimManager.PermanentSims)
            {
                ScriptSim_NPC scriptSim_NPC = scriptSimBase as ScriptSim_NPC;
                if (scriptSim_NPC != null && !UI_NPCOverview.SpecialSecretCharacter.Contains(scriptSim_NPC.UniqueID))
                {
                    fullDataList.Add(new NPCValue(scriptSim_NPC.UniqueID, scriptSim_NPC.Name));
                }
            }
            RefreshFilteredList();
        }

        /// <summary>
        /// Walks fullDataList, not the filtered list, so every NPC is recomputed whatever filter is
        /// set. The cast to NPCValue holds because the constructor adds only NPCValue rows.
        /// </summary>
        protected override void CustomCompile()
        {
            for (int i = 0; i < fullDataList.Count; i++)
            {
                NPCValue npcValue = fullDataList[i] as NPCValue;
                // Stats are passed in a fixed order: intelligence, strength, stamina, barter,
                // charm, accuracy, constitution, toughness, speed, virility, then true. Traits
                // entered by hand in the trait columns are replaced by this result.
                npcValue.preset.Traits = ScriptSim_NPC.GenerateTraits(ScriptSim_NPC.GetTraitsFromStats(npcValue.preset.BASE_INTELLIGENCE,
                    npcValue.preset.BASE_STRENGTH, npcValue.preset.BASE_STAMINA, npcValue.preset.BASE_BARTER, npcValue.preset.BASE_CHARM,
                    npcValue.preset.BASE_ACCURACY, npcValue.preset.BASE_CONSTITUTION, npcValue.preset.BASE_TOUGHNESS, npcValue.preset.BASE_SPEED,
                    npcValue.preset.BASE_VIRILITY, true));
            }
        }

        protected override void SaveData()
        {
            NPCInfoManager.SaveNPCInfoPresets();
        }
    }
}
