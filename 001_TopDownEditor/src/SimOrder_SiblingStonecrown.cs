/*
 * Keeps the Stonecrown sibling at a night spot or a day spot, facing -X. It is moved between the
 * two only while off screen, so the change is never made in view.
 */
namespace TopDownEditor
{
    class SimOrder_SiblingStonecrown : SimOrder
    {
        bool saidThing;
        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }
        public override void Update()
        {
            if (!sim.IsOnScreen())
            {
                if (GameStatePlayGame.IsNight())
                {
                    sim.moveComp.SetPosition(1638, 947, false, true);
                }
                else
                {

                    sim.moveComp.SetPosition(4197, 3259, false, true);

                }
            }
            sim.moveComp.FacingDirection = new Microsoft.Xna.Framework.Vector2(-1, 0);
            // Clearing the destination and route on every call keeps the sibling from walking off
            // its spot.
            sim.ClearDestination();
            sim.moveComp.ClearRoute();
        }
    }
}
