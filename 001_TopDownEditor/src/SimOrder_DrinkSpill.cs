/*
 * Walks a sim to a nearby spill of its favoured type and drinks one unit per frame while
 * overlapping it. The order removes itself when no spill is found or Drink returns false.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_DrinkSpill : SimOrder
    {
        public int Range = 300;

        public GroundObject spill = null;

        public override void Cleanup()
        {
            base.Cleanup();

            spill = null;
        }

        public override string ToString()
        {
            return "Drink spill";
        }

        public override void Update()
        {
            // find a spill
            if(spill == null)
            {
                spill = GameStatePlayGame.CheckForNearbySpill(sim.moveComp.Location, Range, sim.FavouredSpillType);
            }

            if(spill != null)
            {
                if(spill.Location.Intersects(sim.moveComp.Location))
                {
                    // Drink(1) runs once per overlapping frame; a false result ends the order.
                    if(spill.Drink(1) == false)
                    {
                        sim.BrainOrders.Remove<SimOrder_DrinkSpill>();
                    }
                }

                // The move to the spill's corner plus 5 is issued every frame, including the frame
                // on which the order is removed.
                sim.Move(spill.Location.X + 5, spill.Location.Y + 5);
            }
            else
            {
                // no more drink
                sim.BrainOrders.Remove<SimOrder_DrinkSpill>();
            }
        }
    }
}
