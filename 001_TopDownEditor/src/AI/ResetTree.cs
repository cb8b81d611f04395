/*
 * Marks the running tree for a reset and, for scripted event trees, can also mark the event step
 * for a reset. Run only sets pending flags and returns Success; the reset itself happens wherever
 * those flags are read.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class ResetTree : Behaviour
    {
        public BehaviourData Data;

        public ResetTree(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.ResetTree, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // This flag is set for every tree before the event check, even when ResetEventStep is
            // false.
            Tree.PendingReset = true;

            if (Data.ResetEventStep)
            {
                // For any tree that is not a ScriptedEventTree, the cast gives null and
                // ResetEventStep has no effect.
                ScriptedEventTree eventTree = Tree as ScriptedEventTree;

                if (eventTree != null)
                {
                    eventTree.PendingEventStepReset = true;
                }
            }
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("If true the event step will reset to zero. Only works with event trees.")]
            public bool ResetEventStep;

            public BehaviourData() : base(BehaviourType.ResetTree)
            {
            }
        }
    }
}
