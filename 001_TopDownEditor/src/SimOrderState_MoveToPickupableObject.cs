/*
 * Walks the sim to the centre of a pickup, re-aiming whenever the object's centre has shifted, and
 * advances once arrived.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_MoveToPickupableObject : SimpleSimOrderStateBase {
		public readonly PickupableObject PickupableObject;

		public SimOrderState_MoveToPickupableObject(ScriptSimBase sim, SimOrder order, PickupableObject pickupableObject) : base(sim, order, "MoveToPickupableObject") {
			this.PickupableObject = pickupableObject;
		}

		public override void Begin() {
			Sim.Destination = PickupableObject.Location.Center;
		}

		public override void Update(GameTime gameTime) {
			// Arrival is checked before the re-aim, so a pickup that moves on the arrival frame is
			// not chased.
			if(Sim.HasReachedDestination()) {
				GoToNextState();
			} else {
				// In case the PickupableObject has moved.
				if(PickupableObject.Location.Center != Sim.Destination)
					Sim.Destination = PickupableObject.Location.Center;
			}
		}
		public override string ToString() {
			return string.Format("Moving to {0} at {1}", PickupableObject.GetItemLookup(), PickupableObject.Location.Center);
		}
	}
}
