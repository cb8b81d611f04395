/*
 * Walks a sim back from gathering to the level's scheduler object, then clears its
 * return-from-gather routine override and removes the order.
 */
using MonoProtoFramework;
using TopDownEditor.NewUI.Screens;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class SimOrder_ReturnHomeFromGather : SimOrder
    {
        InteractableObject rack;

        public override void Update()
        {
            // The scheduler object is searched for on each update until found, and the walk is
            // issued once.
            if (rack == null)
            {
                rack = GameStatePlayGame.FindInteractableOfType(InteractType.Scheduler, false);
                if (rack != null)
                {
                    sim.Move(rack.GetNavPoint());
                }
            }

            if (sim.HasReachedDestination())
            {
                List<Stock> list = sim.saveData.GatheredItems;

                // Clearing the override before removing the order keeps the routine from issuing
                // this order again.
                GameStatePlayGame.saveData.ClearNPCRoutineOverride(sim.UniqueID, NPCRoutineOverride.ReturnFromGather);
                // Removes this order by type.
                sim.BrainOrders.RemoveAndCleanup<SimOrder_ReturnHomeFromGather>();
            }
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.RETURN_FROM_GATHER;
        }

        public override string ToString()
        {
            return ("Return home");
        }
    }
}
