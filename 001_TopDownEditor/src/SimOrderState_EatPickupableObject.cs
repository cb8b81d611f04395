/*
 * A single-tick state that makes the sim react to eating the stored pickup and then advances; this
 * state does not remove the pickup from the map.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_EatPickupableObject : SimpleSimOrderStateBase {
		public readonly PickupableObject PickupableObject;
		
		public SimOrderState_EatPickupableObject(ScriptSimBase sim, SimOrder order, PickupableObject pickupableObject) : base(sim, order, "EatPickupableObject") {
			this.PickupableObject = pickupableObject;
		}

		public override void Update(GameTime gameTime) {
			Sim.ReactToEating(PickupableObject, true, true);
			GoToNextState();
		}

		public override string ToString() {
			// Display text uses the item's lookup value rather than its Name.
			return string.Format("Eating a {0}", PickupableObject.GetItemLookup());
		}
	}
}
