/*
 * A behaviour-tree action that takes a PickupableObject stored in a tree variable and places it on
 * the current map. The placement point comes from a Point variable, a level region's centre, a
 * random point inside a region, or the sim running the tree, depending on PositionType. Run fails
 * only when the region cannot be found or no valid tile lies near its centre; otherwise it adds
 * the object as a dynamic game object and succeeds.
 */
using System;
using MonoProtoFramework;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"MISSING.")]
    public class AddPickupableObjectToMap : Behaviour {
        /// <summary>
        /// Chooses which branch of Run supplies the world position.
        /// </summary>
        public enum PositionType {
            PositionVariable,
            RegionCenter,
            RandomPositionInRegion,
            SimPosition
        }
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// The variable holding the object to place.
            /// </summary>
            [EditorTooltip(@"The variable holding the object to place.")]
            public string ObjectVariableName;
            /// <summary>
            /// Where to spawn the object.
            /// </summary>
            [EditorTooltip(@"Where to spawn the object.")]
            public PositionType PositionType;
            /// <summary>
            /// The variable holding the oposition to place the object at.
            /// </summary>
            [EditorTooltip(@"The variable holding the oposition to place the object at.")]
            public string PositionVariableName;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public string RegionName;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public string RegionVariableName;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public bool RegionSharedVariable;
            /// <summary>
            /// Bounce the object around on adding to the map?
            /// </summary>
            [EditorTooltip(@"Bounce the object around on adding to the map?")]
            public bool BounceAround;

            public BehaviourData() : base(BehaviourType.AddPickupableObjectToMap) { }
        }

        public PickupableObject Object;
        public AddPickupableObjectToMap.BehaviourData Data;
        public AddPickupableObjectToMap(BehaviourTree tree, AddPickupableObjectToMap.BehaviourData data) : base(tree, BehaviourType.AddPickupableObjectToMap, data) {
            Data = data;
        }
        
        public override BehaviourStatus Run() {
            // The object must already be stored under ObjectVariableName, for example by a
            // CreatePickupableObject node earlier in the tree.
            PickupableObject obj = BehaviourTreeUtility.GetTreeVariable<PickupableObject>(Data.ObjectVariableName, Tree);
            // Starts at (0,0). A SimPosition request on a tree with no Sim matches no branch, so
            // the object is placed at the world origin.
            Microsoft.Xna.Framework.Point worldPt = new Microsoft.Xna.Framework.Point();
            if(Data.PositionType == PositionType.PositionVariable) {
                worldPt = BehaviourTreeUtility.GetTreeVariable<Microsoft.Xna.Framework.Point>(Data.PositionVariableName, Tree);
            } else if (Data.PositionType == PositionType.RegionCenter || Data.PositionType == PositionType.RandomPositionInRegion) {
                // The region is looked up by RegionName first and then through RegionVariableName,
                // in shared or local scope as RegionSharedVariable says.
                LevelRegion lr = TreeUtility.GetLevelRegionByNameThenByVariable(Tree, Data.RegionName, Data.RegionVariableName, Data.RegionSharedVariable);
                if(lr == null) {
                    return BehaviourStatus.Failure;
                }
                if(Data.PositionType == PositionType.RegionCenter) {
                    Microsoft.Xna.Framework.Point validpt;
                    // The region centre is turned into a tile, snapped to the nearest valid tile,
                    // and turned back into world space, so the object lands on a usable tile even
                    // when the exact centre is blocked.
                    if (!TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(lr.Bounds.Center), out validpt)) {
                        return BehaviourStatus.Failure;
                    }
                    worldPt = TopDownMap.ToWorldPoint(validpt, true);
                } else {
                    // Random.Next excludes its upper bound. A region with X 100 and width 50 gives
                    // X values from 100 to 149.
                    worldPt = new Microsoft.Xna.Framework.Point() { 
                        X = BaseGame.randgenerator.Next(lr.Bounds.X, lr.Bounds.Right),
                        Y = BaseGame.randgenerator.Next(lr.Bounds.Y, lr.Bounds.Bottom)
                    };
                }
            } else if (Data.PositionType == PositionType.SimPosition && Tree.Sim != null) {
                worldPt = Tree.Sim.moveComp.ActualCollision.Center;
            }
            obj.Location.X = worldPt.X;
            obj.Location.Y = worldPt.Y;
            // Bouncing is applied after the location is set, so it starts from the chosen point.
            if(Data.BounceAround) {
                obj.BounceAround(1f);
            }
            GameStatePlayGame.currentMap.AddDynamicGameObject(obj);
            return BehaviourStatus.Success;
        }
    }
}
