/*
 * Writes the authored flag into the saved player data's BlacksmithApprentice field and returns
 * Success. True and false are both written directly, so the same node can set or clear the state.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetPlayerBlacksmithApprentice : Behaviour
    {
        public BehaviourData Data;

        public SetPlayerBlacksmithApprentice(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetPlayerBlacksmithApprentice, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Only this one field changes. No other call is made, so nothing else is updated here.
            GameStatePlayGame.saveData.PlayerData.BlacksmithApprentice = Data.Value;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public bool Value;

            public BehaviourData() : base(BehaviourType.SetPlayerBlacksmithApprentice)
            {
            }
        }
    }
}
