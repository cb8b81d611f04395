/*
 * Stores the tree's current Sim in a tree variable and always succeeds.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Sets the specified variable name to the current tree sim.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Tree)]
    [EditorTooltip("MISSING.")]
    public class SetTreeSimAsVariable : Behaviour
    {
        public BehaviourData Data;

        public SetTreeSimAsVariable(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetTreeSimAsVariable, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Writes straight into the tree's own Variables, with no shared-table option, and
            // overwrites any earlier value under that name. A null Sim is stored as null.
            this.Tree.State.Variables[this.Data.VariableName] = this.Tree.Sim;
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public string VariableName;

            public BehaviourData() : base(BehaviourType.SetTreeSimAsVariable)
            {
            }
        }
    }
}
