/*
 * A condition that succeeds when the chosen dance type is a key in the annual dance manager's
 * active dances, and fails otherwise.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsAnnualDanceActive : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsAnnualDanceActive(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsAnnualDanceActive, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Only the presence of the key is checked; the value stored for the dance is never
            // read. Every tree checking the same dance gets the same answer.
            if (!AnnualDanceManager.ActiveDances.ContainsKey(Data.DanceType))
                return BehaviourStatus.Failure;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which dance to check?")]
            public AnnualDanceType DanceType;

            public BehaviourData() : base(BehaviourType.IsAnnualDanceActive)
            {
            }
        }
    }
}
