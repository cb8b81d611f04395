/*
 * Holds a sim in place while the map that was loaded when the order was created stays loaded, then
 * removes the order.
 */
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_StayWhilePlayerIsInLevel : SimOrder
    {
        int stayingLevel = 0;

        public SimOrder_StayWhilePlayerIsInLevel() : base()
        {
            // Captured at construction rather than in Init.
            stayingLevel = GameStatePlayGame.GetCurrentMapID();
        }

        internal override void AdjustToLevelLoad()
        {
            base.AdjustToLevelLoad();
        }

        internal override int GetLevelForOrder()
        {
            // Once the map changes, the order reports the sim's associated level instead.
            if (stayingLevel == GameStatePlayGame.GetCurrentMapID())
                return stayingLevel;
            else return sim.AssociatedLevel;
        }

        public override void Update()
        {
            // Cleared every frame so the sim does not walk away.
            sim.ClearDestination();
            if (GameStatePlayGame.GetCurrentMapID() != stayingLevel)
            {
                sim.BrainOrders.RemoveAndCleanup<SimOrder_StayWhilePlayerIsInLevel>();
            }
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.STAY;
        }

        public override string ToString()
        {
            return "Stay while level is " + GameStatePlayGame.Overview.MapLookup[stayingLevel].LevelName;
        }
    }
}
