/*
 * Sends a sim after the nearest available food of its favoured type within Range and hands that
 * food to SimOrder_EatFood on contact. When nothing is found, the sim stops and a counter rises;
 * once the counter passes WAIT_BEFORE_EXIT_MODE, the order removes itself.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_ChaseFood : SimOrder
    {
        public int Range = 300;

        public PickupableObject nearestFood = null;

        public int CountBeforeLeaveMode = 0;
        static int WAIT_BEFORE_EXIT_MODE = 100;

        public override void Cleanup()
        {
            base.Cleanup();

            nearestFood = null;

            CountBeforeLeaveMode = 0;
        }

        public override string ToString()
        {
            return "Chase food " + CountBeforeLeaveMode;
        }

        public override void Update()
        {
            // find a food object
            if (nearestFood == null)
            {
                nearestFood = GameStatePlayGame.CheckForNearbyAvailableObject(sim.moveComp.Location, Range, sim.FavouredFoodType);
            }

            if(nearestFood == null)
            {
                sim.ClearDestination();
                CountBeforeLeaveMode += 1;
                // Only Cleanup resets the counter, so finding food in between does not restart the
                // wait; the order leaves on the 101st empty update counted since Cleanup.
                if(CountBeforeLeaveMode > WAIT_BEFORE_EXIT_MODE)
                {
                    sim.BrainOrders.Remove<SimOrder_ChaseFood>();
                }
            }
            if (nearestFood != null)
            {
                sim.Move(nearestFood.Location.X + 5, nearestFood.Location.Y + 5);
                // Eating starts only when the food is claimable, at rest and overlapping the sim.
                // EatFood receives the reference, the food is claimed by clearing CanSomeoneEat,
                // and then EatFood is pushed.
                if(nearestFood.CanSomeoneEat && nearestFood.AtRest && nearestFood.Location.Intersects(sim.moveComp.Location))
                {
                    sim.BrainOrders.GetOrAdd<SimOrder_EatFood>().nearestFood = nearestFood;
                    nearestFood.CanSomeoneEat = false;
                    sim.BrainOrders.PushToTop<SimOrder_EatFood>();
                }
                else if(nearestFood.CanSomeoneEat == false)
                {
                    nearestFood = null;
                }
            }
        }
    }
}
