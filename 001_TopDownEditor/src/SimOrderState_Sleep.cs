/*
 * Marks the sim asleep from Begin until End and never advances itself, so it lasts until something
 * else ends the state.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_Sleep : SimpleSimOrderStateBase {
		public SimOrderState_Sleep(ScriptSimBase sim, SimOrder order) : base(sim, order, "Sleep") { }

		public override void Begin() {
			Sim.Sleeping = true;
		}

		public override void End() {
			Sim.Sleeping = false;
		}
	}
}
