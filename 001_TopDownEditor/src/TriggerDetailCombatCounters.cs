/*
 * Copies a dungeon and a counter-attack count onto a NoticeboardCombatCountersTask, where Quantity
 * becomes CountersNeeded. Any other task type throws an exception. GetDungeonType reports the
 * configured dungeon, and GetDisplayInfo prints it with the quantity.
 */
using MonoProtoFramework;
using System;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    public class TriggerDetailCombatCounters : TriggerDetailBase
    {
        public CombatDungeonType DungeonType;
        /// <summary>
        /// The Counter attribute carries the bounds 1 and 100 for this value.
        /// </summary>
        [Counter(1, 100)]
        public int Quantity = 1;

        public TriggerDetailCombatCounters() : base() { }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCombatCountersTask daTask = task as NoticeboardCombatCountersTask;
            if (daTask != null)
            {
                daTask.DungeonType = DungeonType;
                daTask.CountersNeeded = Quantity;
                return;
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Do combat counters in {0} x{1}", DungeonType, Quantity);
        }

        public override CombatDungeonType? GetDungeonType()
        {
            return DungeonType;
        }
    }
}
