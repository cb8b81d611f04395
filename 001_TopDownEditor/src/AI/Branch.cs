/*
 * An if-else flow node. It runs its first child as a condition, then starts the second child on
 * success or the third child, when there is one, on failure.
 */
using TopDownEditor.AIEditor;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// First child is the condition, second runs if it's true, third runs if it's false.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.FlowControl)]
    [EditorTooltip("First child is the condition, second runs if it's true, third runs if it's false.")]
    public class Branch : Behaviour
    {
        public Branch(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.Branch, data)
        {
        }

        public override BehaviourStatus Run()
        {
            // With fewer than two children there is nothing to branch to, so it fails without
            // evaluating the condition.
            if (Children.Count < 2)
                return BehaviourStatus.Failure;

            if (Children[0].Run() == BehaviourStatus.Success)
            {
                Children[1].Start();
            }
            else if (Children.Count >= 3)
            {
                Children[2].Start();
            }

            // Succeeds once a branch is started, whatever the chosen child later does. If the
            // condition is false and there are only two children, nothing is started, but it still
            // succeeds.
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData, IEditorChildren
        {
            public BehaviourData() : base(BehaviourType.Branch)
            {
            }
        }
    }
}
