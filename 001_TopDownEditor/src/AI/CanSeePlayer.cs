/*
 * A condition that asks the sim running this tree whether the player is visible within a
 * configured range, and succeeds if so.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class CanSeePlayer : Behaviour, IConditional
    {
        public BehaviourData Data;

        public CanSeePlayer(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.CanSeePlayer, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // MaxRange comes from the editor data, and the second argument is passed as true on
            // every check.
            if(Tree.Sim.IsPlayerVisible(Data.MaxRange, true))
                return BehaviourStatus.Success;

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int MaxRange;

            public BehaviourData() : base(BehaviourType.CanSeePlayer)
            {
            }
        }
    }
}
