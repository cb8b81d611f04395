/*
 * Copies a dungeon and a combo count onto a NoticeboardCombatComboTask, where Quantity becomes
 * CombosNeeded. Any other task type throws an exception. GetDungeonType reports the configured
 * dungeon, and GetDisplayInfo prints it with the quantity, for example "x5".
 */
using MonoProtoFramework;
using System;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    public class TriggerDetailCombatCombos : TriggerDetailBase
    {
        public CombatDungeonType DungeonType;
        /// <summary>
        /// The Counter attribute carries the bounds 1 and 100 for this value.
        /// </summary>
        [Counter(1, 100)]
        public int Quantity = 1;

        public TriggerDetailCombatCombos() : base() { }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCombatComboTask daTask = task as NoticeboardCombatComboTask;
            if (daTask != null)
            {
                daTask.DungeonType = DungeonType;
                daTask.CombosNeeded = Quantity;
                return;
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Do combat combos in {0} x{1}", DungeonType, Quantity);
        }

        public override CombatDungeonType? GetDungeonType()
        {
            return DungeonType;
        }
    }
}
