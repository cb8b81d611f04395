/*
 * Builds and rebuilds an editor panel for the stats of one combat entity type, writing each edit
 * straight into that type's CombatEntityData in CombatData.EntityStatsData. SetEntityType clears
 * the container and recreates every control for the chosen type. Dropdown changes and list edits
 * do not call it directly. They store a pending type in SetNextEntityType, which Update applies
 * once and then clears. The constructor builds the first panel for Hob.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat;
using TopDownEditor.Editor.Combat;

namespace TopDownEditor
{
    public class CombatEditorEntityStatsTab : CombatEditorTab
    {

        public CombatEntityType CurrentEntityType;
        public System.Collections.Generic.List<string> EntityTypes = new List<string>();
        /// <summary>
        /// Pending type to rebuild for. It is non-null only between a request and the next Update,
        /// which reads it once and resets it.
        /// </summary>
        public CombatEntityType? SetNextEntityType;
        public CombatEditorEntityStatsTab() : base("Entity Stats")
        {

            EntityTypes = CombatEditorUtil.GetEntityTypes();
            SetEntityType(CombatEntityType.Hob);
        }

        public override void Update()
        {
            base.Update();

            // Rebuilding here, rather than inside a control callback, keeps the container from
            // being cleared while one of its own controls is still handling an event.
            if(SetNextEntityType.HasValue)
            {
                SetEntityType(SetNextEntityType.Value);
                SetNextEntityType = null;
            }
        }

        public void RefreshControls()
        {
            // Queues a rebuild of the current type instead of rebuilding at once. It is passed as
            // the callback to the enum list controls below.
            SetNextEntityType = CurrentEntityType;
        }

        public void SetEntityType(CombatEntityType entityType)
        {
            ControlContainer.ClearControls();
            ControlContainer.ControlPaddingX = 5;


            CurrentEntityType = entityType;

            // The preselected index is the position of the enum's name in EntityTypes, so the
            // current type is only found if the list holds CombatEntityType names.
            GUIControlDropdown entityTypeDropdown = new GUIControlDropdown(new Rectangle(0, 0, 250, 25), "Entity Type", EntityTypes.ToArray(), EntityTypes.IndexOf(CurrentEntityType.ToString()));
            entityTypeDropdown.ChangedIndex = (index) =>
            {
                // Options that don't parse as a CombatEntityType are ignored, and the panel stays
                // as it is.
                if (Enum.TryParse(entityTypeDropdown.CurrentOption, out CombatEntityType result))
                {
                    SetNextEntityType = result;
                }
            };

            // The type must have an entry in EntityStatsData, because this lookup is not guarded.
            CombatEntityData entityStats = CombatData.EntityStatsData[CurrentEntityType];            
            ControlContainer.AddControlNewLine(entityTypeDropdown);

            // Adds a label row, then one textbox per list element on the same line. For example,
            // three Health values give a label and three boxes.
            void StatLine(string label, List<int> stats)
            {
                GUIControlLabel statLabel = ControlContainer.CreateLabel(label, 200);
                ControlContainer.AddControlNewLine(statLabel);

                for (int i = 0; i < stats.Count; i++)
                {
                    // Copy of the loop index for the closure. Capturing i would give every handler
                    // its final value, equal to stats.Count, and writing at that index would
                    // throw.
                    int statIndex = i;
                    GUIControlTextBox statTextbox = ControlContainer.CreateStatTextbox(stats[statIndex].ToString());
                    statTextbox.NameChanged = (name) =>
                    {
                        // Text that isn't a whole number, such as an empty box mid-edit, is
                        // skipped, and the last valid value stays in the list.
                        if (!Int32.TryParse(name, out int result))
                        {
                            return;
                        }

                        // Writes into the same List instance the base stats hold, so the change is
                        // visible through entityStats.BaseStats without reassigning anything.
                        stats[statIndex] = result;
                    };
                    ControlContainer.AddControlSameLine(statTextbox);
                }
            }

            StatLine("Health", entityStats.BaseStats.Health);
            StatLine("Strength", entityStats.BaseStats.Strength);
            StatLine("Speed", entityStats.BaseStats.Speed);
            StatLine("Intelligence", entityStats.BaseStats.Intelligence);
            StatLine("Accuracy", entityStats.BaseStats.Accuracy);
            StatLine("Toughness", entityStats.BaseStats.Toughness);
            StatLine("Constitution", entityStats.BaseStats.Constitution);
            StatLine("Stamina", entityStats.BaseStats.StaminaRechargeRate);

            GUIControlLabel expOnDeathLabel = ControlContainer.CreateLabel("Exp On Death", 200);
            GUIControlTextBox expOnDeathTextbox = ControlContainer.CreateStatTextbox(entityStats.ExpOnDeath.ToString());
            expOnDeathTextbox.NameChanged = (name) =>
            {
                if (!Int32.TryParse(name, out int result))
                {
                    return;
                }

                entityStats.ExpOnDeath = result;
            };
            ControlContainer.AddControlNewLine(expOnDeathLabel);
            ControlContainer.AddControlSameLine(expOnDeathTextbox);

            GUIControlLabel maxPerRoomLabel = ControlContainer.CreateLabel("Max Per Room", 200);
            GUIControlTextBox maxPerRoomTextbox = ControlContainer.CreateStatTextbox(entityStats.MaxPerRoom.ToString());
            maxPerRoomTextbox.NameChanged = (name) =>
            {
                if (!Int32.TryParse(name, out int result))
                {
                    return;
                }

                entityStats.MaxPerRoom = result;
            };
            ControlContainer.AddControlNewLine(maxPerRoomLabel);
            ControlContainer.AddControlSameLine(maxPerRoomTextbox);

            // Null collections are replaced before use so the list controls edit a collection
            // stored on entityStats.
            if(entityStats.ValidSpawns == null)
            {
                entityStats.ValidSpawns = new List<CharacterNode.Locations>();
            }            
            ControlContainer.CreateEnumListControls("Spawn Location", "Add Spawn", entityStats.ValidSpawns, RefreshControls);

            if (entityStats.Tags == null)
            {
                entityStats.Tags = new HashSet<CombatEntityTagType>();
            }
            ControlContainer.CreateEnumListControls("Tags", "Add Tag", entityStats.Tags, RefreshControls);
        }
    }
}
