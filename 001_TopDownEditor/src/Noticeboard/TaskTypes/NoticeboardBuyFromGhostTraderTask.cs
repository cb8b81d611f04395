/*
 * A noticeboard task that completes when a buy-from-ghost-trader message arrives and needs no
 * items. It subscribes on its first Update rather than in its constructors, and a flag keeps that
 * to one subscription. The handler marks the task complete and unsubscribes.
 */
using System;

namespace TopDownEditor.Noticeboard.TaskTypes
{
    public class NoticeboardBuyFromGhostTraderTask : NoticeboardTask
    {
        public NoticeboardBuyFromGhostTraderTask() : base()
        {
        }

        public NoticeboardBuyFromGhostTraderTask(int triggerUID) : base(triggerUID)
        {
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.BuyFromGhostTrader;
        }

        internal override void LogTaskComplete()
        {
        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        private void OnBoughtFromGhostTrader(BoughtFromGhostTraderMessage message)
        {
            Completed = true;
            // After unsubscribing, later purchases no longer reach this task, and _subscribed
            // stays true so Update does not subscribe again.
            GlobalMessageService.Unsubscribe<BoughtFromGhostTraderMessage>(this);
        }

        internal override void Update()
        {
            if (!_subscribed)
            {
                GlobalMessageService.Subscribe<BoughtFromGhostTraderMessage>(this, OnBoughtFromGhostTrader);
                _subscribed = true;
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }

        /// <summary>
        /// Not serialized, so a task loaded from XML starts with false and subscribes again on its
        /// next Update.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private bool _subscribed = false;
    }
}
