/*
 * Two composite conditions for the behaviour tree. And succeeds only when every child succeeds,
 * and Any succeeds when at least one does. Each stops running children as soon as its answer is
 * settled.
 */
using TopDownEditor.AIEditor;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// True if all children are true.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class And : Behaviour, IConditional
    {
        public And(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.And, data)
        {
        }

        public override BehaviourStatus Run()
        {
            foreach (var child in Children)
            {
                BehaviourStatus status = child.Run();

                // This short-circuits: any status other than Success, including InProgress, counts
                // as false, and later children are not run. With no children the loop is skipped
                // and the result is Success.
                if (status != BehaviourStatus.Success)
                    return BehaviourStatus.Failure;
            }

            return BehaviourStatus.Success;
        }

        /// <summary>
        /// True if all children are true.
        /// </summary>
        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            public BehaviourData() : base(BehaviourType.And)
            {
            }
        }
    }

    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class Any : Behaviour, IConditional
    {
        public Any(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.Any, data)
        {
        }

        public override BehaviourStatus Run()
        {
            foreach (var child in Children)
            {
                BehaviourStatus status = child.Run();

                // Returns at the first Success, so later children never run, and every other
                // status counts as false. With no children, or none succeeding, the result is
                // Failure.
                if (status == BehaviourStatus.Success)
                    return BehaviourStatus.Success;
            }

            return BehaviourStatus.Failure;
        }

        /// <summary>
        /// True if any of the children is true.
        /// </summary>
        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            public BehaviourData() : base(BehaviourType.Any)
            {
            }
        }
    }
}
