/*
 * Polls every Update and marks the task complete while the player is on the Level map, the
 * EventType event is active, and the time of day lies within the optional hour bounds. There is no
 * subscription, and once Completed is set it is never cleared here.
 */
namespace TopDownEditor
{
    public class NoticeboardVisitLevelDuringEventTask : NoticeboardTask
    {
        public LevelLookup Level;

        public ScriptedEventType EventType;
        /// <summary>
        /// A null bound leaves that side of the hour window open.
        /// </summary>
        public int? StartHour;
        public int? EndHour;

        public NoticeboardVisitLevelDuringEventTask()
        { }

        public NoticeboardVisitLevelDuringEventTask(int triggerUID) : base(triggerUID)
        { }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.VisitLevelDuringEvent;
        }

        internal override void LogTaskComplete()
        { }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        internal override void Update()
        {
            int currLevel = GameStatePlayGame.GetCurrentMapID();
            // Level is compared by its integer value against the current map ID.
            if (currLevel == (int)Level && ScriptedEventManager.IsScriptedEventActive(EventType))
            {
                // Both bounds are inclusive. With StartHour 18 and EndHour 22, a time of 22
                // completes the task and 23 does not. If both are null, any time during the event
                // counts.
                if (!StartHour.HasValue || GameStatePlayGame.TimeOfDay >= StartHour)
                {
                    if (!EndHour.HasValue || GameStatePlayGame.TimeOfDay <= EndHour)
                    {
                        Completed = true;
                    }
                }
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
