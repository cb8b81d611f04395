/*
 * A scripted event task with no data of its own. Its Update is empty, it never sets Completed
 * here, and it requires no items.
 */
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class NoticeboardScriptedEventTask : NoticeboardTask
    {
        public NoticeboardScriptedEventTask()
        { }

        public NoticeboardScriptedEventTask(int triggerUID) : base(triggerUID)
        { }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.ScriptedEvent;
        }

        internal override void LogTaskComplete()
        { }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        /// <summary>
        /// Nothing here checks for completion; Completed stays as it is unless set from outside
        /// this class.
        /// </summary>
        internal override void Update()
        { }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
