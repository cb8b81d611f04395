using MonoProtoFramework;
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    /// <summary>
    /// Walks a temporary sim to the level exit found at construction time and removes it once it
    /// gets there.
    /// </summary>
    public class SimOrder_TemporarySimLeaveLevel : SimOrder
    {
        Point currentDestination;

        public SimOrder_TemporarySimLeaveLevel()
        {
            currentDestination = GameStatePlayGame.FindLevelExit();
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override string ToString()
        {
            return "Leave Level";
        }

        public override void Update()
        {
            // Uses || of two inequalities, so the sim is removed only once both its X and its Y
            // match the exit.
            if (sim.moveComp.ActualCollision.X != currentDestination.X ||
                sim.moveComp.ActualCollision.Y != currentDestination.Y)
            {
                sim.Move(currentDestination.X, currentDestination.Y, SimMovementPathingType.Pathfinding);
            }
            else
                SimManager.RemoveTemporarySim(sim);
        }
    }
}
