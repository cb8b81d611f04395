/*
 * Keeps a fly hovering near the fixed point (500, 500), alternating bursts of wandering with idle
 * pauses. It flees when the player comes within 200 of that point while moving.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class FlyPersonality : SimPersonality
    {
        Point congregatePoint = new Point(500, 500);
        Vector2 vecPoint;
        int playerNoMoveFrames;
        int fidgetCount = 100;

        public FlyPersonality()
        {
            vecPoint = congregatePoint.ToVector2();
        }

        internal override void Update()
        {
            if (GameStatePlayGame.player.MovementComp.MovedThisFrame)
                playerNoMoveFrames = 0;
            else
                playerNoMoveFrames++;

            // playerNoMoveFrames below 50 means the player moved within the last 50 updates, so a
            // player who stands still near the flies stops scaring them.
            if (Vector2.Distance(vecPoint, GameStatePlayGame.player.MovementComp.Position) < 200 && playerNoMoveFrames < 50)
            {
                if (!sim.BrainOrders.IsTop<SimOrder_Flee>())
                {
                    sim.BrainOrders.PushToTop<SimOrder_Flee>();
                    sim.BrainOrders.Get<SimOrder_Flee>().DistanceFromPlayer = 100;
                    // Setting fidgetCount to 1 makes the next calm update start a fresh wander.
                    fidgetCount = 1;
                }
            }
            else if (fidgetCount > 0)
            {
                if (!sim.BrainOrders.IsTop<SimOrder_RandomWander>())
                {
                    sim.BrainOrders.PushToTop<SimOrder_RandomWander>();
                    SimOrder_RandomWander orderWander = sim.BrainOrders.Get<SimOrder_RandomWander>();
                    orderWander.SetStartPoint(congregatePoint);
                    orderWander.Distance = 5;
                    fidgetCount = 100 + BaseGame.randgenerator.Next(100);
                }
                fidgetCount--;
            }
            else
            {
                fidgetCount++;
                if (!sim.BrainOrders.IsTop<SimOrder_Idle>())
                {
                    sim.BrainOrders.PushToTop<SimOrder_Idle>();
                    sim.ClearDestination();
                    // The count then climbs back past zero, so a pause lasts about 50 to 149
                    // updates, while a wander lasts 100 to 199.
                    fidgetCount = -50 - BaseGame.randgenerator.Next(100);
                }
            }
        }
    }

}
