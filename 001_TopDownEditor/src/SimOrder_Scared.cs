/*
 * Makes a sim flee 15 tiles straight away from a fear source at triple speed, and the order ends
 * when it arrives. The order cannot be interrupted, a failed route cancels it, and the original
 * speed boost is restored in cleanup.
 */
using Microsoft.Xna.Framework;
using System;

namespace TopDownEditor
{
    public class SimOrder_Scared : SimOrder
    {
        public const Int32 FLEE_TILE_DISTANCE = 15;

        private readonly Point _fearSource;
        private Point _targetPosition;

        private float _originalSpeedBoost;

        public SimOrder_Scared(Point fearSource)
        {
            CanInterrupt = false;
            _fearSource = fearSource;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            // Set before base.Init so it is already in effect when the route is planned.
            CancelOnRouteFailed = true;
            base.Init(sim, inObject);

            var positionAsVector = sim.moveComp.ActualCollision.Location.ToVector2();
            // The run direction goes from the fear source to the collision box's top-left corner.
            // If the two coincide, the zero vector is not normalised and the target becomes the
            // sim's own tile.
            var runDirection = positionAsVector - _fearSource.ToVector2();

            if (runDirection.Length() != 0)
                runDirection.Normalize();

            // Example: sim at (100,0) and source at (0,0) give direction (1,0); if
            // ACTUAL_TILE_SIZE were 16, the target would be (340,0).
            var runDistance = runDirection * (TopDownMap.ACTUAL_TILE_SIZE * FLEE_TILE_DISTANCE);
            var runToPosition = runDistance + positionAsVector;

            // Off-map or blocked targets are moved to the nearest valid tile; when none exists the
            // order is cancelled before the speed is changed.
            if (!TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(runToPosition.ToPoint()), out var targetTilePosition))
            {
                Cancel();
                return;
            }

            _targetPosition = TopDownMap.ToWorldPoint(targetTilePosition);

            // The previous boost is saved so InternalCleanup can put it back after the flee at
            // boost 3.
            _originalSpeedBoost = sim.moveComp.SpeedBoost;
            sim.moveComp.SpeedBoost = 3;

            sim.SimStateMachine.MoveToPoint(_targetPosition);
        }

        public override SimActivity GetActivity() => SimActivity.SCARED;

        protected override void InternalCleanup()
        {
            sim.moveComp.SpeedBoost = _originalSpeedBoost;
        }

        public override void Update()
        {
            if (sim.HasReachedDestination())
            {
                Cancel();
            }
        }
    }
}
