/*
 * Does nothing and never advances by itself, so the order stays here until something else moves it
 * on.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_Wait : SimpleSimOrderStateBase {
		public SimOrderState_Wait(ScriptSimBase sim, SimOrder order) : base(sim, order, "Wait") { }

		public override string ToString() {
			return "Waiting";
		}
	}
}
