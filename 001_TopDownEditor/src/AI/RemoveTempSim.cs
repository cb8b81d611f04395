/*
 * Removes a temporary sim, taken from a tree variable, in one step. It mirrors the permanent-sim
 * removal node but calls SimManager's temporary-sim removal.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class RemoveTempSim : Behaviour
    {
        public BehaviourData Data;

        public RemoveTempSim(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RemoveTempSim, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The variable is resolved afresh on each run, and the result goes straight to the
            // removal call.
            ScriptSimBase sim = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable);

            SimManager.RemoveTemporarySim(sim);
            // No outcome is read from the removal, so the node always reports Success.
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.RemoveTempSim)
            {
            }
        }
    }
}
