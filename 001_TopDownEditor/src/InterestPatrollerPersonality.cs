/*
 * Keeps a sim patrolling one interest marker by issuing a fresh wander order each time that order
 * is no longer on top.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class InterestPatrollerPersonality : SimPersonality
    {
        static int LINGERING_MIN = 2;
        static int LINGERING_MAX = 5;

        public ScriptObject_LevelMarker InterestPoint;
        public int DistanceFromPoint;
        public int WanderPoints;

        public InterestPatrollerPersonality(ScriptObject_LevelMarker interestPoint, int distanceFromPoint, int wanderPoints)
        {
            InterestPoint = interestPoint;
            DistanceFromPoint = distanceFromPoint;
            WanderPoints = wanderPoints;
        }

        internal override void Update()
        {
            if (!sim.BrainOrders.IsTop<SimOrder_WanderAroundInterestPoint>())
            {
                // Next(2, 5) excludes its upper bound, so each stop lingers a whole 2, 3 or 4
                // seconds.
                sim.SetScriptedBehaviour(new SimOrder_WanderAroundInterestPoint(InterestPoint, BaseGame.randgenerator.Next(LINGERING_MIN, LINGERING_MAX), DistanceFromPoint, WanderPoints));
            }
        }
    }
}
