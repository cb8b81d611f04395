/*
 * Moves the tree's sim toward the player and keeps the route current while the player walks. Seek
 * records the player's tile and issues a move according to Mode; Load just calls it. Run fails if
 * the sim's level is not the current map. It re-seeks when the player has changed tile since the
 * last Seek, and on arrival either re-seeks (KeepLooping) or succeeds. When CanBeStoppedByPlayer
 * is false, Seek stops the player from halting the sim and Unload turns that back on.
 */
using System;
using TopDownEditor.Editor;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class GoToPlayer : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.GoToPlayer) { }
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public GoToPlayerMode Mode;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool CanBeStoppedByPlayer;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool FinishOnPlayerTileChanged;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool KeepLooping;
        }
        #endregion

        public BehaviourData Data;
        /// <summary>
        /// Player tile at the last Seek; Run compares it with the player's present tile to notice a
        /// move to another tile.
        /// </summary>
        public Point? LastPlayerTile;

        public GoToPlayer(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.GoToPlayer, data)
        {
            Data = data;
        }
        
        public override BehaviourStatus Load()
        {
            return Seek();
        }

        private BehaviourStatus Seek()
        {
            var distance = Vector2.Distance(Tree.Sim.moveComp.Location.Center.ToVector2(), GameStatePlayGame.player.MovementComp.Location.Center.ToVector2());
            var playerTile = TopDownMap.ToTilePoint(GameStatePlayGame.player.MovementComp.Location.Center);

            LastPlayerTile = playerTile;

            // SteerTowards aims at the player's collision centre using steering movement, and
            // SameTile at the player's location centre. Any other mode picks a random valid tile
            // around the player, and only that mode can fail, when no surrounding tile is valid.
            if (Data.Mode == GoToPlayerMode.SteerTowards)
            {
                Tree.Sim.Move(GameStatePlayGame.player.MovementComp.ActualCollision.Center.X, GameStatePlayGame.player.MovementComp.ActualCollision.Center.Y, SimMovementPathingType.Steering);
            }
            else if (Data.Mode == GoToPlayerMode.SameTile)
            {
                Tree.Sim.Move(GameStatePlayGame.player.MovementComp.Location.Center);
            }
            else
            {
                var tiles = GameStatePlayGame.player.MovementComp.GetValidSurroundingTiles();

                if (tiles.Count == 0)
                    return BehaviourStatus.Failure;

                var targetTile = tiles.GetRandomItem();
                var worldPoint = TopDownMap.ToWorldPoint(targetTile);

                Tree.Sim.Move(worldPoint);
            }

            if (!Data.CanBeStoppedByPlayer)
                Tree.Sim.SetStopByPlayerTarget(false);

            return BehaviourStatus.Success;
        }

        public override void Unload()
        {
            if(!Data.CanBeStoppedByPlayer)
                Tree.Sim.SetStopByPlayerTarget(true);
        }

        public override BehaviourStatus Run()
        {
            if (Tree.Sim.CurrentLevel != GameStatePlayGame.GetCurrentMapID())
                return BehaviourStatus.Failure;

            var playerTile = TopDownMap.ToTilePoint(GameStatePlayGame.player.MovementComp.Location.Center);
            // With FinishOnPlayerTileChanged, the behaviour ends as soon as the player changes
            // tile instead of chasing. Seek's status is ignored here, so a Seek that finds no
            // surrounding tile keeps the old destination rather than failing.
            if (!LastPlayerTile.HasValue || LastPlayerTile.Value != playerTile)
            {
                if(Data.FinishOnPlayerTileChanged)
                    return BehaviourStatus.Success;
              
                Seek();
            }
               
            if (Tree.Sim.HasReachedDestination())
            {
                // With KeepLooping, arrival never ends the behaviour; only a tile change with
                // FinishOnPlayerTileChanged or the level check above does.
                if (Data.KeepLooping)
                    Seek();
                else
                    return BehaviourStatus.Success;
            }

            return BehaviourStatus.InProgress;
        }
    }
}
