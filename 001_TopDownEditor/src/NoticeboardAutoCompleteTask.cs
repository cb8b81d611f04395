/*
 * An auto-complete noticeboard task: it reports the AutoComplete type, needs no item or delivery,
 * and marks itself Completed on the first Update call.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NoticeboardAutoCompleteTask : NoticeboardTask
    {
        public NoticeboardAutoCompleteTask()
        {

        }
        public NoticeboardAutoCompleteTask(int triggerUID) : base(triggerUID) { }
        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.AutoComplete;
        }
        internal override void LogTaskComplete()
        {
        }
        internal override bool RequiresItemDelivery()
        {
            return false;
        }
        /// <summary>
        /// No condition is checked, so the task completes on whichever tick first updates it.
        /// </summary>
        internal override void Update()
        {
            Completed = true;
        }
        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
