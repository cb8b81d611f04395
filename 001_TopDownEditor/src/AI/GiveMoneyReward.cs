/*
 * Builds a reward from an authored amount as a one-step action node in a behaviour tree. The
 * constructor keeps the editor data, and Run does its work in a single call and returns Success.
 */
using System;
using MonoProtoFramework;
using TopDownEditor.Editor;
using TopDownEditor.NewUI;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class GiveMoneyReward : Behaviour
    {
        /// <summary>
        /// Authored settings for this node; Amount is the only value here that changes between
        /// instances.
        /// </summary>
        public BehaviourData Data;

        public GiveMoneyReward(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.GiveMoneyReward, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            GenericReward reward = GenericReward.Create(true, null);
            // The first two arguments are fixed, so Data.Amount is the only input that varies from
            // node to node.
            reward.AddItem(842, 0, Data.Amount);
            // Run never returns InProgress or Failure, so the tree moves past this node after one
            // tick.
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int Amount;

            public BehaviourData() : base(BehaviourType.GiveMoneyReward)
            {
            }
        }
    }
}
