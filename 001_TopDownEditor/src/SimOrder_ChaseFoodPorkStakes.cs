/*
 * A sim order that looks for a nearby pickup the sim favours, walks to it with a speed boost set
 * by distance, and, once it touches one that is edible and at rest, claims it, gives it to an
 * eat-food order and puts that order on top. While no food is found, the sim stops moving and a
 * counter grows; after more than 100 updates without food, the order removes itself. Cleanup drops
 * the target and resets the counter, so the next use starts from zero.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System;

namespace TopDownEditor
{
    public class SimOrder_ChaseFoodPorkStakes : SimOrder
    {
        public int Range = 300;
        public PickupableObject nearestFood;
        static int WAIT_BEFORE_EXIT_MODE = 100;
        public int CountBeforeLeaveMode = 0;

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

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }


        public override void Update()
        {
            // The search runs only without a target, so a found pickup is kept until it stops
            // being edible.
            if (nearestFood == null)
            {
                nearestFood = GameStatePlayGame.CheckForNearbyAvailableObject(sim.moveComp.Location, Range, sim.IsFavouredType);
            }

            if (nearestFood == null)
            {
                sim.ClearDestination();
                // The counter is never reset in Update, so updates without food add up across the
                // order's whole run until Cleanup.
                CountBeforeLeaveMode++;
                if (CountBeforeLeaveMode > WAIT_BEFORE_EXIT_MODE)
                {
                    // The order removed here is this class.
                    sim.BrainOrders.Remove<SimOrder_ChaseFoodPorkStakes>();
                }
            }

            if (nearestFood != null)
            {
                // The boost rises as the sim closes in: at 160 pixels it is -0.4, at 120 it is 0,
                // at 80 it is 0.2, and under 70 it is 0.4.
                float dist = Vector2.Distance(sim.moveComp.Centre, nearestFood.Location.Center.ToVector2());
                if (dist < 70)
                {
                    sim.moveComp.SpeedBoost = 0.4f;
                }
                else if (dist < 100)
                {
                    sim.moveComp.SpeedBoost = 0.2f;
                }
                else if (dist < 150)
                {
                    sim.moveComp.SpeedBoost = 0f;
                }
                else
                {
                    sim.moveComp.SpeedBoost = -0.4f;
                }

                // The target point is 5 pixels in from the pickup's top-left corner.
                sim.Move(nearestFood.Location.X + 5, nearestFood.Location.Y + 5, SimMovementPathingType.Pathfinding);
                

                if (nearestFood.CanSomeoneEat)
                {
                    if (nearestFood.AtRest)
                    {
                        if (nearestFood.Location.Intersects(sim.moveComp.Location))
                        {

                            SimOrder_EatFood orderEatFood = sim.BrainOrders.GetOrAdd<SimOrder_EatFood>();
                            orderEatFood.nearestFood = nearestFood;

                            // Clearing CanSomeoneEat claims the pickup; if this order updates
                            // again, the else branch below drops it as a target.
                            nearestFood.CanSomeoneEat = false;

                            sim.BrainOrders.PushToTop<SimOrder_EatFood>();
                        }
                    }
                }
                else
                {
                    // A pickup that can no longer be eaten is dropped, so the next update searches
                    // again.
                    nearestFood = null;
                }


            }
        }
    }
}
