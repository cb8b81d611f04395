/*
 * A condition that succeeds when the sim running this tree reports its ghost as visible, read from
 * the sim's IsGhostVisible property. Nothing else is checked, and the data type has no settings.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsGhostVisible : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsGhostVisible(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsGhostVisible, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            if (!Tree.Sim.IsGhostVisible)
                return BehaviourStatus.Failure;
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.IsGhostVisible)
            {
            }
        }
    }
}
