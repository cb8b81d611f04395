/*
 * Puts a sim back at a logged position and destination, lets it walk there, then cancels itself
 * and reinstates the order captured at construction.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class SimOrder_RestoreNav : SimOrder
    {
        public SimOrder PreviousOrder;

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public SimOrder_RestoreNav(ScriptSimBase sim, AILogManager.AILogSimData data)
        {
            CanInterrupt = false;

            this.sim = sim;
            sim.moveComp.SetPosition(data.Position.X, data.Position.Y, false, true, false);
            sim.Destination = data.Destination;

            // Captured here, so the order restored is whatever was on top when this order was
            // built.
            PreviousOrder = sim.BrainOrders.GetTop();
        }

        /// <summary>
        /// Empty override, so nothing extra runs while the sim walks.
        /// </summary>
        internal override void UpdateWhileMoving()
        {
        }

        public override void Update()
        {
            if (sim.HasReachedDestination())
                Cancel();
        }

        internal override void Cancel()
        {
            // Cancelling, on arrival or otherwise, inserts PreviousOrder in place of this one.
            CancelAndInsertOrder(PreviousOrder);
        }

        internal override int GetLevelForOrder()
        {
            return sim.CurrentLevel;
        }

        public override string ToString()
        {
            return "NavDebugging to " + sim.Destination.ToString();
        }
    }
}
