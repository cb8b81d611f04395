/*
 * Looks up the regions of one level whose names match RegionNameContains and stores the resulting
 * list in a tree variable. The lookup goes through LevelRegionManager.GetRegionsByLevelName with
 * the LevelID chosen in the editor. The list is written to the table SharedVariable selects. It
 * always succeeds, even when no region matches.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Sets the specified variable name to a list of regions that belongs to a certain level.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class SetVariableRegionList : Behaviour
    {
        public BehaviourData Data;

        public SetVariableRegionList(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetVariableRegionList, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // CheckIfAlreadySet turns this into a one-time initializer. The check looks in
            // the table SharedVariable picks.
            if (this.Data.CheckIfAlreadySet && TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
            {
                return BehaviourStatus.Success;
            }

            List<LevelRegion> regions = LevelRegionManager.GetRegionsByLevelName(this.Data.LevelID, this.Data.RegionNameContains);

            // GetVariableFromList reads a list variable like this one by name. For LevelRegion
            // elements, it also writes the region's name under "_Name".
            TreeVariableManager.SetVariable<List<LevelRegion>>(regions, this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Get regions from level.")]
            [Level]
            public int LevelID;

            [EditorTooltip("Will get all regions if this is empty.")]
            public string RegionNameContains;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            /// <summary>
            /// With this on, later runs keep the first stored list, even if the level's regions
            /// change.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool CheckIfAlreadySet;


            public BehaviourData() : base(BehaviourType.SetVariableRegionList)
            {
            }
        }
    }
}
