/*
 * Counts down witch hunter task completions and marks this task complete once the count in
 * TaskCount runs out. Completion messages are heard only after the first Update subscribes the
 * handler, so earlier completions are not counted. The subscription is dropped when the count is
 * reached.
 */
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class NoticeboardClearWitchHunterTask : NoticeboardTask
    {
        /// <summary>
        /// This is the number still remaining, not a fixed target; the handler lowers it in place,
        /// and being public it is serialized with its current value.
        /// </summary>
        public int TaskCount;

        [XmlIgnore]
        private bool _subscribed;

        public NoticeboardClearWitchHunterTask()
        { }

        public NoticeboardClearWitchHunterTask(int triggerUID) : base(triggerUID)
        { }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.ClearWitchHunterTasks;
        }

        internal override void LogTaskComplete()
        { }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        private void OnNoticeboardTaskCompleted(NoticeboardTaskCompletedMessage message)
        {
            // Completions of any other kind of task do not change the count. For example, starting
            // at 2, two witch hunter completions reach 0 and finish the task; a start of 0 or less
            // finishes on the first one.
            if(message.Task.IsWitchHunterTask)
            {
                TaskCount--;
                if (TaskCount <= 0)
                {
                    Completed = true;

                    GlobalMessageService.Unsubscribe<NoticeboardTaskCompletedMessage>(this);
                }
            }
        }

        internal override void Update()
        {
            if (!_subscribed)
            {
                GlobalMessageService.Subscribe<NoticeboardTaskCompletedMessage>(this, OnNoticeboardTaskCompleted);
                _subscribed = true;
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
