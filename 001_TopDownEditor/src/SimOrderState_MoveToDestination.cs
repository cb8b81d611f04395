/*
 * Sets the sim's destination to a fixed point at Begin, then waits until the sim reports arrival.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor {
	public class SimOrderState_MoveToDestination : SimpleSimOrderStateBase {
		public Point Destination;

		/// <summary>
		/// Destination keeps its default of (0,0) unless it is assigned before Begin.
		/// </summary>
		public SimOrderState_MoveToDestination(ScriptSimBase sim, SimOrder order, string name) :
			base(sim, order, name) { }

		/// <summary>
		/// ToPoint truncates each component; for example, (10.7, 3.2) becomes (10, 3).
		/// </summary>
		public SimOrderState_MoveToDestination(ScriptSimBase sim, SimOrder order, Vector2 destination) :
			this(sim, order, destination.ToPoint()) { }

		public SimOrderState_MoveToDestination(ScriptSimBase sim, SimOrder order, Point destination) :
			base(sim, order, "MoveToDestination") {
			this.Destination = destination;
		}

		public override void Begin() {
			Sim.Destination = Destination;
		}

		public override void Update(GameTime gameTime) {
			if(Sim.HasReachedDestination()) {
				GoToNextState();
			}
		}

		public override string ToString() {
			return string.Format("Moving to {0}", Destination);
		}
	}
}
