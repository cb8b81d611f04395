/*
 * Copies an item trait onto a NoticeboardCookingTask and throws an exception for any other task
 * type. GetDisplayInfo names the trait in its summary.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailHasTrait : TriggerDetailBase
    {
        public ItemTrait ItemTrait;

        public TriggerDetailHasTrait()
        {

        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Item has trait {0}", ItemTrait);
        }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCookingTask noticeTask = task as NoticeboardCookingTask;

            if (noticeTask != null)
            {
                noticeTask.ItemTrait = ItemTrait;
            }
            else
                throw new System.Exception();
        }
    }
}
