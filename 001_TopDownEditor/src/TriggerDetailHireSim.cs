/*
 * Copies the chosen sim ID onto a NoticeboardHireSimTask and throws an exception for any other
 * task type. The default of 8 matches the task's own default SimID.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailHireSim : TriggerDetailBase
    {
        [NPC]
        public int SimID = 8;

        public TriggerDetailHireSim() : base() { }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardHireSimTask daTask = task as NoticeboardHireSimTask;
            if (daTask != null)
            {
                daTask.SimID = SimID;
                return;
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Hire sim {0}", SimID);
        }
    }
}
