/*
 * Moves the tree's sim to a single target point chosen in Load and succeeds once it arrives. The
 * target comes from the first setting present, in this order: the centre of region RegionName, a
 * Point tree variable, the next region in a name-sorted cycle of regions matching
 * NextRegionContaining, or else TargetTile. Run only waits for arrival and never fails.
 */
using System;
using System.Linq;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class GoToPosition : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.GoToPosition) { }
            /// <summary>
            /// EditorTooltip:Move to the center of a level region.
            /// </summary>
            [EditorTooltip("Move to the center of a level region.")]
            public string RegionName;
            /// <summary>
            /// EditorTooltip:Get a target position from a variable.
            /// </summary>
            [EditorTooltip("Get a target position from a variable.")]
            public string VariableName;
            /// <summary>
            /// EditorTooltip:Move to the center of the next level region that contains this.
            /// </summary>
            [EditorTooltip("Move to the center of the next level region that contains this.")]
            public string NextRegionContaining;
            /// <summary>
            /// EditorTooltip:Set a target tile.
            /// </summary>
            [EditorTooltip("Set a target tile.")]
            public Microsoft.Xna.Framework.Point TargetTile;
        }
        #endregion

        public BehaviourData Data;
        public Microsoft.Xna.Framework.Point TargetPosition;

        public GoToPosition(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.GoToPosition, data)
        {
            Data = data;
        }

        /// <summary>
        /// Index used by the previous NextRegionContaining Load of this instance; -1 makes the
        /// first pick index 0.
        /// </summary>
        private int _prevRegionIndex = -1;

        public override BehaviourStatus Load()
        {
            if(!string.IsNullOrEmpty(Data.RegionName))
            {
                LevelRegion region = LevelRegionManager.GetRegion(Tree.Sim.CurrentLevel, Data.RegionName);
                if(region == null)
                    return BehaviourStatus.Failure;

                TargetPosition = region.Bounds.Center;
            }
            else if (!string.IsNullOrEmpty(Data.VariableName))
            {
                TargetPosition = BehaviourTreeUtility.GetTreeVariable<Microsoft.Xna.Framework.Point>(Data.VariableName, Tree);
            }
            else if (!string.IsNullOrEmpty(Data.NextRegionContaining))
            {
                var regions = LevelRegionManager.GetRegionsByLevelName(Tree.Sim.CurrentLevel, Data.NextRegionContaining);
                // Sorting by name gives a stable cycle. With regions A, B and C, successive Loads
                // pick A, B, C, then wrap to A. If the list has shrunk so the stored index is past
                // its end, the pick also wraps to 0.
                regions.Sort((x, y) => x.Name.CompareTo(y.Name));

                // The list is handed back to GlobalObjectPool on both exits, and on the normal
                // path only after the chosen region has been read from it.
                if (regions.Count == 0)
                {
                    // Failed to find region
           
                    GlobalObjectPool.Return(regions);
                    return BehaviourStatus.Failure;
                }

                int index = _prevRegionIndex + 1;
                if (index >= regions.Count)
                    index = 0;

                var region = regions[index];
                _prevRegionIndex = index;

                TargetPosition = region.Bounds.Center;
                GlobalObjectPool.Return(regions);
            }
            else
            {
                // Fallback when none of the three names is set, so an untouched TargetTile sends
                // the sim to tile (0,0)'s world point plus TILE_CENTER_OFFSET.
                TargetPosition = TopDownMap.ToWorldPoint(Data.TargetTile) + TopDownMap.TILE_CENTER_OFFSET;
            }
            Tree.Sim.Move(TargetPosition);
            return BehaviourStatus.Success;
        }

        public override BehaviourStatus Run()
        {
            if (Tree.Sim.HasReachedDestination())
                return BehaviourStatus.Success;

            return BehaviourStatus.InProgress;
        }
    }
}
