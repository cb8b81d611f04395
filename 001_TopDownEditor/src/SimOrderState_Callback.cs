/*
 * Runs the stored action once when the state begins, then advances at once, so Update has nothing
 * to do.
 */
using System;
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_Callback : SimpleSimOrderStateBase {
		public Action Callback;

		public SimOrderState_Callback(ScriptSimBase sim, SimOrder order, Action callback) : base(sim, order, "Callback") {
			Callback = callback;
		}

		public override void Begin() {
			// A null Callback throws here, before the order can advance.
			Callback.Invoke();
			GoToNextState();
		}

		public override void Update(GameTime gameTime) { }
	}
}
