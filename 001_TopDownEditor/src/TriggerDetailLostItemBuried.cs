/*
 * Copies the buried flag onto a lost-item task and describes it as text; AdjustTask throws a bare
 * Exception for any other task type.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerDetailLostItemBuried : TriggerDetailBase
    {
        public bool IsBuried;

        internal override string GetDisplayInfo()
        {
            // The bool formats as True or False.
            return string.Format("The lost item is buried: {0}", IsBuried);
        }

        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardLostItemTask)
            {
                NoticeboardLostItemTask t = task as NoticeboardLostItemTask;
                t.IsBuried = IsBuried;
            }
            else
            {
                throw new Exception();
            }
        }
    }
}
