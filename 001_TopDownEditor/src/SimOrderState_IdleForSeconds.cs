/*
 * Counts the given seconds down by each frame's elapsed game time, and advances once the remainder
 * reaches zero or below.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_IdleForSeconds : SimpleSimOrderStateBase {
		public float TimeSeconds;

		public SimOrderState_IdleForSeconds(ScriptSimBase sim, SimOrder order, float timeSeconds) :
			base(sim, order, "IdleForSeconds") {
			this.TimeSeconds = timeSeconds;
		}

		public override void Update(GameTime gameTime) {
			TimeSeconds -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			// A zero or negative duration ends on the first update.
			if(TimeSeconds <= 0) {
				GoToNextState();
			}
		}

		public override string ToString() {
			return string.Format("Idle for {0:0.00}s", TimeSeconds);
		}
	}
}
