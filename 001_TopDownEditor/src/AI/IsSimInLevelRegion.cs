/*
 * A condition that resolves both a level region and a sim, each from editor data or tree
 * variables, and succeeds only when the region contains that sim. If either one cannot be
 * resolved, the check fails before any containment test.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsSimInLevelRegion : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsSimInLevelRegion(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsSimInLevelRegion, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Region lookup order: RegionName first, then the region variable, read as shared or
            // tree-local according to RegionSharedVariable.
            LevelRegion region = TreeUtility.GetLevelRegionByNameThenByVariable(Tree, Data.RegionName, Data.RegionVariableName, Data.RegionSharedVariable);
            if (region == null)
            {
                return BehaviourStatus.Failure;
            }

            // The sim lookup runs in the opposite order to the region's: the variable is tried
            // first, and SimID is the fallback.
            ScriptSimBase sim = TreeUtility.GetSimByVariableThenByID(Tree, Data.SimVariableName, Data.SimSharedVariable, Data.SimID);
            if (sim == null)
                return BehaviourStatus.Failure;

            if (!region.ContainsSim(sim))
                return BehaviourStatus.Failure;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The sim variable.")]
            public string SimVariableName;
            [EditorTooltip("Is the sim variable a shared variable?")]
            public bool SimSharedVariable;

            /// <summary>
            /// Read only when SimVariableName yields no sim.
            /// </summary>
            [EditorTooltip("Will use this sim ID if there's no variable name.")]
            [NPC]
            public int SimID;

            [EditorTooltip("The name of the region to check.")]
            public string RegionName;

            [EditorTooltip("If there's no region name, use this region variable.")]
            public string RegionVariableName;

            [EditorTooltip("Is the region variable a shared variable?")]
            public bool RegionSharedVariable;

            public BehaviourData() : base(BehaviourType.IsSimInLevelRegion)
            {
            }
        }
    }
}
