/*
 * A condition node that tries its children in order. It succeeds on the first child whose Run
 * returns Success and starts that child's Next; with no successful child, or no children, it
 * fails.
 */
namespace TopDownEditor.AI
{
    using Editor;
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;
    using Newtonsoft.Json;
    using Vector2 = Microsoft.Xna.Framework.Vector2;

    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class Chooser : Behaviour, IConditional
    {
        public BehaviourData Data;
        public Chooser(
            BehaviourTree tree,
            BehaviourData data)
            : base(tree, BehaviourType.Chooser, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            foreach (var child in this.Children)
            {
                // Children are run directly rather than started, so they never enter the active
                // list, and InProgress counts as not chosen.
                var result = child.Run();

                if (result == BehaviourStatus.Success)
                {
                    child.Next?.Start();

                    return BehaviourStatus.Success;
                }
            }

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData, AIEditor.IEditorChildren
        {
            public BehaviourData() : base(BehaviourType.Chooser)
            {
            }
        }
    }
}
