/*
 * Keeps the owl perching: an idle top order or an empty order list gets a new perching behaviour,
 * following the player drops any perching order, and the follow toggle only works once the
 * player's save data holds animal 114.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class OwlPersonality : SimPersonality
    {
        internal override void Setup()
        {
        }

        internal override void Update()
        {
            if (sim.BrainOrders.IsTop<SimOrder_Idle>() || sim.BrainOrders.orders.Count == 0)
            {
                sim.SetScriptedBehaviour(new SimOrder_OwlPerching());
                return;
            }
            if (sim.BrainOrders.IsTop<SimOrder_FollowPlayer>())
            {
                sim.BrainOrders.Remove<SimOrder_OwlPerching>();
            }
        }

        internal override void ToggleFollowOverride()
        {
            var owl = GameStatePlayGame.saveData.PlayerData.GetAnimal(114);
            if (owl == null)
                return;

            base.ToggleFollowOverride();
        }
    }
}
