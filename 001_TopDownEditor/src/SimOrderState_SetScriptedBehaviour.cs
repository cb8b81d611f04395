/*
 * Switches the sim to a new scripted order on its first update.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_SetScriptedBehaviour : SimpleSimOrderStateBase {
		public SimOrder SetOrder;

		public SimOrderState_SetScriptedBehaviour(ScriptSimBase sim, SimOrder order, SimOrder setOrder) : base(sim, order,
			"SetScriptedBehaviour") {
			SetOrder = setOrder;
		}

		public override void Update(GameTime gameTime) {
			// The advance comes before the switch, so this step is closed out before
			// SetScriptedBehaviour installs the new order.
			GoToNextState();
			Sim.SetScriptedBehaviour(SetOrder);
		}

		public override string ToString() {
			return "Setting order to " + SetOrder.GetType().Name;
		}
	}
}
