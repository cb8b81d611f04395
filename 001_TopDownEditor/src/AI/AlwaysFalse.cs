/*
 * A condition leaf that ignores all game state and always fails. It takes no children, and its
 * data carries nothing beyond its behaviour type.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class AlwaysFalse : Behaviour, IConditional
    {
        public AlwaysFalse(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.AlwaysFalse, data)
        {
        }

        public override BehaviourStatus Run()
        {
            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.AlwaysFalse)
            {
            }
        }
    }
}
