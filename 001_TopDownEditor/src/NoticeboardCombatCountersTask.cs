/*
 * Noticeboard task that tracks counter attacks made in one dungeon type. Each OnCombatCounter call
 * for the matching dungeon adds one to CurrentCounters, and Update marks the task complete once
 * CountersNeeded is reached. The texts fill {DUNGEONNAME}, {MAX} and {CURRENT} into localised
 * counter-attack templates.
 */
using System;

using MonoProtoFramework;

using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    public class NoticeboardCombatCountersTask : NoticeboardTask
    {
        public CombatDungeonType DungeonType;
        public int CountersNeeded;
        /// <summary>
        /// Saved progress, incremented without limit by OnCombatCounter.
        /// </summary>
        public int CurrentCounters;

        public NoticeboardCombatCountersTask()
        {
            
        }

        public NoticeboardCombatCountersTask(int triggerUID) : base(triggerUID)
        {
            
        }

        public override CombatDungeonType? GetDungeonType()
        {
            return DungeonType;
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.CombatCounters;
        }

        internal string GetTaskName()
        {
            string text = TextManager.GetLinesByKey("COUNTER_ATTACKS_TASK_NAME")[0].String;
            // The dungeon's display name comes from a key joined from DUNGEON_NAME_ and the
            // DungeonType member name.
            string dungeonNameText = TextManager.GetLinesByKey(String.Format("DUNGEON_NAME_{0}", DungeonType))[0].String;

            return text.Replace("{DUNGEONNAME}", dungeonNameText).Replace("{MAX}", CountersNeeded.ToString()).Replace("{CURRENT}", CurrentCounters.ToString());
        }

        internal string GetTaskDesc()
        {
            string text = TextManager.GetLinesByKey("COUNTER_ATTACKS_TASK_DESC")[0].String;
            string dungeonNameText = TextManager.GetLinesByKey(String.Format("DUNGEON_NAME_{0}", DungeonType))[0].String;

            return text.Replace("{DUNGEONNAME}", dungeonNameText).Replace("{MAX}", CountersNeeded.ToString()).Replace("{CURRENT}", CurrentCounters.ToString());
        }

        /// <summary>
        /// Name text covers display and pinned text; description text covers the noticeboard and
        /// the display description.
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

        internal override void OnCombatCounter(CombatDungeonType dungeonType)
        {
            // Counters in any other dungeon type are ignored.
            if (dungeonType == DungeonType)
            {
                CurrentCounters++;
            }
        }

        internal override void Update()
        {
            // Completion only ever turns on, and a target of zero completes the task at once.
            if (CurrentCounters >= CountersNeeded)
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
