/*
 * Scares the target sim away from this sim's collision centre as soon as the state begins, then
 * advances; Update has no work.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_ScareSim : SimpleSimOrderStateBase {
		public readonly ScriptSimBase TargetSim;
		
		public SimOrderState_ScareSim(ScriptSimBase sim, SimOrder order, ScriptSimBase targetSim) : base(sim, order, "ScareSim") {
			this.TargetSim = targetSim;
		}

		public override void Begin() {
			SimManager.ScareSim(TargetSim, Sim.moveComp.ActualCollision.Center);
			GoToNextState();
		}
	}
}
