/*
 * Noticeboard task that counts three-hit combos in one dungeon type and completes when enough have
 * been counted. OnCombatCombo bumps CurrentCombos only for the matching dungeon, and Update turns
 * the count into completion. The name and description are built from localised templates with the
 * dungeon name and both counts filled in.
 */
using System;

using MonoProtoFramework;

using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    public class NoticeboardCombatComboTask : NoticeboardTask
    {
        public CombatDungeonType DungeonType;
        public int CombosNeeded;
        public int CurrentCombos;

        public NoticeboardCombatComboTask()
        {
            
        }

        public NoticeboardCombatComboTask(int triggerUID) : base(triggerUID)
        {
            
        }

        public override CombatDungeonType? GetDungeonType()
        {
            return DungeonType;
        }
        
        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.CombatCombos;
        }

        internal string GetTaskName()
        {
            string text = TextManager.GetLinesByKey("3_HIT_COMBOS_TASK_NAME")[0].String;
            // The key is the text DUNGEON_NAME_ followed by the DungeonType member name, and the
            // first line found is used.
            string dungeonNameText = TextManager.GetLinesByKey(String.Format("DUNGEON_NAME_{0}", DungeonType))[0].String;

            // Placeholders are replaced one after another. Nothing caps CurrentCombos, so
            // {CURRENT} can show more than {MAX}.
            return text.Replace("{DUNGEONNAME}", dungeonNameText).Replace("{MAX}", CombosNeeded.ToString()).Replace("{CURRENT}", CurrentCombos.ToString());
        }

        internal string GetTaskDesc()
        {
            string text = TextManager.GetLinesByKey("3_HIT_COMBOS_TASK_DESC")[0].String;
            string dungeonNameText = TextManager.GetLinesByKey(String.Format("DUNGEON_NAME_{0}", DungeonType))[0].String;

            return text.Replace("{DUNGEONNAME}", dungeonNameText).Replace("{MAX}", CombosNeeded.ToString()).Replace("{CURRENT}", CurrentCombos.ToString());
        }

        /// <summary>
        /// The short name serves as display and pinned text, while the description feeds the
        /// noticeboard and the display description.
        /// </summary>
        protected override string InternalGetTaskDisplayText()
        {
            return GetTaskName();
        }

        protected override string InternalGetNoticeboardText()
        {
            return GetTaskDesc();
        }

        internal override void LogTaskComplete()
        {
            
        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        protected override string InternalGetPinnedTaskText()
        {
            return GetTaskName();
        }

        protected override string InternalGetDisplayDescription()
        {
            return GetTaskDesc();
        }

        internal override void OnCombatCombo(CombatDungeonType dungeonType)
        {
            if (dungeonType == DungeonType)
            {
                CurrentCombos++;
            }
        }

        internal override void Update()
        {
            // With CombosNeeded at zero or below, the task completes on its first Update.
            if (CurrentCombos >= CombosNeeded)
            {
                Completed = true;
            }
        }
        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
