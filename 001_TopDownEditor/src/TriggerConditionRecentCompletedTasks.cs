/*
 * Compares how many completed noticeboard tasks of triggerTaskType the player's task list holds
 * with Quantity.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public partial class TriggerConditionRecentCompletedTasks : TriggerConditionBase
    {
        [Counter(0, 10000)]
        public int Quantity = 1;

        public ValueComparison QuantityComparison;
        public TriggerTaskType triggerTaskType;

        internal override string GetDisplayInfo()
        {
            return $"Completed {QuantityComparison} {Quantity} tasks of type {triggerTaskType} recently";
        }

        /// <summary>
        /// The completed tasks still held are the recent ones: the day's end clears them.
        /// </summary>
        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            // Tasks with no noticeboardTask are skipped before GetTaskType is called; with
            // Quantity 2 and Greater_Or_Equal_To, three completed matches give true.
            int completed = GameStatePlayGame.player.ptm.GameTasks.Count(task => task.noticeboardTask != null && task.noticeboardTask.GetTaskType() == triggerTaskType && task.IsCompleted);
            return ComparisonCheck(QuantityComparison, Quantity, completed);
        }
    }
}
