/*
 * Sets the player's active reputation goal level in the save data as a one-step action. Run passes
 * RepGoalLevel through and returns Success.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetGrandmasterRepGoalActive : Behaviour
    {
        public BehaviourData Data;

        public SetGrandmasterRepGoalActive(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetGrandmasterRepGoalActive, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The level goes through unchanged. This node does no range check of its own, so any
            // authored integer reaches SetRepGoal.
            GameStatePlayGame.saveData.PlayerData.SetRepGoal(Data.RepGoalLevel);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The rep goal level to make active.  Balance handled separately")]
            public int RepGoalLevel;

            public BehaviourData() : base(BehaviourType.SetGrandmasterRepGoalActive)
            {
            }
        }
    }
}
