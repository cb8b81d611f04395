/*
 * A one-step order state: on its first update it hands the stored pickup to the player, then
 * advances to the next state at once.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_AddPickupableObject : SimpleSimOrderStateBase {
		public PickupableObject Pickup;

		public SimOrderState_AddPickupableObject(ScriptSimBase sim, SimOrder order, PickupableObject pickup) : base(sim, order, "AddPickupableObject") {
			this.Pickup = pickup;
		}

		/// <summary>
		/// Nothing happens at start; the handover waits for the first Update tick.
		/// </summary>
		public override void Begin() { }

		public override void Update(GameTime gameTime) {
			GameStatePlayGame.player.HandlePickupObject(Pickup);
			GoToNextState();
		}
		public override string ToString() {
			return "Giving player object " + Pickup.Name;
		}
	}
}
