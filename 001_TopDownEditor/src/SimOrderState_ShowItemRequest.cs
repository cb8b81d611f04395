/*
 * One-shot order state: the first Update asks the sim to request the stored item ID, with an
 * optional star rating, then goes straight to the next state.
 */
namespace TopDownEditor
{
public class SimOrderState_ShowItemRequest : SimpleSimOrderStateBase
{
    public SimOrderState_ShowItemRequest(ScriptSimBase sim, SimOrder order, int itemID, int? stars = null)
        : base(sim, order, "ShowItemRequest")
    {
        ItemID = itemID;
        Stars = stars;
    }

    public int ItemID;
    public int? Stars;

    public override void Begin()
    {
    }

    public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
    {
        Sim.RequestItem(ItemID, Stars);

        GoToNextState();
    }

    public override string ToString()
    {
        return string.Format("Showing request for item ID {0}", ItemID);
    }
}
}
