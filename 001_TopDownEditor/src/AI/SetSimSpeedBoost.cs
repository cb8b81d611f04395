/*
 * Sets the movement speed boost on a sim held in a tree variable, in one step that returns
 * Success.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetSimSpeedBoost : Behaviour
    {
        public BehaviourData Data;

        public SetSimSpeedBoost(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetSimSpeedBoost, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The variable is resolved afresh on each run, so the node acts on whatever sim the
            // variable holds at that moment.
            ScriptSimBase sim = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable);

            // Assignment replaces any earlier boost rather than adding to it.
            sim.moveComp.SpeedBoost = Data.SpeedBoost;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            /// <summary>
            /// SpeedBoost is copied as is onto the sim's movement component.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public float SpeedBoost;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.SetSimSpeedBoost)
            {
            }
        }
    }
}
