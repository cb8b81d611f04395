/*
 * Restores the sim's speed settings with FullSpeedReset on the first update, then advances at
 * once.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_ResetSpeed : SimpleSimOrderStateBase {
		public SimOrderState_ResetSpeed(ScriptSimBase sim, SimOrder order) : base(sim, order, "ResetSpeed") { }

		public override void Update(GameTime gameTime) {
			Sim.FullSpeedReset();
			GoToNextState();
		}
	}
}
