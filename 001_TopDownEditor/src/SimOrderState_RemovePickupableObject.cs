/*
 * On its first update it takes the stored pickup off the current map and advances straight after;
 * Begin does nothing.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_RemovePickupableObject : SimpleSimOrderStateBase {
		public readonly PickupableObject PickupableObject;

		public SimOrderState_RemovePickupableObject(ScriptSimBase sim, SimOrder order, PickupableObject pickupableObject) : base(sim, order, "RemovePickupableObject") {
			this.PickupableObject = pickupableObject;
		}

		public override void Begin() { }

		public override void Update(GameTime gameTime) {
			// Removal uses whichever map is current when the state runs, not the map current when
			// the state was built.
			GameStatePlayGame.currentMap.RemoveDynamicGameObject(PickupableObject);
			GoToNextState();
		}

		public override string ToString() {
			return "Removing object from map " + PickupableObject.Name;
		}
	}
}
