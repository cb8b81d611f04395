/*
 * A behaviour-tree action that marks its tree as having a parallel cancel pending and succeeds
 * immediately.
 */
using System;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"MISSING.")]
    public class CancelParallel : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            public BehaviourData() : base(BehaviourType.CancelParallel) { }
        }

        public BehaviourData Data;
        public CancelParallel(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.CancelParallel, data) {
            this.Data = data;
        }


        public override BehaviourStatus Run() {
            // The node only records itself on the tree. Acting on PendingCancelParallel is left to
            // the tree.
            this.Tree.PendingCancelParallel = this;
            return BehaviourStatus.Success;
        }
    }
}
