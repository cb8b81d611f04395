using MonoProtoFramework;

namespace TopDownEditor
{
    public partial class TriggerConditionRecentCompletedTasks : TriggerConditionBase
    {
        /// <summary>
        /// Only the text and fields of this type appear here. The IsConditionMet required by the
        /// base class is declared in another part of the partial class.
        /// </summary>
        [Counter(0, 10000)]
        public int Quantity = 1;

        public ValueComparison QuantityComparison;
        public TriggerTaskType triggerTaskType;

        internal override string GetDisplayInfo()
        {
            return $"Completed {QuantityComparison} {Quantity} tasks of type {triggerTaskType} recently";
        }
    }
}
