/*
 * Sends a sim to a relax point and faces it the way the marker says. From hour 19 on, the sim
 * first goes to light the home's brazier if it is off. Without a free relax point the sim goes to
 * its spot at home instead. The reserved point is released in cleanup.
 */
using TopDownEditor.NewUI.Screens;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SimOrder_Relax : SimOrder
    {
        ScriptObject_LevelMarker relaxPoint;
        InteractableObject fireplace;

        internal override void FamilyOrderCompleteAwards()
        {
            FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.Relax].RewardCompletion(sim, false);
        }

        public override void Update()
        {
            // Retried on each update until a point is found. Occupy marks it as taken by this sim,
            // and cleanup clears it with null.
            if (relaxPoint == null)
            {
                relaxPoint = GameStatePlayGame.FindRelaxPoint(sim);
                if (relaxPoint != null)
                {
                    relaxPoint.Occupy(sim);
                }
            }

            if (fireplace == null)
            {
                fireplace = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Brazier, sim.AssociatedHome);
            }

            if (relaxPoint == null)
            {
                if (sim.GetHome(GameStatePlayGame.Overview) != null)
                {
                    Point point = sim.GetHome(GameStatePlayGame.Overview).GetSimPosition(sim.UniqueID);

                    sim.Move(point);
                }
            }
            else
            {
                // Only from hour 19 on, and only while the brazier's light is off; after
                // interacting, the sim heads back to the relax point.
                if (fireplace != null && !fireplace.light.IsOn && GameStatePlayGame.TimeOfDay >= 19)
                {
                    sim.Move(fireplace.GetNavPoint());
                    if (sim.HasReachedDestination())
                    {
                        fireplace.OnInteract();
                        sim.Move(relaxPoint.Location.Center);
                    }
                }
                else
                {
                    // Facing is applied only after arrival; otherwise the walk to the point is
                    // issued again.
                    if (sim.HasReachedDestination())
                    {
                        sim.moveComp.FacingDirection = relaxPoint.GetFacingDirection();
                    }
                    else
                    {
                        sim.Move(relaxPoint.Location.Center);
                    }
                }
            }
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.RELAX;
        }

        public override string ToString()
        {
            return ("Relax");
        }

        protected override void InternalCleanup()
        {
            base.InternalCleanup();
            if (relaxPoint != null)
            {
                relaxPoint.Occupy(null);
                relaxPoint = null;
            }
        }
    }
}
