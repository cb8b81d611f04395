/*
 * Compares the number of the player's active tasks of triggerTaskType with Count; Equal_To with
 * Count 0 holds only while the player has none of that kind.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TriggerConditionNoticeboardTasks: TriggerConditionBase
    {
        [Counter(0, 10)]
        public int Count = 1;

        public TriggerTaskType triggerTaskType;

        public ValueComparison TaskComparison;

        internal override string GetDisplayInfo()
        {
            return $"Has {TaskComparison} {Count} tasks of type {triggerTaskType}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            return ComparisonCheck(TaskComparison, Count, GameStatePlayGame.player.ptm.GetActiveTasksOfType(triggerTaskType));
        }
    }
}
