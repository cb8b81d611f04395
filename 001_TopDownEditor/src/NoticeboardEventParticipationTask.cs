/*
 * Completes when an event participation message names the scripted event type held in EventType.
 * The first Update subscribes once, behind a flag that is not serialized. The handler unsubscribes
 * after the first match. Item queries always answer false.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NoticeboardEventParticipationTask : NoticeboardTask
    {
        public ScriptedEventType EventType;

        [XmlIgnore]
        private bool _subscribed;

        public NoticeboardEventParticipationTask()
        { }

        public NoticeboardEventParticipationTask(int triggerUID) : base(triggerUID)
        { }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.EventParticipation;
        }

        internal override void LogTaskComplete()
        { }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        /// <summary>
        /// Non-matching event types are ignored, and the subscription stays until a matching
        /// message arrives.
        /// </summary>
        private void OnEventParticipation(EventParticipationMessage message)
        {
            if (message.EventType == EventType)
            {
                Completed = true;

                GlobalMessageService.Unsubscribe<EventParticipationMessage>(this);
            }
        }

        internal override void Update()
        {
            if (!_subscribed)
            {
                GlobalMessageService.Subscribe<EventParticipationMessage>(this, OnEventParticipation);
                _subscribed = true;
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
