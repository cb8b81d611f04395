/*
 * Copies the editor-chosen dance type onto an annual dance task, and GetDisplayInfo renders that
 * type in a summary; handing AdjustTask any other task type throws a bare Exception.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerDetailAnnualDance : TriggerDetailBase
    {
        public AnnualDanceType DanceType;

        internal override string GetDisplayInfo()
        {
            return string.Format("Participate in the {0} dance", DanceType);
        }

        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardAnnualDanceTask)
            {
                NoticeboardAnnualDanceTask t = task as NoticeboardAnnualDanceTask;
                t.DanceType = DanceType;
            }
            else
            {
                throw new Exception();
            }
        }
    }
}
