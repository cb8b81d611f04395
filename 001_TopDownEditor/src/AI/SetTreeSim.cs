using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Works just like SetVariable but for the tree sim. Will succeed even if it fails to find the tree variable.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Tree)]
    [EditorTooltip("MISSING.")]
    public class SetTreeSim : Behaviour
    {
        /// <summary>
        /// Settings for this behaviour; the same object is handed to the base constructor.
        /// </summary>
        public BehaviourData Data;

        public SetTreeSim(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetTreeSim, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The result is assigned whether or not the lookup found a sim.
            ScriptSimBase sim = BehaviourTreeUtility.GetTreeVariable<ScriptSimBase>(this.Data.VariableName, this.Tree);
            this.Tree.Sim = sim;
            // Always succeeds, so a missing or empty variable never stops the tree here.
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public string VariableName;

            public BehaviourData() : base(BehaviourType.SetTreeSim)
            {
            }
        }
    }
}
