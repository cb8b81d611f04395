/*
 * Uses the fly's pattern of wandering, pausing and fleeing from a moving player within 200, but
 * centred on a randomly found nearby light instead of a fixed point, with longer wanders and
 * shorter pauses.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class MothPersonality : SimPersonality
    {
        Point congregatePoint = new Point(500, 500);
        Vector2 vecPoint;
        int playerNoMoveFrames;
        int fidgetCount = 100;
        InteractableObject focusObj;

        public MothPersonality()
        {
            vecPoint = congregatePoint.ToVector2();
        }

        internal override void Update()
        {
            // A new light is looked for whenever focusObj is null; if none is found, the moth
            // keeps its previous point, which starts at (500, 500).
            if (focusObj == null)
            {
                focusObj = GameStatePlayGame.FindRandomLightNearby();
                if (focusObj != null)
                {
                    congregatePoint.X = focusObj.Location.Center.X;
                    congregatePoint.Y = focusObj.Location.Center.Y;
                    vecPoint = congregatePoint.ToVector2();
                }
            }
            if (GameStatePlayGame.player.MovementComp.MovedThisFrame)
                playerNoMoveFrames = 0;
            else
                playerNoMoveFrames++;
            // playerNoMoveFrames below 50 means the player moved within the last 50 updates.
            if (Vector2.Distance(vecPoint, GameStatePlayGame.player.MovementComp.Position) < 200 && playerNoMoveFrames < 50)
            {
                if (!sim.BrainOrders.IsTop<SimOrder_Flee>())
                {
                    sim.BrainOrders.PushToTop<SimOrder_Flee>();
                    sim.BrainOrders.Get<SimOrder_Flee>().DistanceFromPlayer = 100;
                    // Half the time a scare also drops the light, so the next update looks for
                    // another, which may be the same one.
                    if (BaseGame.randgenerator.Next(2) == 0)
                        focusObj = null;
                    fidgetCount = 1;
                }
            }
            else if (fidgetCount>0)
            {
                if (!sim.BrainOrders.IsTop<SimOrder_RandomWander>())
                {
                    sim.BrainOrders.PushToTop<SimOrder_RandomWander>();
                    SimOrder_RandomWander orderWander = sim.BrainOrders.Get<SimOrder_RandomWander>();
                    orderWander.SetStartPoint(congregatePoint);
                    orderWander.Distance = 5;
                    // A wander lasts 200 to 299 updates. The idle count set below, -20 to -89,
                    // gives a pause of about 20 to 89 updates as it climbs back past zero.
                    fidgetCount = 200 + BaseGame.randgenerator.Next(100);
                }
                fidgetCount--;
            }else
            {
                fidgetCount++;
                if (!sim.BrainOrders.IsTop<SimOrder_Idle>())
                {
                    sim.BrainOrders.PushToTop<SimOrder_Idle>();
                    sim.ClearDestination();
                    fidgetCount = -20 - BaseGame.randgenerator.Next(70);
                }
            }
        }
    }

}
