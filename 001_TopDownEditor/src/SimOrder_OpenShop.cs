/*
 * Sends a shopkeeper to open their shop in a fixed order: first the sign at the home, then the
 * gate, then a walk to a work point. Each Update handles only the first step still needed. Nothing
 * happens when the sim's home is in the player's owned shops, because ownsShop then goes false and
 * Update skips everything.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SimOrder_OpenShop : SimOrder
    {
        ScriptObject_LevelMarker workPoint;
        InteractableObject sign;
        InteractableObject door;
        /// <summary>
        /// Set false when the home is among the player's ShopsOwned, which stops all behaviour; it
        /// is never set back to true.
        /// </summary>
        bool ownsShop = true;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            FindShop(sim);
        }

        /// <summary>
        /// With AssociatedHome -1 nothing is looked up, so sign and door stay null and only the
        /// work-point step can run.
        /// </summary>
        private void FindShop(ScriptSimBase sim)
        {
            if (sim.AssociatedHome != -1)
            {
                door = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Gate, sim.AssociatedHome);
                sign = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Sign, sim.AssociatedHome);
                if (GameStatePlayGame.saveData.PlayerData.ShopsOwned.Contains(sim.AssociatedHome))
                {
                    ownsShop = false;
                }
            }
        }

        public override void Update()
        {
            if (ownsShop)
            {
                if (sign != null && sign.Open == false)
                {
                    sim.Move(sign.GetNavPoint());
                    // Checked again while walking, so if the player takes over the shop mid-walk
                    // the order stops before the sign is opened.
                    if (GameStatePlayGame.saveData.PlayerData.ShopsOwned.Contains(sim.AssociatedHome))
                    {
                        ownsShop = false;
                    }

                    if (sim.HasReachedDestination())
                    {
                        sign.Open = true;
                    }
                }
                else if (door != null && door.Open == false)
                {
                    // The gate is reached at its location centre, not a nav point, and ToggleGate
                    // is used instead of setting Open directly.
                    sim.Move(door.Location.Center);
                    if (sim.HasReachedDestination())
                    {
                        door.ToggleGate(true, true);
                    }
                }
                else if (workPoint == null)
                {
                    // Retried every update until a work point is found. Once found, every branch
                    // is false on later updates, so the walk started here is not issued again.
                    workPoint = GameStatePlayGame.FindWorkPoint(sim);
                    if (workPoint != null)
                    {
                        FindShop(sim);
                        sim.Move(workPoint.Location.Center);
                    }
                }
            }
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.OPENSHOP;
        }

        public override string ToString()
        {
            return ("Open Shop");
        }
    }
}
