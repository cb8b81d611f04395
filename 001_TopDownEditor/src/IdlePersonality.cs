/*
 * Keeps a sim idle by pushing an idle order back on top whenever another order displaces it.
 */
using Microsoft.Xna.Framework;

using MonoProtoFramework;

namespace TopDownEditor
{
    class IdlePersonality : SimPersonality
    {
        internal override void Update()
        {
            if (this.sim.BrainOrders.IsTop<SimOrder_Idle>() == false)
            {
                this.sim.BrainOrders.PushToTop<SimOrder_Idle>();
            }
        }
    }
}
