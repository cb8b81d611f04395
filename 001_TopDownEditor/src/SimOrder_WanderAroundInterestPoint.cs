/*
 * Builds a tour of random walkable tiles around an interest marker and walks it, idling at each
 * stop. Init picks up to WanderPoints points within DistanceFromPoint tiles, queues a move state
 * and an idle state per point, and cancels if the machine does not start. Update then only ticks
 * the state machine.
 */
using MonoProtoFramework;
using MonoProtoFramework.Entity;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class SimOrder_WanderAroundInterestPoint : SimOrder
    {
        /// <summary>
        /// Seconds to idle at each stop.
        /// </summary>
        public float IdleTimeSeconds;
        public ScriptObject_LevelMarker InterestPoint;
        public int DistanceFromPoint;
        public int WanderPoints;

        /// <summary>
        /// A scratch list shared by all instances and cleared on each Init; Point is a value type,
        /// so queued states keep their own copies after a later clear.
        /// </summary>
        private static List<Point> _tempPoints = new List<Point>();

        public SimOrder_WanderAroundInterestPoint(ScriptObject_LevelMarker interestPoint, float idleTimeSeconds, int distanceFromPoint, int wanderPoints = 1)
        {
            IdleTimeSeconds = idleTimeSeconds;
            InterestPoint = interestPoint;
            DistanceFromPoint = distanceFromPoint;
            WanderPoints = wanderPoints;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            StateMachine = new MonoProtoFramework.Entity.SimpleStateMachine(true);

            Point intPoint = InterestPoint.Location.Location;

            _tempPoints.Clear();
            Point centreTile = TopDownMap.ToTilePoint(intPoint);
            bool anyValid = false;
            // Scans the (2D+1) by (2D+1) tile square and stops at the first walkable tile; with D
            // at 2 that is at most 25 checks.
            for (int dy = -DistanceFromPoint; dy <= DistanceFromPoint && !anyValid; dy++)
                for (int dx = -DistanceFromPoint; dx <= DistanceFromPoint && !anyValid; dx++)
                    anyValid = TopDownMap.IsValidNavPosition(centreTile.Y + dy, centreTile.X + dx);
            // Loops until enough valid tiles are found; it is skipped when no tile in the area is
            // walkable.
            while (anyValid && _tempPoints.Count < WanderPoints)
            {
                // Next(-D, D + 1) covers both ends, so offsets run from -D to D tiles on each
                // axis.
                Point randPoint = TopDownMap.ToTilePoint(intPoint) + new Point(BaseGame.randgenerator.Next(-DistanceFromPoint, DistanceFromPoint + 1), BaseGame.randgenerator.Next(-DistanceFromPoint, DistanceFromPoint + 1));
                Point pp = TopDownMap.ToWorldPoint(randPoint);

                if(GameStatePlayGame.levelTransitioning == true)
                    break;  // We've transitioned and things are out of sync. Leave.

                if (!_tempPoints.Contains(pp) && TopDownMap.IsValidNavPosition(randPoint.Y, randPoint.X))
                {
                    // Stored as the tile's world corner plus TILE_CENTER_OFFSET.
                    _tempPoints.Add(pp + TopDownMap.TILE_CENTER_OFFSET);
                }
            }

            // Each point gives a move state then an idle state, visited in the order they were
            // picked.
            foreach (Point point in _tempPoints)
            {
                StateMachine.QueueState(new SimOrderState_MoveToDestination(sim, this, point));
                StateMachine.QueueState(new SimOrderState_IdleForSeconds(sim, this, IdleTimeSeconds));
            }

            if (!StateMachine.Start())
                Cancel();
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {
            StateMachine.Update(GameStatePlayGame.GameTime);
        }

        internal override int GetLevelForOrder()
        {
            return sim.CurrentLevel;
        }

        public override string ToString()
        {
            return StateBasedToString();
        }
    }
}
