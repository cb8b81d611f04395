/*
 * Drives a sim to one fixed point: every Update issues a pathfinding move until the top-left of
 * its collision box matches the point.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    public class SimOrder_DebugGoToLocation : SimOrder
    {
        private Point currentDestination;

        public SimOrder_DebugGoToLocation() { }

        public SimOrder_DebugGoToLocation(Point endpoint) => SetEndPoint(endpoint);

        public override SimActivity GetActivity() => SimActivity.NONE;

        /// <summary>
        /// The order counts as belonging to whatever map is loaded.
        /// </summary>
        internal override int GetLevelForOrder() => GameStatePlayGame.GetCurrentMapID();

        public override string ToString() => "Debug Go to point";

        /// <summary>
        /// Can retarget a running order; the next Update heads for the new point.
        /// </summary>
        public void SetEndPoint(Point endpoint) => currentDestination = endpoint;

        public override void Update()
        {
            if(sim.moveComp.ActualCollision.X != currentDestination.X ||
                sim.moveComp.ActualCollision.Y != currentDestination.Y)
            {
                sim.Move(currentDestination.X, currentDestination.Y, SimMovementPathingType.Pathfinding);   
            }
        }
    }
}
