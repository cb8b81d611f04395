/*
 * Turns the sim to face a fixed world point on its first update, then advances at once.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_FaceTowards : SimpleSimOrderStateBase {
		public Vector2 FaceTowards;

		public SimOrderState_FaceTowards(ScriptSimBase sim, SimOrder order, Vector2 faceTowards) :
			base(sim, order, "MoveToDestination") {
			this.FaceTowards = faceTowards;
		}

		public override void Begin() { }

		public override void Update(GameTime gameTime) {
			// One call is enough, because the state advances without checking whether the turn has
			// finished.
			Sim.moveComp.TurnToFaceObject(FaceTowards);
			GoToNextState();
		}

		public override string ToString() {
			return string.Format("Facing towards {0}", FaceTowards);
		}
	}
}
