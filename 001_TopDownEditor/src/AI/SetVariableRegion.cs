using Microsoft.Xna.Framework;
using System.Linq;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Sets an existing region as a variable. Will fail if the region could not be found.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class SetVariableRegion : Behaviour
    {
        public BehaviourData Data;

        public SetVariableRegion(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetVariableRegion, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // CheckIfAlreadySet makes this a one-time lookup. The check looks in the table
            // SharedVariable picks.
            if (this.Data.CheckIfAlreadySet && TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
            {
                return BehaviourStatus.Success;
            }

            // The region is looked up by exact name within the given level.
            LevelRegion region = LevelRegionManager.GetRegion(this.Data.LevelID, this.Data.RegionName);

            //Fail so it can retry getting the region. Or try something else.
            if (region == null)
            {
                return BehaviourStatus.Failure;
            }

            // Both the region and its name are set, so later text comparisons can use the name.
            TreeVariableManager.SetVariable<LevelRegion>(region, this.Tree, this.Data.VariableName, this.Data.SharedVariable);
            // The name goes into VariableName plus "_Name". For example, "Home" also sets
            // "Home_Name", the same convention GetVariableFromList uses.
            TreeVariableManager.SetVariable<string>(region.Name, this.Tree, this.Data.VariableName + "_Name", this.Data.SharedVariable);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Get region from level.")]
            [Level]
            public int LevelID;

            [EditorTooltip("MISSING.")]
            public string RegionName;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            [EditorTooltip("MISSING.")]
            public bool CheckIfAlreadySet;

            public BehaviourData() : base(BehaviourType.SetVariableRegion)
            {
            }
        }
    }
}
