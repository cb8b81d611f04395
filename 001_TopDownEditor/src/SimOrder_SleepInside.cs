/*
 * Puts a sim to sleep at an inside sleep point near it, falling back to ordinary sleep when none
 * is found. sleepCount is one budget shared by the search and the sleep: each failed search and
 * each still update at the point takes one off. Below zero, a failed search replaces all orders
 * with SimOrder_Sleep, while a sleeping sim removes this order, and its cleanup wakes the sim.
 */
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_SleepInside : SimOrder
    {
        private ScriptObject_LevelMarker insidePoint;
        /// <summary>
        /// Starts at 500, so the 501st decrement ends the search or the sleep.
        /// </summary>
        private int sleepCount = 500;

        public override string ToString()
        {
            return "Sleep Inside";
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.SLEEP;
        }
        public override void Update()
        {
            if (insidePoint == null)
            {
                insidePoint = GameStatePlayGame.FindInsideSleepPoint(sim.moveComp.Location);
                if (insidePoint == null)
                {
                    // failed to find a sleep point! 
                    sleepCount--;
                    if (sleepCount < 0)
                    {
                        sim.BrainOrders.ClearAndAddOrder<SimOrder_Sleep>();

                    }
                }
            }
            else
            {
                if (insidePoint.Location.Intersects(sim.moveComp.Location))
                {
                    if (!sim.Sleeping)
                    {
                        sim.Sleeping = true;
                    }
                    // Only updates where the sim didn't move count toward waking.
                    if (!sim.moveComp.MovedThisFrame)
                    {
                        sleepCount--;
                        if (sleepCount < 0)
                        {
                            sim.BrainOrders.RemoveAndCleanup<SimOrder_SleepInside>();
                        }
                    }
                }
                else
                {
                    sim.Move(insidePoint.Location.Center);
                }
            }
        }

        protected override void InternalCleanup()
        {
            sim.Sleeping = false;
        }
    }
}
