/*
 * A condition that finds a level region, by its name or else through a tree variable, and succeeds
 * when the player is inside it.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsPlayerInLevelRegion : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsPlayerInLevelRegion(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsPlayerInLevelRegion, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The helper tries RegionName first. It then falls back to the variable named by
            // RegionVariableName, read as a shared or tree-local variable according to
            // RegionSharedVariable.
            LevelRegion region = TreeUtility.GetLevelRegionByNameThenByVariable(Tree, Data.RegionName, Data.RegionVariableName, Data.RegionSharedVariable);
            if (region == null)
            {
                // A region that cannot be found makes the check fail before the player's position
                // is looked at.
                return BehaviourStatus.Failure;
            }

            if (!region.ContainsPlayer())
                return BehaviourStatus.Failure;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The name of the region to check.")]
            public string RegionName;

            [EditorTooltip("If there's no region name, use this region variable.")]
            public string RegionVariableName;

            [EditorTooltip("Is the region variable a shared variable?")]
            public bool RegionSharedVariable;

            public BehaviourData() : base(BehaviourType.IsPlayerInLevelRegion)
            {
            }
        }
    }
}
