/*
 * Sends the tree's sim toward a random walkable tile and watches until it arrives or has crossed a
 * set number of tiles. Load picks the target in one of two places: a square around the sim, or the
 * bounds of a level region named directly or through a tree variable. It keeps redrawing until the
 * tile is a valid nav position, then starts a steering move. Run counts tile changes against
 * StartTile and ends on whichever comes first, the tile limit or arrival. Load resets StartTile
 * and TilesMoved, so it must run before Run.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class RandomWander : Behaviour
    {
        public BehaviourData Data;
        /// <summary>
        /// Starts as the sim's tile in Load. Run then overwrites it with each new tile, so it holds
        /// the last tile seen, not the origin.
        /// </summary>
        public Point StartTile;
        public int TilesMoved;

        public RandomWander(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RandomWander, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            // A retry budget shared by both search branches. It stops an area with no valid tiles
            // from looping forever.
            int totalLoops = 10000;

            TilesMoved = 0;

            StartTile = TopDownMap.ToTilePoint(Tree.Sim.moveComp.Location.Center);

            // With neither a region name nor a region variable set, the search is centred on the
            // sim's current tile.
            if (string.IsNullOrEmpty(Data.RegionName) && string.IsNullOrEmpty(Data.RegionVariableName))
            {
                // Don't hold onto the region or set one for movement.
                Point tile = TopDownMap.ToTilePoint(Tree.Sim.moveComp.Location.Center) + new Point(BaseGame.randgenerator.Next(-Data.Radius, Data.Radius + 1), BaseGame.randgenerator.Next(-Data.Radius, Data.Radius + 1));

                // Ensure the random location is valid
                while (!TopDownMap.IsValidNavPosition(tile.Y, tile.X))
                {
                    // The first pick is not counted, so up to 10001 tiles are tried before the
                    // node fails.
                    if (totalLoops <= 0)
                    {
                        return BehaviourStatus.Failure;
                    }

                    // The offset on each axis runs from -Radius to Radius because Next's upper
                    // bound is exclusive. For example, Radius 2 gives a 5x5 square of 25 candidate
                    // tiles, and Radius 0 only ever tries the sim's own tile.
                    tile = TopDownMap.ToTilePoint(Tree.Sim.moveComp.Location.Center) + new Point(BaseGame.randgenerator.Next(-Data.Radius, Data.Radius + 1), BaseGame.randgenerator.Next(-Data.Radius, Data.Radius + 1));
                    totalLoops--;
                }

                // Start moving to the new destination
                Point destination = TopDownMap.ToWorldPoint(tile) + TopDownMap.TILE_CENTER_OFFSET;
                // Success here only means the move was issued. Run decides when the wandering
                // ends.
                Tree.Sim.Move(destination.X, destination.Y, SimMovementPathingType.Steering);

                return BehaviourStatus.Success;
            }

            // A literal RegionName wins. The tree variable is read only when RegionName is empty.
            string regionName = string.IsNullOrEmpty(Data.RegionName) ? TreeVariableManager.GetVariable<string>(Tree, Data.RegionVariableName, Data.RegionSharedVariable) : Data.RegionName;
            // The region is looked up on the sim's current level, so a name that only exists on
            // another level gives null.
            LevelRegion region = LevelRegionManager.GetRegion(Tree.Sim.CurrentLevel, regionName);

            if (region == null)
            {
                return BehaviourStatus.Failure;
            }

            // The pick is a world point inside the region bounds, with Right and Bottom excluded,
            // converted to its tile. Tiles only partly inside the bounds can therefore still be
            // chosen.
            Point tile2 = TopDownMap.ToTilePoint(new Point(BaseGame.randgenerator.Next(region.Bounds.Left, region.Bounds.Right), BaseGame.randgenerator.Next(region.Bounds.Top, region.Bounds.Bottom)));

            // Ensure the random location is valid
            while (!TopDownMap.IsValidNavPosition(tile2.Y, tile2.X))
            {
                if (totalLoops <= 0)
                {
                    return BehaviourStatus.Failure;
                }

                tile2 = TopDownMap.ToTilePoint(new Point(BaseGame.randgenerator.Next(region.Bounds.Left, region.Bounds.Right), BaseGame.randgenerator.Next(region.Bounds.Top, region.Bounds.Bottom)));
                totalLoops--;
            }

            // Start moving to the new destination
            Point destination2 = TopDownMap.ToWorldPoint(tile2) + TopDownMap.TILE_CENTER_OFFSET;
            Tree.Sim.Move(destination2.X, destination2.Y, SimMovementPathingType.Steering);

            return BehaviourStatus.Success;
        }

        public override BehaviourStatus Run()
        {
            // When EndAfterTilesMoved is zero or negative, tile counting is skipped and only
            // arrival ends the node.
            if (Data.EndAfterTilesMoved > 0)
            {
                Point tile = TopDownMap.ToTilePoint(Tree.Sim.moveComp.Location.Center);

                // Each change of tile counts as one, whatever the direction. With
                // EndAfterTilesMoved 3, the node succeeds on the third change even if the
                // destination is farther away.
                if (tile != StartTile)
                {
                    TilesMoved++;
                    StartTile = tile;
                }

                if (TilesMoved >= Data.EndAfterTilesMoved)
                {
                    return BehaviourStatus.Success;
                }
            }

            // Arrival ends the node even when the tile limit has not been reached.
            if (Tree.Sim.HasReachedDestination())
            {
                return BehaviourStatus.Success;
            }

            return BehaviourStatus.InProgress;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int Radius;

            [EditorTooltip("If this is zero it will end when reaching the destination.")]
            public int EndAfterTilesMoved;

            [EditorTooltip("MISSING.")]
            public string RegionName;

            [EditorTooltip("MISSING.")]
            public string RegionVariableName;

            [EditorTooltip("MISSING.")]
            public bool RegionSharedVariable;

            public BehaviourData() : base(BehaviourType.RandomWander)
            {
            }
        }
    }
}
