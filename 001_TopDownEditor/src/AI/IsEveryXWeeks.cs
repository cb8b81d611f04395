/*
 * A condition that fires only on week boundaries where the total week count is a multiple of the
 * configured Value.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Succeeds if the total weeks can be evenly divided by the value, fails otherwise.")]
    public class IsEveryXWeeks : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsEveryXWeeks(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsEveryXWeeks, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            int totalDays = Birthdate.CurrentDate.GetTotalDays();

            // Only the first day of a week can pass. Days that don't divide evenly by the week
            // length fail before any weeks are counted.
            if (totalDays % GameStatePlayGame.DAYS_IN_WEEK != 0)
                return BehaviourStatus.Failure;

            int totalWeeks = Birthdate.CurrentDate.GetTotalWeeks();

            // Value must be nonzero, since it is the divisor. For example, with Value 5, a total
            // of 10 weeks succeeds and 11 weeks fails.
            if (totalWeeks % Data.Value == 0)
                return BehaviourStatus.Success;

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Check if the total weeks can be evenly divided by this value. For example every 5 weeks.")]
            public int Value;

            public BehaviourData() : base(BehaviourType.IsEveryXWeeks)
            {
            }
        }
    }
}
