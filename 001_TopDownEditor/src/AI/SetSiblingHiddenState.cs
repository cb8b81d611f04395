/*
 * Stores the authored Hidden flag as SiblingHidden in the saved player data and returns Success.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetSiblingHiddenState : Behaviour
    {
        public BehaviourData Data;

        public SetSiblingHiddenState(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetSiblingHiddenState, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The flag is assigned directly, so true and false both take effect. No other state is
            // touched, so anything that depends on it has to read the saved value.
            GameStatePlayGame.saveData.PlayerData.SiblingHidden = Data.Hidden;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The rep goal level to make active.  Balance handled separately")]
            public bool Hidden;

            public BehaviourData() : base(BehaviourType.SetSiblingHiddenState)
            {
            }
        }
    }
}
