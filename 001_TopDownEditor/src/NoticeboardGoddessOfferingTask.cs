/*
 * A noticeboard task that completes when a GoddessOfferingMessage names its Goddess. It registers
 * its handler with GlobalMessageService on its first Update and removes it once complete, so it
 * listens only after being updated. The texts it shows come from localized templates with the
 * goddess name filled in.
 */
using System;
using System.Xml.Serialization;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NoticeboardGoddessOfferingTask : NoticeboardTask
    {
        public Goddess Goddess;

        /// <summary>
        /// Not serialized, so a task loaded from XML starts unsubscribed and registers again on its
        /// first Update.
        /// </summary>
        [XmlIgnore]
        bool _subscribed;

        public NoticeboardGoddessOfferingTask() : base() { }
        public NoticeboardGoddessOfferingTask(int triggerUID) : base(triggerUID) { }

        public string GetTaskName()
        {
            // Replaces the {GODDESS} placeholder in the localized template with the goddess's
            // localized name.
            return TextManager.Get("GoddessOfferingTask_Name").Replace("{GODDESS}", TextManager.Get(Goddess));
        }

        public string GetTaskDesc()
        {
            return TextManager.Get("GoddessOfferingTask_Desc").Replace("{GODDESS}", TextManager.Get(Goddess));
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.GoddessOffering;
        }

        protected override string InternalGetTaskDisplayText()
        {
            return GetTaskName();
        }

        protected override string InternalGetNoticeboardText()
        {
            return GetTaskDesc();
        }

        internal override void LogTaskComplete()
        {
        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        protected override string InternalGetPinnedTaskText()
        {
            return GetTaskName();
        }

        protected override string InternalGetDisplayDescription()
        {
            return GetTaskDesc();
        }

        private void OnGoddessOfferingMessage(GoddessOfferingMessage message)
        {
            // Offerings to other goddesses are ignored, and the subscription stays in place.
            if (message.Goddess == Goddess)
            {
                Completed = true;
                GlobalMessageService.Unsubscribe<GoddessOfferingMessage>(this);
            }
        }

        internal override void Update()
        {
            // _subscribed stays true after completion, so Update never subscribes again.
            if (!_subscribed)
            {
                GlobalMessageService.Subscribe<GoddessOfferingMessage>(this, OnGoddessOfferingMessage);
                _subscribed = true;
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }

    /// <summary>
    /// The payload that OnGoddessOfferingMessage matches against Goddess.
    /// </summary>
    public struct GoddessOfferingMessage
    {
        public Goddess Goddess;

        public GoddessOfferingMessage(Goddess goddess)
        {
            Goddess = goddess;
        }
    }
}
