/*
 * Clears the sim's route at Begin and idles until IsStoryTaskComplete is set from outside, then
 * advances on the next update.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor {
	public class SimOrderState_WaitForStoryTaskToComplete : SimpleSimOrderStateBase {
		public bool IsStoryTaskComplete;
		
		public SimOrderState_WaitForStoryTaskToComplete(ScriptSimBase sim, SimOrder order) : base(sim, order, "WaitForStoryTaskToComplete") { }

		public override void Begin() {
			Sim.moveComp.ClearRoute();
		}

		public override void Update(GameTime gameTime) {
			if(IsStoryTaskComplete) {
				GoToNextState();
			}
		}

		public override string ToString() {
			return "Waiting for story task to be complete.";
		}
	}
}
