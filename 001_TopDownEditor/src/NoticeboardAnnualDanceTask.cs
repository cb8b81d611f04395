/*
 * Marks a noticeboard task complete when a dance participation message reports the dance type
 * stored in DanceType. The message subscription is made lazily on the first Update and guarded by
 * a flag. Once a matching message arrives, the handler drops the subscription. The task never asks
 * for items.
 */
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class NoticeboardAnnualDanceTask : NoticeboardTask
    {
        public AnnualDanceType DanceType;

        /// <summary>
        /// Private fields are not written by XmlSerializer, so a loaded task starts unsubscribed
        /// and subscribes again on its first Update.
        /// </summary>
        [XmlIgnore]
        private bool _subscribed;

        public NoticeboardAnnualDanceTask()
        { }

        public NoticeboardAnnualDanceTask(int triggerUID) : base(triggerUID)
        { }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.AnnualDance;
        }

        internal override void LogTaskComplete()
        { }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        /// <summary>
        /// A message for a different dance type leaves the task open and still subscribed.
        /// </summary>
        private void OnParticipatedInAnnualDance(ParticipatedInAnnualDanceMessage message)
        {
            if (message.DanceType == DanceType)
            {
                Completed = true;

                GlobalMessageService.Unsubscribe<ParticipatedInAnnualDanceMessage>(this);
            }
        }

        internal override void Update()
        {
            if (!_subscribed)
            {
                GlobalMessageService.Subscribe<ParticipatedInAnnualDanceMessage>(this, OnParticipatedInAnnualDance);
                _subscribed = true;
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
