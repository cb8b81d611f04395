/*
 * Holds when the player's count of active calendar tasks of type CalendarTask compares to Count by
 * TaskComparison; Greater_Than with Count 1 needs two or more.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TriggerConditionCalendarTasks : TriggerConditionBase
    {
        [Counter(0, 10)]
        public int Count = 1;

        public TaskType CalendarTask;

        public ValueComparison TaskComparison;

        internal override string GetDisplayInfo()
        {
            return $"Has {TaskComparison} {Count} tasks in the calendar of type {CalendarTask}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            return ComparisonCheck(TaskComparison, Count, GameStatePlayGame.player.ptm.GetActiveTasksOfType(CalendarTask));
        }
    }
}
