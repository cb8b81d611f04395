/*
 * Edits the moves of one combat entity type. A first dropdown picks the type, a second picks one
 * of its moves from CombatData.MoveData, and the controls below write into that CombatMoveData.
 * SetEntityType clears the container and rebuilds everything, while type changes and list edits
 * queue a rebuild through SetNextEntityType, which Update applies once. CurrentMoveType survives
 * rebuilds of the same type and is reset to the type's first move only when the type changes.
 * Picking a move and then refreshing therefore keeps that move selected.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat;
using TopDownEditor.Editor.Combat;
using static TopDownEditor.Combat.CombatMoveData;

namespace TopDownEditor
{
    public class CombatEditorMoveStatsTab : CombatEditorTab
    {

        public CombatEntityType CurrentEntityType;
        public List<string> EntityTypes = new List<string>();
        public CombatMoveType CurrentMoveType;
        public CombatEntityType? SetNextEntityType;
        public CombatEditorMoveStatsTab() : base("Move Stats")
        {

            EntityTypes = CombatEditorUtil.GetEntityTypes();

            // Starting from Player makes the first SetEntityType(Hob) count as a type change.
            // CurrentMoveType is then set to Hob's first move rather than keeping the enum
            // default.
            CurrentEntityType = CombatEntityType.Player;
            SetEntityType(CombatEntityType.Hob);
        }

        public override void Update()
        {
            base.Update();

            if (SetNextEntityType.HasValue)
            {
                SetEntityType(SetNextEntityType.Value);
                SetNextEntityType = null;
            }
        }

        public void RefreshControls()
        {
            // Re-requests the current type, so the rebuild sees no type change and keeps
            // CurrentMoveType.
            SetNextEntityType = CurrentEntityType;
        }

        public void SetEntityType(CombatEntityType entityType)
        {
            ControlContainer.ClearControls();
            ControlContainer.ControlPaddingX = 5;

            // Compared before CurrentEntityType is overwritten. A different type gives true, while
            // a RefreshControls rebuild such as Hob to Hob gives false.
            bool newEntityType = CurrentEntityType != entityType;
            CurrentEntityType = entityType;

            GUIControlDropdown entityTypeDropdown = new GUIControlDropdown(new Rectangle(0, 0, 250, 25), "Entity Type", EntityTypes.ToArray(), EntityTypes.IndexOf(CurrentEntityType.ToString()));
            entityTypeDropdown.ChangedIndex = (index) =>
            {
                if(Enum.TryParse(entityTypeDropdown.CurrentOption, out CombatEntityType result))
                {
                    SetNextEntityType = result;
                }                
            };
            ControlContainer.AddControlNewLine(entityTypeDropdown);

            // A type with no MoveData entry, or with an empty list, shows only the entity
            // dropdown, and CurrentMoveType is left as it was.
            if (!CombatData.MoveData.TryGetValue(entityType, out List<CombatMoveData> moveData))
            {
                return;
            }

            // Move types in list order. A repeated MoveType appears twice in the dropdown, but
            // IndexOf and the lookup below both resolve to its first occurrence.
            List<CombatMoveType> moveTypes = new List<CombatMoveType>();
            foreach (CombatMoveData data in moveData)
            {
                moveTypes.Add(data.MoveType);
            }

            if(moveTypes.Count == 0)
            {
                return;
            }

            if(newEntityType)
            {
                CurrentMoveType = moveTypes[0];
            }

            GUIControlDropdown moveTypeDropdown = new GUIControlDropdown(new Rectangle(0, 0, 250, 25), "Move Type", moveTypes.Select(m => m.ToString()).ToArray(), moveTypes.IndexOf(CurrentMoveType));
            moveTypeDropdown.ChangedIndex = (index) =>
            {
                // Changing the move sets CurrentMoveType and queues a rebuild of the same entity
                // type. newEntityType is then false, so the choice survives.
                if(Enum.TryParse(moveTypeDropdown.CurrentOption, out CombatMoveType result))
                {
                    CurrentMoveType = result;
                    RefreshControls();
                }                
            };
            ControlContainer.AddControlNewLine(moveTypeDropdown);

            // First throws if no move matches CurrentMoveType. After a type change,
            // CurrentMoveType was just taken from this list, so a match exists.
            CombatMoveData move = CombatData.MoveData[CurrentEntityType].Where(m => m.MoveType == CurrentMoveType).First();

            GUIControlLabel moveSlotLabel = ControlContainer.CreateLabel("Move Slot", 200);
            GUIControlDropdown moveSlotDropdown = ControlContainer.CreateEnumDropdown("Move Slot", move.CharacterMoveType);
            moveSlotDropdown.ChangedIndex = (index) =>
            {
                if(Enum.TryParse(moveSlotDropdown.CurrentOption, out CombatMoves result))
                {
                    move.CharacterMoveType = result;
                }
            };            
            ControlContainer.AddControlNewLine(moveSlotLabel);
            ControlContainer.AddControlSameLine(moveSlotDropdown);


            GUIControlLabel targetTypeLabel = ControlContainer.CreateLabel("Target Type", 200);
            GUIControlDropdown targetTypeDropdown = ControlContainer.CreateEnumDropdown("Target Type", move.TargetType);
            targetTypeDropdown.ChangedIndex = (index) =>
            {
                if(Enum.TryParse(targetTypeDropdown.CurrentOption, out CombatTargetType result))
                {
                    move.TargetType = result;
                }                
            };
            ControlContainer.AddControlNewLine(targetTypeLabel);
            ControlContainer.AddControlSameLine(targetTypeDropdown);


            // Initialised here because the trigger list controls further down edit this list in
            // place.
            if (move.TriggerTypes == null)
            {
                move.TriggerTypes = new List<CombatMoveTriggerType>();
            }

            GUIControlLabel weightingLabel = ControlContainer.CreateLabel("Weighting", 200);
            GUIControlTextBox weightingTextbox = ControlContainer.CreateTextbox(move.Weighting.ToString(), 200);
            weightingTextbox.NameChanged = (text) =>
            {
                if(Int32.TryParse(text, out int result))
                {
                    move.Weighting = result;
                }                
            };
            ControlContainer.AddControlNewLine(weightingLabel);
            ControlContainer.AddControlSameLine(weightingTextbox);

            ControlContainer.CreateEnumListControls("Trigger Type", "Add Trigger Type", move.TriggerTypes, RefreshControls);

            GUIControlLabel triggerValueLabel = ControlContainer.CreateLabel("Trigger Value", 200);
            // A null TriggerValue shows as an empty box.
            GUIControlTextBox triggerValueTextbox = ControlContainer.CreateTextbox(move.TriggerValue.HasValue ? move.TriggerValue.Value.ToString() : "", 200);
            triggerValueTextbox.NameChanged = (text) =>
            {
                // Any text that isn't an integer, including an empty box, clears TriggerValue to
                // null. The other numeric fields instead keep their last value.
                if (Int32.TryParse(text, out int result))
                {
                    move.TriggerValue = result;
                }
                else
                {
                    move.TriggerValue = null;
                }
            };
            ControlContainer.AddControlNewLine(triggerValueLabel);
            ControlContainer.AddControlSameLine(triggerValueTextbox);

            
            GUIControlCheckbox blockableCheckbox = ControlContainer.CreateCheckbox("Blockable?", move.IsBlockable, 200);
            blockableCheckbox.EnabledChanged = () =>
            {
                move.IsBlockable = blockableCheckbox.Checked;
            };
            ControlContainer.AddControlNewLine(blockableCheckbox);

            GUIControlCheckbox canRepeatCheckbox = ControlContainer.CreateCheckbox("Can Repeat?", move.CanRepeat, 200);
            canRepeatCheckbox.EnabledChanged = () =>
            {
                move.CanRepeat = canRepeatCheckbox.Checked;
            };
            ControlContainer.AddControlNewLine(canRepeatCheckbox);

            GUIControlDropdown parryableDropdown = ControlContainer.CreateEnumDropdown("Parryable?", move.IsParryable);
            parryableDropdown.ChangedIndex = (index) =>
            {
                if(Enum.TryParse(parryableDropdown.CurrentOption, out ParryTypes result))
                {
                    move.IsParryable = result;
                }                
            };
            ControlContainer.AddControlNewLine(parryableDropdown);

            // Tags and AbilityEffects get empty collections when null, so the controls and the
            // loop below never see null.
            if(move.Tags == null)
            {
                move.Tags = new HashSet<CombatMoveTagType>();
            }
            ControlContainer.CreateEnumListControls("Tags", "Add Tag", move.Tags, RefreshControls);

            if(move.AbilityEffects == null)
            {
                move.AbilityEffects = new List<CombatAbilityEffect>();
            }
            // Only AbilityEffectDamage entries get controls, one stats list for each such effect's
            // BaseDamage. Other effect types are skipped.
            foreach(CombatAbilityEffect abilityEffect in move.AbilityEffects)
            {
                if(abilityEffect is AbilityEffectDamage damage)
                {
                    ControlContainer.CreateStatsListControls("Damage", damage.BaseDamage);
                }
            }
        }
    }
}
