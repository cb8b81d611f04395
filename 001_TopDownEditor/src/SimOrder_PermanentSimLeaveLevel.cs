/*
 * Walks a sim to the level exit by pathfinding and deactivates it on arrival.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_PermanentSimLeaveLevel : SimOrder
    {
        Point currentDestination;

        /// <summary>
        /// The exit is chosen once, when the order is built, not in Init.
        /// </summary>
        public SimOrder_PermanentSimLeaveLevel()
        {
            currentDestination = GameStatePlayGame.FindLevelExit();
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override string ToString()
        {
            return ("Leave Level");
        }

        public override void Update()
        {
            // Deactivates once both coordinates match the exit, because either differing is
            // enough to keep moving.
            if (sim.moveComp.ActualCollision.X != currentDestination.X || sim.moveComp.ActualCollision.Y != currentDestination.Y)
            {
                sim.Move(currentDestination.X, currentDestination.Y, SimMovementPathingType.Pathfinding);
            }
            else
            {
                sim.Active = false;
            }
        }
    }
}
