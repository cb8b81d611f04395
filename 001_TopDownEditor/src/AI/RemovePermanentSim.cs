/*
 * Removes a sim, taken from a tree variable, from the permanent sims in one step. The variable is
 * read again each time Run is called.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class RemovePermanentSim : Behaviour
    {
        public BehaviourData Data;

        public RemovePermanentSim(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RemovePermanentSim, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // VariableName and SharedVariable together choose the variable; the temporary-sim
            // removal node resolves its sim the same way.
            ScriptSimBase sim = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable);

            // Whatever sim the lookup returned is handed over as is. The node reports Success
            // without checking whether the removal found anything.
            SimManager.RemovePermanentSim(sim);
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.RemovePermanentSim)
            {
            }
        }
    }
}
