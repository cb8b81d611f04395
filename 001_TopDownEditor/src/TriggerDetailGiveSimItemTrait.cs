/*
 * Copies a sim and an item trait onto a NoticeboardGiveSimItemTraitTask and throws an exception
 * for any other task type.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailGiveSimItemTrait : TriggerDetailBase
    {
        [NPC]
        public int SimID;
        public ItemTrait Trait;

        public TriggerDetailGiveSimItemTrait() : base() { }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardGiveSimItemTraitTask daTask = task as NoticeboardGiveSimItemTraitTask;
            if (daTask != null)
            {
                // The sim ID is appended, so several details applied to one task build up a list
                // of sims. Trait is overwritten, so the last detail applied sets it.
                daTask.SimIDs.Add(SimID);
                daTask.Trait = Trait;
                return;
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Give sim {0} the trait {1}", SimID, Trait);
        }
    }
}
