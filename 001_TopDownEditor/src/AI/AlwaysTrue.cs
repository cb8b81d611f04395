/*
 * A condition leaf that ignores all game state and always succeeds. It takes no children, and its
 * data carries nothing beyond its behaviour type.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class AlwaysTrue : Behaviour, IConditional
    {
        public AlwaysTrue(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.AlwaysTrue, data)
        {
        }

        public override BehaviourStatus Run()
        {
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.AlwaysTrue)
            {
            }
        }
    }
}
